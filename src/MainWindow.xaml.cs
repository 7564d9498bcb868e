/*
 * Runs a four-step problem search as a dialog: choose a search target, choose a search way, set
 * conditions, then pick problems from the results. Each step is a page placed in frameSearchMain
 * when its tab radio button is checked, and a tab's Checked handler disposes the pages that come
 * after it. Picked problems go into Problems, which belongs to ucSelectedProblemsList and is
 * capped at MaxLayoutProblemsCount. Result lists are kept in step with it through
 * GetMatchBigProblem. Searches run on SearchEngineAsync behind a progress window, or on
 * SearchEngineSync for book links. Conditions are saved to a per-target file, and pane sizes are
 * kept in windowSizeInfo and saved on close.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using System.Xml.Linq;
using Dorlania.CYTETEC.PrintCreator.Search.Windows;
using System.Collections.ObjectModel;
using Dorlania.CYTETEC.PrintCreator.Search.DatabaseEngine;
using Microsoft.Win32;
using System.Windows.Data;
using Infragistics.Windows.OutlookBar.Events;
using Dorlania.CYTETEC.PrintCreator.Search.DataReader;

namespace Dorlania.CYTETEC.PrintCreator.Search
{
	/// <summary>
	/// MainWindow.xaml の相互作用ロジック
	/// </summary>
	public partial class MainWindow : WindowBase
	{
		#region DependencyProperty
		/// <summary>DependencyProperty : 文字情報</summary>
		public static readonly DependencyProperty StringTableProperty =
			DependencyProperty.Register("StringTable", typeof(SearchStringTable),
			typeof(MainWindow), new PropertyMetadata(new SearchStringTable()));

		#endregion DependencyProperty

		#region Event
		/// <summary>図の生成イベント</summary>
		public event EventHandler<CreateImageEventArgs> CreateImage;

		/// <summary>文字の生成イベント</summary>
		public event EventHandler<CreateTextEventArgs> CreateText;

		/// <summary>画面読込完了時 (Windowの初期化を待たせるために使用)</summary>
		public event RoutedEventHandler MainWindowLoaded;

		/// <summary>検索条件データの初期化時に呼ばれるイベント</summary>
		public event EventHandler<XDocumentEventArgs> InitDataSourceDocument;

		#endregion Event

		#region 変数

		/// <summary>
		/// Path of the per-target copy of search_info.xml, set by getSearchTargetDocument once the
		/// copy succeeds. saveSearchCondition writes the conditions back to this path, so it stays
		/// null until a target document has loaded.
		/// </summary>
		private string selectedTargetTempPath = null;

		/// <summary>
		/// Data folder of the current target: GlobalMethod.CYTETECDataPath combined with the
		/// target's Directory. It is handed to the way page, to the book control (Paper way only)
		/// and to the result page as DataPath.
		/// </summary>
		private string selectedTargetPath = null;

		/// <summary>検索結果の問題リストの上限数</summary>
		private const int MaxLayoutProblemsCount = 100;

		/// <summary>
		/// Stored pane and window sizes. A stored value of zero is treated everywhere in this class
		/// as "nothing stored", so the XAML or computed default is kept.
		/// </summary>
		private WindowSizeInfo windowSizeInfo = new WindowSizeInfo();

		/// <summary>
		/// Turns search result XML into ProblemInfo collections. StartSearch and clickBookLink
		/// replace its ProblemInfoCreator before each search, and later GetProblems calls,
		/// including the one for non-available problems, use whichever creator was set last.
		/// </summary>
		private CreateProblems createProblems = new CreateProblems();

		/// <summary>
		/// Created in the constructor, passed to every NormalCondition, and disposed in
		/// MainWindow_Closed.
		/// </summary>
		private DataReader.ProblemReader problemReader;

		/// <summary>検索対象選択画面</summary>
		private UCSelectSearchTarget selectSearchTarget = null;

		/// <summary>検索方法選択画面</summary>
		private UCSelectSearchWay selectSearchWay = null;

		/// <summary>検索条件設定画面</summary>
		private UCSetSearchConditions setSearchConditions = null;

		/// <summary>検索結果一覧問題選択画面</summary>
		private UCSelectLayoutProblems selectLayoutProblems = null;

		/// <summary>最後に表示をした「検索結果一覧問題選択」画面の検索結果</summary>
		private XElement searchResult = null;

		/// <summary>検索問題を表示するプレビューワンドウ</summary>
		private PreviewWindow previewWindow = new PreviewWindow();

		/// <summary>レイアウト不可能な問題を表示するポップアップ </summary>
		private NonAvailableProblemsWindow nonAvailableProblemWindow = null;

		/// <summary>
		/// The list handed back to the caller. ButtonGoLayout_Click points it at the live Problems
		/// collection itself, not at a copy.
		/// </summary>
		private ObservableCollection<ProblemInfo> originalProblems = null;

		/// <summary>前回の検索条件を復元するかどうか</summary>
		private bool restoreCondition;

		#endregion 変数

		#region プロパティ
		/// <summary>選択した問題の一覧リストプロパティ(InitProblems()関数でのみクリア・問題のみセットできる)</summary>
		protected ObservableCollection<ProblemInfo> OriginalProblemsBase
		{
			get { return this.originalProblems; }
			set { this.originalProblems = value; }
		}

		/// <summary>InitProblems()でクリアする前の問題一覧を返す</summary>

		public ObservableCollection<ProblemInfo> OriginalProblems
		{
			get { return this.OriginalProblemsBase; }
			set
			{
				// Assigning the public property also rebuilds Problems from this list, so the
				// caller seeds the window's selected list by setting it.
				this.OriginalProblemsBase = value;
				this.InitProblems();
			}
		}

		/// <summary>
		/// Problemsのイニシャライズ・OriginalProblemsからの問題のコピー
		/// </summary>
		protected virtual void InitProblems()
		{
			// Problems is cleared first so that assigning OriginalProblems twice does not stack
			// two sets of entries.
			this.Problems.Clear();
			if (this.OriginalProblems != null)
			{
				foreach (ProblemInfo originalProblem in this.OriginalProblems)
				{
					// Each original is added through Clone with Problems as its second argument,
					// not as the original instance.
					Problems.Add(originalProblem.Clone(null, Problems));
				}
			}
			// Cleared after the loop, so the adds made by this fill do not leave the list marked
			// as changed.
			this.ucSelectedProblemsList.IsProblemsChanged = false;
		}

		/// <summary>問題の一覧リストプロパティ</summary>
		public ObservableCollection<ProblemInfo> Problems
		{
			// No separate list is kept here; reads and writes go to the collection owned by
			// ucSelectedProblemsList.
			get { return this.ucSelectedProblemsList.Problems; }
			set { this.ucSelectedProblemsList.Problems = value; }
		}
		/// <summary>選択した問題のリストで選択されている問題の数を返す</summary>
		public virtual int SelectedProblemCount
		{
			get
			{
				if (this.Problems == null)
					return 0;

				// Counts every entry in Problems, checked or not. This is the number that every
				// cap check compares against MaxLayoutProblemsCount.
				return this.Problems.Count();
			}
		}
		/// <summary>現在選択されてる検索条件を返す</summary>
		/// <value>検索条件を格納しているXDocument</value>
		public XDocument SearchConditionDataSource
		{
			get
			{
				// The condition page exists only between MoveSetConditionPage and a move back to
				// the way or target tab, which disposes it. Outside that window the getter gives
				// null and the setter does nothing.
				if (this.setSearchConditions == null)
					return null;

				return this.setSearchConditions.DataSource;
			}
			set
			{
				if (this.setSearchConditions != null)
					this.setSearchConditions.DataSource = value;
			}
		}
		/// <summary>画面推移用情報 </summary>
		private SearchInit searchInit;
		/// <summary>検索対象 </summary>
		private Target searchTarget = null;
		/// <summary>命令文変換に使用するテーブル</summary>
		protected SearchStringTable StringTable
		{
			// Backed by StringTableProperty. The constructor assigns a fresh table so that the
			// shared default instance from the metadata is not used.
			get { return (SearchStringTable)GetValue(StringTableProperty); }
			set { SetValue(StringTableProperty, value); }
		}
		#endregion プロパティ

		#region 初期化

		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name="viewID">ユーザーID</param>
		public MainWindow(int viewID, bool restoreCondition = true)
		{
			InitializeComponent();

			// Subscribed to a static system event; MainWindow_Closed unsubscribes it.
			Microsoft.Win32.SystemEvents.DisplaySettingsChanged += this.SystemEvents_DisplaySettingsChanged;
			this.StringTable = new SearchStringTable();
			this.searchInit = new SearchInit(viewID, false);
			this.restoreCondition = restoreCondition;

			// 検索対象を選択できる検索Viewを作る ※一回目となるので最初は値が入っていない
			this.radioButtonSelectTarget.IsEnabled = true;
			// At first only the target tab can be used. Each page's Loaded handler later enables
			// the tabs up to and including its own.
			this.radioButtonSelectWay.IsEnabled = false;
			this.radioButtonSetCondition.IsEnabled = false;
			this.radioButtonSelectProblem.IsEnabled = false;
			// The target and way pages are built once and reused for the whole life of the window.
			// The condition and result pages are created and disposed as the user moves between
			// tabs.
			this.selectSearchTarget = new UCSelectSearchTarget(searchInit, true, true);
			// Runs every time the target page is shown. It clears the target name in the header
			// and hides the back button, because there is no earlier step.
			this.selectSearchTarget.Loaded += delegate
			{
				this.runSearchTargetName.Text = string.Empty;
				this.runSearchTargetName.Visibility = System.Windows.Visibility.Collapsed;
				this.buttonBack.Visibility = System.Windows.Visibility.Hidden;
				this.radioButtonSelectTarget.IsEnabled = true;
				this.radioButtonSelectWay.IsEnabled = false;
				this.radioButtonSetCondition.IsEnabled = false;
				this.radioButtonSelectProblem.IsEnabled = false;
			};

			//検索者の検索方法選択ページ出来

			this.selectSearchWay = new UCSelectSearchWay();
			this.selectSearchWay.Loaded += delegate
			{
				this.buttonBack.Content = "検索対象を変える";
				this.buttonBack.Visibility = System.Windows.Visibility.Visible;
				this.radioButtonSelectTarget.IsEnabled = true;
				this.radioButtonSelectWay.IsEnabled = true;
				this.radioButtonSetCondition.IsEnabled = false;
				this.radioButtonSelectProblem.IsEnabled = false;
			};

			// Each way button passes the way page's DataSource document to MoveSetConditionPage
			// together with the way that matches the button.
			this.selectSearchWay.buttonDetail.Click += delegate
			{
				this.MoveSetConditionPage(this.selectSearchWay.DataSource, SearchInit.WayType.Detail);
			};
			this.selectSearchWay.buttonNumber.Click += delegate
			{
				this.MoveSetConditionPage(this.selectSearchWay.DataSource, SearchInit.WayType.Number);
			};
			this.selectSearchWay.buttonPaper.Click += delegate
			{
				this.MoveSetConditionPage(this.selectSearchWay.DataSource, SearchInit.WayType.Paper);
			};

			// Both later pages start out absent. initSetSearchConditions and
			// initSlectLayoutProblems create them when they are first needed.
			this.setSearchConditions = null;
			this.selectLayoutProblems = null;

			this.Problems = new ObservableCollection<ProblemInfo>();

			this.problemReader = new ProblemReader();

			//選択された問題のリスト
			Binding bindingSelectedProblemCountMaster = new Binding();
			// The header counts are bound to the text blocks inside ucSelectedProblemsList, so
			// they follow whatever that control shows without any code here.
			bindingSelectedProblemCountMaster.Source = this.ucSelectedProblemsList.textBlockSelectedProblemCount;
			bindingSelectedProblemCountMaster.Path = new PropertyPath("Text");
			this.textBlockSelectedProblemCount.SetBinding(TextBlock.TextProperty, bindingSelectedProblemCountMaster);

			Binding bindingLayoutedProblemCountMaster = new Binding();
			bindingLayoutedProblemCountMaster.Source = this.ucSelectedProblemsList.textBlockLayoutedProblemCount;
			bindingLayoutedProblemCountMaster.Path = new PropertyPath("Text");
			this.textBlockLayoutedProblemCount.SetBinding(TextBlock.TextProperty, bindingLayoutedProblemCountMaster);

			// 選択済み問題リストの開 : 閉と幅を設定しておく
			var selectedProblemListWidth = this.windowSizeInfo.SelectedProblemListWidth;
			// A stored width of 0 means none was saved, so the width from the XAML is kept.
			if (selectedProblemListWidth != 0)
				this.xamOutLookBar.Width = selectedProblemListWidth;

			this.xamOutLookBar.IsMinimized = this.windowSizeInfo.SelectedProblemListIsMinimized;

			this.borderTitleBar.MouseLeftButtonDown += delegate
			{
				DragMove();
			};

			// With restore on, a remembered target goes straight to MoveSelectWayPage with
			// isMoveSeachCondition set. That can skip ahead to the condition page when a last way
			// is also stored.
			if (restoreCondition)
			{
				var target = GlobalMethod.GetLastTarget(searchInit);
				if (target != null)
				{
					MoveSelectWayPage(target, true);
				}
				else
				{
					//検索対象選択画面表示
					this.radioButtonSelectTarget.IsChecked = true;
				}
			}
			else
			{
				// Without restore, no page is placed here. The Loaded handler below shows the
				// target tab if the caller has not moved to a page by then.
				searchInit.LastSearchWay = SearchInit.WayType.Detail;
			}

			//前検索問題ウインドウのボタンが押された時
			this.previewWindow.ucProblemPreview.CreateImage += this.selectLayoutProblems_CreateImage;

			// The preview follows the active grid row only while its preview control is visible.
			this.ucSelectedProblemsList.xamDataGrid1.SelectedItemsChanged += delegate
			{
				if (this.previewWindow.ucProblemPreview.Visibility == Visibility.Visible)
				{
					var lastActiveDataItem = ucSelectedProblemsList.xamDataGrid1.ActiveDataItem;

					this.previewWindow.DataContext = lastActiveDataItem as ProblemInfo;
				}
			};

			// The preview window is hidden, never closed, on toggle, so the same instance and its
			// position are reused.
			this.ucSelectedProblemsList.Preview += delegate
						{
							if (this.previewWindow.Visibility == Visibility.Visible)
							{
								this.previewWindow.Hide();
							}
							else
							{
								this.previewWindow.Show();
							}
						};

			// Records the preview window's final geometry; MainWindow_Closed then saves it through
			// windowSizeInfo.Save.
			this.previewWindow.Closed += delegate
			{
				this.windowSizeInfo.PreviewWindowWidth = this.previewWindow.ActualWidth;
				this.windowSizeInfo.PreviewWindowHeight = this.previewWindow.ActualHeight;
				this.windowSizeInfo.PreviewWindowLeft = previewWindow.Left;
				this.windowSizeInfo.PreviewWindowTop = previewWindow.Top;
			};

			this.Loaded += delegate(object sender, RoutedEventArgs e)
			{
				// MainWindowLoaded is raised before the empty-frame check, so a subscriber that
				// moves to a page keeps the target tab from being forced.
				if (this.MainWindowLoaded != null)
				{
					this.MainWindowLoaded(sender, e);
				}
				// Without restore, the page is the one the caller moves to on load; when none was
				// placed (or a restored target's page could not be built), the target tab is shown.
				if (this.frameSearchMain.Child == null)
				{
					//検索対象選択画面表示
					this.radioButtonSelectTarget.IsChecked = true;
				}
			};

			// Drag reordering in the selected list is routed to MoveSelectedProblemsList.
			this.ucSelectedProblemsList.Move += MoveSelectedProblemsList;

            // An empty collection is set at the start so the non-available panel is bound to a
            // list before any search runs.
            this.panelNonAvailableProblem.DataContext = new ObservableCollection<ProblemInfo>();
        }

		/// <summary>
		/// キャンセル時の処理
		/// </summary>
		private void buttonCansel_Click(object sender, RoutedEventArgs e)
		{
			// The search settings are rolled back before DialogResult closes the dialog.
			this.searchInit.CancelSaveSearchInit();
			this.DialogResult = false;
		}

		/// <summary>
		/// 「問題選択」ボタンフラグ OKボタンが押されたときの処理
		/// </summary>
		protected virtual void ButtonGoLayout_Click(object sender, RoutedEventArgs e)
		{
			// 画面を閉じる前に検索画面からOriginalProblemのリストにアイテムを移す
			// 	this.Problems にデータが入っている関係上、画面が閉じていても閉じたタイミングでクリアされてしまうため、
			// 	this.Problems の参照をOriginalProblemsにコピーしておけば、参照元がクリアされても削除はされない。
			this.OriginalProblemsBase = this.Problems;

			// SearchConditionDataSourceのPathは常にsearch_info.xml
			if (this.setSearchConditions != null
				&& this.frameSearchMain.Child == this.setSearchConditions)
				this.saveSearchCondition(SearchConditionDataSource);

			// Settings are saved before DialogResult is set to true, which closes the dialog.
			// MainWindow_Closed then runs its own saving and disposal.
			this.searchInit.SaveSearchInit();
			this.DialogResult = true;
		}

		/// <summary>
		/// 開始
		/// </summary>
		private void windowSearchMain_Loaded(object sender, RoutedEventArgs e)
		{
			#region プレビュー画面の設定
			//プレビュー画面の設定
			this.previewWindow.Owner = this;

			// Stored preview geometry is used when it is non-zero; otherwise each value is derived
			// from this window.
			var previewWindowWidth = this.windowSizeInfo.PreviewWindowWidth;
			var previewWindowHeight = this.windowSizeInfo.PreviewWindowHeight;
			var previewWindowLeft = this.windowSizeInfo.PreviewWindowLeft;
			var previewWindowTop = this.windowSizeInfo.PreviewWindowTop;

			// Default size is 1/2.5 of this window, but never less than the preview's minimum. For
			// example, a main width of 1000 gives 400, unless MinWidth is larger.
			this.previewWindow.Width = Math.Max(previewWindowWidth != 0 ? previewWindowWidth : this.ActualWidth / 2.5, this.previewWindow.MinWidth);
			this.previewWindow.Height = Math.Max(previewWindowHeight != 0 ? previewWindowHeight : this.ActualHeight / 2.5, this.previewWindow.MinHeight);

			// The default position puts the preview in the bottom-right corner. For example, Left
			// 100, ActualWidth 1000 and preview width 400 give Left 700; Top also subtracts the
			// footer height so the preview sits above the footer.
			this.previewWindow.Left = previewWindowLeft != 0 ? previewWindowLeft : this.Left + this.ActualWidth - this.previewWindow.Width;
			this.previewWindow.Top = previewWindowTop != 0 ? previewWindowTop : this.Top + this.ActualHeight - this.previewWindow.Height - this.borderFooter.ActualHeight;

			#endregion プレビュー画面の設定

			// Bulk delete from the selected list also unchecks the matching rows on the result
			// pages.
			this.ucSelectedProblemsList.Delete += delegate
			{
				this.deleteLayoutProblemsFromSelectedProblemsList();
			};
			// 検索対象選択
			this.selectSearchTarget.TargetSelected += delegate(Target selectedTarget)
			{
				this.radioButtonSelectWay.IsChecked = true;
				this.MoveSelectWayPage(selectedTarget);
			};

			// Closed is hooked here, not in the constructor, so the save-and-dispose steps run
			// only for a window that has loaded.
			Closed += this.MainWindow_Closed;
		}

		private void MainWindow_Closed(object sender, EventArgs e)
		{

			// Global search settings are saved first, then every page and the reader that hold
			// resources are disposed.
			GlobalSearchInit.SaveSearchInit();

			if (setSearchConditions != null)
			{
				setSearchConditions.Dispose();
			}

			if (selectLayoutProblems != null)
			{
				selectLayoutProblems.Dispose();
			}

			problemReader.Dispose();

			this.windowSizeInfo.SelectedProblemListIsMinimized = this.xamOutLookBar.IsMinimized;

			// Width is taken only while the pane is expanded. When it is minimized, the width
			// captured in xamOutLookBar_NavigationPaneMinimizing is the one kept.
			if (!this.xamOutLookBar.IsMinimized)
			{
				this.windowSizeInfo.SelectedProblemListWidth = this.xamOutLookBar.ActualWidth;
			}

			this.windowSizeInfo.Save();

			// Matches the subscription in the constructor.
			Microsoft.Win32.SystemEvents.DisplaySettingsChanged -= this.SystemEvents_DisplaySettingsChanged;
		}
		#endregion 初期化
		#region ボタンイベント

		/// <summary>
		/// ヘルプボタン
		/// </summary>
		protected virtual void buttonHelp_Click(object sender, RoutedEventArgs e)
		{
			// Opens the help file at GlobalMethod.CYTETECHelpPath at a fixed topic id.
			System.Windows.Forms.Help.ShowHelp(null, GlobalMethod.CYTETECHelpPath, System.Windows.Forms.HelpNavigator.TopicId, "0683");
		}

		void selectLayoutProblems_FilterOK(object sender, RoutedEventArgs e)
		{
			// Runs a filter over the last full search result.
			startFilterSearch();
		}

		void selectLayoutProblems_FilterCancel(object sender, RoutedEventArgs e)
		{
			// Cancelling the filter shows searchResult again. startFilterSearch never replaces
			// searchResult, so this is the unfiltered result.
			searchCompleted(searchResult);
		}

		/// <summary>
		/// 該当問題の絞り込みボタンがクリックされたときの処理
		/// </summary>
		private void filterRelatedProblemList(object sender, RoutedEventArgs e)
		{
			// The filter dialog edits a copy of the stored filter element, so cancelling leaves
			// the stored element as it was.
			var relatedProblemFilterWindow = new RelatedProblemFilterWindow();

			// Filters are stored per subject, and the subject comes from the current target's
			// Directory.
			var subject = GlobalMethod.GetSubjectString(this.searchTarget.Directory);
			var filterElement = GlobalSearchInit.RelationFilterElement[subject];

			if (filterElement != null)
			{
				relatedProblemFilterWindow.Owner = this;
				relatedProblemFilterWindow.FilterElement = new XElement(filterElement);

				if (relatedProblemFilterWindow.ShowDialog() == true)
				{
					// On OK the edited element replaces the stored one, and the result page
					// redraws with UpdatePage(true).
					GlobalSearchInit.RelationFilterElement[subject] = relatedProblemFilterWindow.FilterElement;
					this.selectLayoutProblems.UpdatePage(true);
				}
			}
		}

		void selectLayoutProblems_CreateImage(object sender, CreateImageEventArgs e)
		{
			if (this.CreateImage != null)
				this.CreateImage(sender, e);
		}

		void selectLayoutProblems_CreateText(object sender, CreateTextEventArgs e)
		{
			// フルパスではなくデータベースを起点とした相対パスで引数がいっているので、
			// 本来のTextFileDirectoryURLの値と連結し、フルパスに戻す
			e.QuestionDataPath = System.IO.Path.Combine(GlobalMethod.CYTETECDataPath, e.QuestionDataPath);

			if (this.CreateText != null)
				this.CreateText(sender, e);
		}

		/// <summary>問題を選択するタブが選択された時</summary>
		private void radioButtonSelectProblem_Checked(object sender, RoutedEventArgs e)
		{
			// Switching to this tab disposes nothing; it only shows the result page if one exists.
			if (this.selectLayoutProblems != null)
				this.frameSearchMain.Child = this.selectLayoutProblems;
		}

		/// <summary>条件設定タブが選択された時の処理</summary>
		private void radioButtonSetCondition_Checked(object sender, RoutedEventArgs e)
		{
			// The result page is disposed so the next search builds a new one through
			// searchCompleted.
			if (this.setSearchConditions != null)
			{
				if (this.selectLayoutProblems != null)
				{
					this.selectLayoutProblems.Dispose();
					this.selectLayoutProblems = null;
				}

				this.frameSearchMain.Child = this.setSearchConditions;
			}
		}

		/// <summary>
		/// 検索方法選択タブが選択された時
		/// </summary>
		private void radioButtonSelectWay_Checked(object sender, RoutedEventArgs e)
		{
			// Leaving for the way tab saves conditions only when the condition page is the one
			// showing, then disposes both later pages. LastSearchWay is set to null, so a restore
			// stops at the way page.
			if (this.selectSearchWay != null)
			{
				if (this.selectLayoutProblems != null)
				{
					this.selectLayoutProblems.Dispose();
					this.selectLayoutProblems = null;
				}
				if (this.setSearchConditions != null)
				{
					if (this.frameSearchMain.Child == this.setSearchConditions)
						this.saveSearchCondition(this.SearchConditionDataSource);

					this.setSearchConditions.Dispose();
					this.setSearchConditions = null;
				}

				this.searchInit.LastSearchWay = null;
				this.frameSearchMain.Child = this.selectSearchWay;

				clearNonAvailableProblem();
			}
		}

		/// <summary>検索対象選択タブが選択された時</summary>
		private void radioButtonSelectTarget_Checked(object sender, RoutedEventArgs e)
		{
			// The target tab discards every later page and also forgets the current and the
			// remembered target.
			if (this.selectSearchTarget != null)
			{
				if (this.selectLayoutProblems != null)
				{
					this.selectLayoutProblems.Dispose();
					this.selectLayoutProblems = null;
				}

				if (this.setSearchConditions != null)
				{
					if (this.frameSearchMain.Child == this.setSearchConditions)
						this.saveSearchCondition(this.SearchConditionDataSource);

					this.setSearchConditions.Dispose();
					this.setSearchConditions = null;
				}

				this.searchTarget = null;
				this.searchInit.LastSearchTarget = null;

				this.frameSearchMain.Child = this.selectSearchTarget;
			}

			// The non-available list is cleared even when there is no target page to show.
			clearNonAvailableProblem();
		}

		/// <summary>戻るボタンフラグを立てた時</summary>
		private void buttonBack_Click(object sender, RoutedEventArgs e)
		{
			// Each page steps back one tab. Checking a tab fires its Checked handler, and that
			// handler does the disposing and saving.
			if (this.selectLayoutProblems != null
				&& this.frameSearchMain.Child == this.selectLayoutProblems)
			{
				this.radioButtonSetCondition.IsChecked = true;
			}
			else if (this.setSearchConditions != null
				&& this.frameSearchMain.Child == this.setSearchConditions)
			{
				this.radioButtonSelectWay.IsChecked = true;
			}
			else if (this.selectSearchWay != null
				&& this.frameSearchMain.Child == this.selectSearchWay)
			{
				this.radioButtonSelectTarget.IsChecked = true;
			}
		}
		#endregion ボタンイベント

		#region 選択済み問題リスト関係(selectedProblemsList)

		private void xamOutLookBar_NavigationPaneMinimizing(object sender, OutlookBarCancelableRoutedEventArgs e)
		{
			// The IsLoaded guard keeps a minimize that happens before the window has loaded from
			// recording a width.
			if (this.IsLoaded
				&& this.windowSizeInfo != null)
			{
				this.windowSizeInfo.SelectedProblemListWidth = this.xamOutLookBar.ActualWidth;
			}
		}
		#endregion 選択済み問題リスト関係(selectedProblemsList)

		private void SystemEvents_DisplaySettingsChanged(object sender, EventArgs e)
		{
			// Display changes recompute the minimum size, which also records the new window size
			// (see adjustWindowMinSize).
			adjustWindowMinSize();
		}
		#region 画面推移

		/// <summary>検索開始 検索結果取得→結果を表示→選択領域へ移行(startSearch)</summary>
		protected void StartSearch(ISearchConditionEx condition)
		{
			// A null condition is what CreateNormalSearchCondition and
			// CreateProblemNumberSearchCondition return when the circular check fails, so such a
			// search quietly does nothing.
			if (condition == null)
				return;

			if (setSearchConditions == null)
				return;

			// The condition document's root becomes both the original and the working condition
			// data of the factory.
			XDocument doc = this.SearchConditionDataSource;

			if (doc == null || doc.Root == null)
				return;

			//検索結果の問題情報リストを取得
			var engine = new SearchEngineAsync();
			engine.Condition = condition;

			// 検索結果を画面表示用の問題情報クラスに展開する関数の型を初期化する (※各種情報は後で入れる)
			var problemInfoFactory = new ProblemInfoDelayedFactory();
			problemInfoFactory.OriginalConditionXmlData = doc.Root;
			problemInfoFactory.ConditionXmlData = doc.Root;			// PathはこのタイミングではXMLファイル、後で問題一覧画面向けに上書き
			problemInfoFactory.SearchMethod = condition.SearchType;
			// The creator is replaced before the target check below, so it changes even when no
			// search follows.
			createProblems.ProblemInfoCreator = problemInfoFactory;

			// With no target there is no data to search, so the engine is disposed and nothing
			// starts.
			if (this.searchTarget == null)
			{
				engine.Dispose();
				return;
			}


			// The search data source is built from the target's Directory, so it covers the whole
			// target, unlike startFilterSearch, which searches the last result.
			engine.SearchDataFactory = new SearchDataSourceFactory(GlobalMethod.CreateSearchDataXML(this.searchTarget.Directory));

			//検索中 中止可能ウィンドウを表示させる為に使用
			engine.ProgressWindow = new SearchProgressWindow();

			// The progress window is owned by this window and lets the user stop the search. A
			// cancelled run skips the completion handler.
			engine.ProgressWindow.Owner = this;

			// A null result or one with no child elements counts as zero hits. The progress window
			// is closed here, and the user is told to change the conditions.
			engine.RunWorkerCompleted += (sender, e) =>
			{
				if (e.Cancelled == false)
				{
					try
					{
						// 結果が0件だったら
						if (engine.Result == null || !engine.Result.Elements().Any())
						{
							engine.CloseProgressWindow(true);

							showNonAvailableProblemsMessage(engine.NonAvailableProblems);

							//検索結果の問題が一件もない
							MessageBoxEx.Show(this, "検索条件に合う問題がありません。条件を変更してやり直して下さい。",
										MessageBoxButton.OK, MessageBoxImage.Asterisk);
						}
						else
						{
							// Only a non-empty result is stored, so a filter cancel later returns
							// to the last result that had hits.
							this.searchResult = engine.Result;
							//検索結果 問題選択結果表示用
							this.searchCompleted(engine.Result, engine.ExistsRelatedProblem);

							showNonAvailableProblemsMessage(engine.NonAvailableProblems);
						}
					}
					catch (Exception ex)
					{
						engine.CloseProgressWindow(true);
						MessageBoxEx.Show(ex.Message, MessageBoxImage.Hand);
					}
				}
			};

			//検索結果の問題情報リストを取得
			engine.Start();
		}
		/// <summary>検索が終了したタイミングで問題選択画面に移動する</summary>
		/// <param name="result"></param>
		private void searchCompleted(XElement result, bool? existsRelatedProblem = null)
		{
			// A result page needs the condition page behind it, so nothing is shown without one.
			if (this.setSearchConditions == null)
				return;

			//検索結果選択画面がいない場合レイアウトの選択から始まる場合は
			//問題選択タブはたづけで初期化はされていないので初期化する
			if ((this.radioButtonSelectProblem.IsChecked != true))
				this.initSlectLayoutProblems();

			// When the problem tab is not the current one, a fresh result page is built. When it
			// is, as after a filter, the page already shown is reused.
			if (this.selectLayoutProblems == null)
				return;

			// 検索結果の問題リストを初期化する (初期化は後続の「問題情報クラスに展開する関数」で行われる)
			GlobalSearchDataTables.Init();

			// Results are marked against Problems before they are shown, so entries already picked
			// appear checked, and disabled when their match is.
			var problems = this.createProblems.GetProblems(result, this.SearchConditionDataSource == null ? null : this.SearchConditionDataSource.Root);
			this.adjustSearchResultSelection(problems);

			this.selectLayoutProblems.Problems = problems;
			this.selectLayoutProblems.Subject = GlobalMethod.GetSubjectString(this.searchTarget.Directory);
			this.selectLayoutProblems.DataPath = this.selectedTargetPath;
			// The total comes from the result's problemcount attribute, and it is null when that
			// attribute is absent.
			this.selectLayoutProblems.totalProblemsCount.Text = (string)result.Attribute("problemcount");
			this.selectLayoutProblems.ConditionInformation = this.createProblems.ConditionCollection;

			// Filter searches pass no value, which leaves the related-problems window setting as
			// it was.
			if (existsRelatedProblem.HasValue)
			{
				this.selectLayoutProblems.IsVisibleRelatedProblemsWindow = existsRelatedProblem.Value;
			}

			//選択（プレビュー＋検索結果）領域に移行
			this.radioButtonSelectProblem.IsChecked = true;
		}

		/// <summary>検索結果一覧問題選択画面を初期化する</summary>
		private void initSlectLayoutProblems()
		{
			// Any old page is disposed before a new one replaces it, so two pages never stay
			// subscribed at once.
			if (this.selectLayoutProblems != null)
			{
				this.selectLayoutProblems.Dispose();
			}

			this.selectLayoutProblems = new UCSelectLayoutProblems();

			this.selectLayoutProblems.NowFieldLayoutType = UCSearchProblemList.FieldLayoutType.Normal;


			#region ウィンドウサイズ

			var searchProblemListWidth = this.windowSizeInfo.SearchResultListWidth;
			var searchProblemListHeight = this.windowSizeInfo.SearchResultListHeight;
			var previewPaneHeight = this.windowSizeInfo.PreviewPaneHeight;

			// Only non-zero stored sizes are applied; zero leaves the page's own default.
			if (searchProblemListWidth != 0)
				this.selectLayoutProblems.SearchProblemListWidth = searchProblemListWidth;
			if (searchProblemListHeight != 0)
				this.selectLayoutProblems.SearchProblemListHeight = searchProblemListHeight;
			if (previewPaneHeight != 0)
				this.selectLayoutProblems.PrevewPaneHeight = previewPaneHeight;

			#endregion ウィンドウサイズ

			//表示されている問題を選択・解除
			this.selectLayoutProblems.Select += changeSelectionOfSearchResult;

			//全選択
			this.selectLayoutProblems.buttonSelectAll.Click += selectAllProblems;

			//ランダム選択
			this.selectLayoutProblems.buttonSelectRandom.Click += selectRandomProblems;

			//該当問題リストを更新したとき
			this.selectLayoutProblems.RelatedProblemDisplay += this.adjustSearchResultSelection;

			//該当問題の絞込みのボタンが押された時
			this.selectLayoutProblems.buttonRelationFilter.Click += this.filterRelatedProblemList;

			//前検索問題ウインドウのボタンが押された時
			this.selectLayoutProblems.ucSelectProblemInformations.ucProblemPreview.CreateImage += this.selectLayoutProblems_CreateImage;

			//該当問題リストのウインドウに対して別に前検索問題ウインドウのボタンが押された時
			this.selectLayoutProblems.RelatedProblemWindow.ucSelectProblemInformations.ucProblemPreview.CreateImage += this.selectLayoutProblems_CreateImage;

			// Filter OK and Cancel both end up in searchCompleted, either with the filtered result
			// or with the stored full one.
			this.selectLayoutProblems.FilterOK += this.selectLayoutProblems_FilterOK;
			this.selectLayoutProblems.FilterCancel += this.selectLayoutProblems_FilterCancel;

			// Once results are showing, every tab is enabled and the back button offers to search
			// again.
			this.selectLayoutProblems.Loaded += delegate
			{
				this.buttonBack.Content = "検索しなおす";
				this.buttonBack.Visibility = System.Windows.Visibility.Visible;
				this.radioButtonSelectTarget.IsEnabled = true;
				this.radioButtonSelectWay.IsEnabled = true;
				this.radioButtonSetCondition.IsEnabled = true;
				this.radioButtonSelectProblem.IsEnabled = true;
			};

			// The arguments arrive as height, width, previewHeight, which is not the order of the
			// stored fields.
			this.selectLayoutProblems.SetSize += (searchListHeight, searchListWidth, previewHeight) =>
			{
				this.windowSizeInfo.SearchResultListWidth = searchListWidth;	// 幅は必ずサイズ変更されるとする
				this.windowSizeInfo.PreviewPaneHeight = previewHeight;	// 高さは必ずサイズ変更されるとする
				if (searchListHeight != 0) this.windowSizeInfo.SearchResultListHeight = searchListHeight;	// 高さは変更されないときもあるので、変更された時のみ保存する
			};
		}

		/// <summary>検索結果表示エリアで問題が選択または選択解除された時の処理</summary>
		/// <param name="selectedProblem"></param>
		private void changeSelectionOfSearchResult(ProblemInfo selectedProblem)
		{
			// A null IsChecked matches neither branch below and is ignored.
			if (selectedProblem == null)
				return;

			if (this.selectLayoutProblems == null)
				return;

			if (selectedProblem.IsChecked == true)
			{
				// A rejected add unchecks the row again, so the result list never shows a check
				// for something missing from Problems.
				if (this.addLayoutProblem(selectedProblem) == AddLayoutProblemResult.MaxOver)
				{
					//選択リストが上限数に達していた場合はチェックを外して、操作をやり直す。
					MessageBoxEx.Show(string.Format("レイアウト可能な問題数の上限 {0} 問を超えるため選択できません。", MaxLayoutProblemsCount), MessageBoxImage.Asterisk);
					selectedProblem.IsChecked = false;
					return;
				}

				//突合せ用
				adjustSearchResultSelection(this.selectLayoutProblems.Problems);
				adjustSearchResultSelection(this.selectLayoutProblems.RelatedProblems);
			}
			else if (selectedProblem.IsChecked == false)
			{
				// Unchecking removes the matching entry from Problems and unchecks its copies in
				// both result lists.
				this.deleteLayoutProblemsFromSearchResultList(selectedProblem);
			}
		}

		/// <summary>本リンクをクリックした時に検索を実行する</summary>
		/// <param name="fileName"></param>
		private void clickBookLink(string fileName)
		{
			// XamDataGridの表示位置がバグるので対処
			this.Activate();


            // Book links work only from the condition page, because the popup for the choice lives
            // on that page.
            if (setSearchConditions == null)
				return;

			XDocument doc = this.SearchConditionDataSource;

			if (doc == null || doc.Root == null)
				return;
			
			var engine = new SearchEngineSync();

            // The condition searches by the book page's file name and runs synchronously, since no
            // progress window or cancel is used.
            engine.Condition = this.CreateFileNameSearchCondition(fileName);

			// Without a target there is no data directory to search, so the method returns.
			if (this.searchTarget == null)
				return;


            //今回のにキャンセルを使用する必要がなくなったのでSynchに変更する

            engine.SearchDataFactory = new SearchDataSourceFactory(GlobalMethod.CreateSearchDataXML(this.searchTarget.Directory));
                   
          // The result is needed at once to build the popup.
          XElement searchResultProblemList = engine.Start();



            //検索結果が 0 件が得られた時のみ problem 要素がないままとなるため評価
            if (searchResultProblemList == null)	//error
                return;
            // Element gives only the first problem child. That one is offered for adding, while
            // the search button shows the whole result.
            var problemsElement = searchResultProblemList.Element("problem");
            if (problemsElement == null)
                return;

            // Stored here as well, so cancelling a later filter returns to this book-link result.
            this.searchResult = searchResultProblemList;


            // 検索結果の問題情報リストを取得
            var problemInfoFactory = new ProblemInfoDelayedFactory();

			problemInfoFactory.OriginalConditionXmlData = doc.Root;
			problemInfoFactory.ConditionXmlData = doc.Root;

			problemInfoFactory.SourceElement = problemsElement;
			// The new ProblemInfo gets an empty sibling collection of its own.
			problemInfoFactory.SiblingsProblems = new ObservableCollection<ProblemInfo>();
			problemInfoFactory.SearchMethod = engine.Condition.SearchType;
			
			this.createProblems.ProblemInfoCreator = problemInfoFactory;


			var addProblem =problemInfoFactory.CreateProblemInfo();

			//単元のボタン選択が出現
			Windows.UCSelectAddOrSearch addOrSearch = new Windows.UCSelectAddOrSearch();
			// Add is disabled when an entry matching this big problem is already in Problems.
			var matchBigProblem = this.GetMatchBigProblem(addProblem);

			if (matchBigProblem != null)
				addOrSearch.buttonAdd.IsEnabled = false;
			else
				addOrSearch.buttonAdd.IsEnabled = true;

			setSearchConditions.popup.Child = addOrSearch;

			//追加するボタンが押された場合
			addOrSearch.buttonAdd.Click += (sender, e) =>
			{
				if (this.addLayoutProblem(addProblem) == AddLayoutProblemResult.MaxOver)
					MessageBoxEx.Show(string.Format("レイアウト可能な問題数の上限 {0} 問を超えるため選択できません。", MaxLayoutProblemsCount), MessageBoxImage.Asterisk);

				// Both the Add and the Search buttons save the current conditions before closing
				// the popup.
				saveSearchCondition(doc);
				setSearchConditions.popup.IsOpen = false;
			};

			//検索開始ボタンが押された場合の処理
			addOrSearch.buttonSearch.Click += (sender, e) =>
			{
				searchCompleted(searchResultProblemList, engine.ExistsRelatedProblem);
				saveSearchCondition(doc);
				setSearchConditions.popup.IsOpen = false;
			};


			//キャンセルボタンが押された場合の処理
			addOrSearch.buttonCansel.Click += (sender, e) => setSearchConditions.popup.IsOpen = false;

			setSearchConditions.popup.IsOpen = true;
		}


		/// <summary>
		/// 単元構造が保持されているリストの中から該当するアイテムを探して返すメソッド
		/// </summary>
		/// <param name="searchProblem"></param>
		/// <returns></returns>
		protected virtual ProblemInfo GetMatchBigProblem(ProblemInfo searchProblem)
		{
			// Every duplicate check in this class goes through this virtual lookup against
			// Problems, so an override changes how all of them match.
			return GlobalMethod.GetMatchBigProblem(searchProblem, this.Problems);
		}

		/// <summary>検索方法選択画面に移動する</summary>
		/// <param name="selectedTarget"></param>
		/// <param name="isMoveSeachCondition"></param>
		protected void MoveSelectWayPage(Target selectedTarget, bool isMoveSeachCondition = false)
		{
			// This page is needed to show a target at all.
			if (this.selectSearchWay == null)
				return;

			// The target is stored before getSearchTargetDocument, which reads its Directory.
			searchTarget = selectedTarget;


			if (searchTarget != null)
			{
				this.runSearchTargetName.Text = string.Format("検索対象：{0}", searchTarget.Name);
				this.runSearchTargetName.Visibility = System.Windows.Visibility.Visible;
			}
			else
			{
				this.runSearchTargetName.Text = string.Empty;
				this.runSearchTargetName.Visibility = System.Windows.Visibility.Collapsed;
			}

			// A null document leaves the page unchanged. The Loaded fallback then shows the target
			// tab if the frame is still empty.
			XDocument searchTargetDocument = getSearchTargetDocument();

			if (searchTargetDocument != null)
			{
				// The chosen target becomes the window's DataContext for bindings.
				this.DataContext = searchTarget;

				this.selectSearchWay.Init(searchTargetDocument, this.selectedTargetPath);


				if (this.searchInit != null)
				{
					// Only the restore path skips ahead. A target chosen by the user always goes
					// to the way page.
					if (isMoveSeachCondition)
					{
						if (this.searchInit.LastSearchWay != null)
						{
							// A stored Paper way is restored only when CheckAxFlashVersion(10d)
							// passes. Otherwise the way page is shown so another way can be
							// chosen.
							if (this.searchInit.LastSearchWay != SearchInit.WayType.Paper
								|| Dorlania.CYTETEC.Common.Shockwave.Version.CheckAxFlashVersion(10d))
							{
								//直接検索条件画面に移動
								MoveSetConditionPage(searchTargetDocument, this.searchInit.LastSearchWay.Value);
								return;
							}
						}
					}
				}
				//	検索方法画面表示
				this.radioButtonSelectWay.IsChecked = true;
			}
		}
		/// <summary>検索条件設定画面に移動する</summary>
		/// <param name="searchTargetDocument"></param>
		/// <param name="wayType"></param>
		protected void MoveSetConditionPage(XDocument searchTargetDocument, SearchInit.WayType wayType)
		{
			// The condition page is built before SearchConditionDataSource is assigned, because
			// that setter does nothing while the page is null.
			if (searchTargetDocument != null)
			{
				this.initSetSearchConditions(wayType);

				if (setSearchConditions == null)
					return;

				// Paper needs the Flash check. Its result is stored globally and on the book
				// control.
				if (wayType == SearchInit.WayType.Paper)
				{
					double version = 10;
					GlobalMethod.IsFlashReady = Dorlania.CYTETEC.Common.Shockwave.Version.CheckAxFlashVersion(version);
					this.setSearchConditions.ucBookControl.IsFlashReady = GlobalMethod.IsFlashReady;
				}

				// The book control gets a data path only for the Paper way; every other way clears
				// it.
				this.setSearchConditions.ucBookControl.DataPath = (wayType == SearchInit.WayType.Paper) ? this.selectedTargetPath : null;

				GlobalMethod.InitDataSourceDocument(searchTargetDocument);
				GlobalMethod.SetSearchTypeAndID(searchTargetDocument.Root, this.searchTarget.Directory);

				// With no subscriber, the prepared document is used as it is. A subscriber may
				// replace Document in the event args, and that replacement is what the page uses.
				if (this.InitDataSourceDocument == null)
				{
					this.SearchConditionDataSource = searchTargetDocument;
				}
				else
				{
					var docEventArgs = new XDocumentEventArgs(searchTargetDocument);
					this.InitDataSourceDocument(this, docEventArgs);
					this.SearchConditionDataSource = docEventArgs.Document;
				}

				//検索条件設定画面表示
				this.radioButtonSetCondition.IsChecked = true;
			}
		}

		/// <summary>検索条件設定画面を初期化する</summary>
		private void initSetSearchConditions(SearchInit.WayType wayType)
		{
			// A previous condition page is disposed before being replaced, so only the newest one
			// handles book links and search buttons.
			if (this.setSearchConditions != null)
			{
				this.setSearchConditions.Dispose();
			}

			this.setSearchConditions = new UCSetSearchConditions(this.searchInit, wayType);

			if(this.windowSizeInfo != null)
            {
				var paperIndexWidth = this.windowSizeInfo.PaperIndexWidth;
				// The book index width is restored only when a non-zero width was stored.
				if (paperIndexWidth != 0)
				{
					this.setSearchConditions.ucBookControl.IndexWidth = paperIndexWidth;
				}
			}

			// On the condition page the target, way and condition tabs are enabled, and the result
			// tab stays off until a search succeeds.
			this.setSearchConditions.Loaded += (sender, e) =>
			{
				this.buttonBack.Content = "検索方法を変える";
				this.buttonBack.Visibility = System.Windows.Visibility.Visible;
				this.radioButtonSelectTarget.IsEnabled = true;
				this.radioButtonSelectWay.IsEnabled = true;
				this.radioButtonSetCondition.IsEnabled = true;
				this.radioButtonSelectProblem.IsEnabled = false;
			};

			this.setSearchConditions.SetSize += indexWidth =>
			{
				// A zero index width is ignored, so a collapsed index does not erase the stored
				// width.
				if (indexWidth != 0)
					this.windowSizeInfo.PaperIndexWidth = indexWidth;
			};

			this.setSearchConditions.ucBookControl.ClickLink += this.clickBookLink;

			// 通常検索の検索開始ボタンが押された 通常検索実行
			this.setSearchConditions.ucSetSearchDetail.StartSearch += (sender, e) =>
			{
				// Both search buttons save the conditions first, so they are stored even if the
				// search finds nothing or the condition is rejected.
				XDocument doc = this.SearchConditionDataSource;

				if (doc == null || doc.Root == null)
					return;

				saveSearchCondition(doc);
				StartSearch(CreateNormalSearchCondition(doc.Root));
			};
			// 問題番号検索
			this.setSearchConditions.ucSetSearchFromNumber.StartSearch += (sender, e) =>
			{
				XDocument doc = this.SearchConditionDataSource;

				if (doc == null || doc.Root == null)
					return;

				saveSearchCondition(doc);
				StartSearch(CreateProblemNumberSearchCondition(doc.Root));
			};
		}

		/// <summary>
		/// Gives null when the target's Directory is blank or the copy step fails; in that case
		/// neither target path is updated.
		/// </summary>
		private XDocument getSearchTargetDocument()
		{
			XDocument searchTargetDocument = null;

			if (!string.IsNullOrWhiteSpace(searchTarget.Directory))
			{
				// The data folder path is kept in selectedTargetPath for the way page, the book
				// control and the result page.
				this.selectedTargetPath = System.IO.Path.Combine(GlobalMethod.CYTETECDataPath, searchTarget.Directory);

				if (!string.IsNullOrWhiteSpace(selectedTargetPath))
				{
					string sourcePath = System.IO.Path.Combine(selectedTargetPath, "search_info.xml");
					// search_info.xml from the data folder is copied to the per-target path from
					// searchInit, and all later reads and saves use that copy.
					string targetPath = this.searchInit.GetSearchTargetSearchInfoPath(searchTarget);

					//TempフォルダにファイルがなかったりDummyファイルだった場合 部屋以下から値をコピーする 用はPathが字砕けない限り一旦常にコピーしているだけ
					if (GlobalMethod.CopyFileWithExistCheckAndVersionCheck(sourcePath, targetPath))
					{
						//このタイミングでTempフォルダにコピーされてるのでSelectedTargetTempPathにコピー先を入れて判定に使用するように変更
						selectedTargetTempPath = targetPath;
						// The document is read from the copy, not the source, so saved conditions
						// are what a later visit picks up.
						searchTargetDocument = GlobalMethod.GetDocument(targetPath);

						// 目次ファイルがないのであれば、追加で作成し、何もなければ作成しない
						var targetCreator = new ProblemListXmlCreator(this.selectedTargetPath);
						targetCreator.AdjustTarget(searchTargetDocument);

						// Adds or removes the user-database component type to match the target's
						// user database.
						this.setUDBCondition(searchTargetDocument);
					}
				}
			}

			if (searchTargetDocument != null)
			{
				// Sets the search type and id on the root. MoveSetConditionPage does this again on
				// the same root.
				GlobalMethod.SetSearchTypeAndID(searchTargetDocument.Root, this.searchTarget.Directory);

				// Every inputbox under numberinformation is given an empty numbervalue child when
				// it lacks one. For example, an inputbox with no children gains one empty
				// numbervalue element.
				var numberInformationElm = searchTargetDocument.Root.Element("numberinformation");
				if (numberInformationElm != null)
				{
					foreach (var elm in numberInformationElm.Descendants("inputbox"))
					{
						var child = elm.Element("numbervalue");
						if (child == null)
						{
							elm.Add(new XElement("numbervalue"));
						}
					}
				}
			}

			return searchTargetDocument;
		}

		/// <summary>絞込みの検索を開始する</summary>
		private void startFilterSearch()
		{
			// A filter needs the result page, the condition page and a stored result to search
			// within.
			if (this.selectLayoutProblems == null)
				return;

			if (this.setSearchConditions == null)
				return;

			if (this.searchResult == null)
				return;

			// A deep copy of the condition document, so the changes below do not reach the
			// conditions on screen or the saved file.
			var doc = new XDocument(this.SearchConditionDataSource);

			if (doc == null || doc.Root == null)
				return;

			foreach (var element in doc.Root.Descendants())
			{
				// Removes every select attribute from the copy, so only the filter's free words
				// narrow the result.
				element.SetAttributeValue("select", null);
			}

			var filterElement = this.selectLayoutProblems.FilterCondition;
			if (filterElement == null)
				return;

			// The changer is looked up by the root's id attribute, and a circular exclusion stops
			// the filter just as it stops a normal search.
			var changer =  GlobalSearchDataTables.ChangerDictionary[(string)doc.Root.Attribute("id")];

			var checker = new ItemIDCircularChecker(changer);

			// 除外指定によるエラーのチェック
			if (checker.CheckIsCircular())
				return;

			// SetElementValue with null removes the existing freewords element; the filter's
			// freewords then take its place. If the filter has none, Add(null) adds nothing.
			if (doc.Root.Element("freewords") != null)
				doc.Root.SetElementValue("freewords", null);

			doc.Root.Add(filterElement.Element("freewords"));

			var engine = new SearchEngineAsync();
			engine.Condition = new NormalCondition(doc.Root, changer, this.selectLayoutProblems_CreateText, problemReader);
			// The data source is the last result, not the target data, so the filter can only
			// narrow what was already found.
			engine.SearchDataFactory = new SearchDataXMLFactory(this.searchResult);

			//検索中 中止可能ウィンドウを表示させる為に使用
			engine.ProgressWindow = new SearchProgressWindow();
			engine.ProgressWindow.Owner = this;

			engine.RunWorkerCompleted += (sender, e) =>
			{
				if (e.Cancelled == false)
				{
					try
					{
						//結果が0件だったら

						if (engine.Result == null || !engine.Result.Elements().Any())
						{
							engine.CloseProgressWindow(true);

							//検索結果の問題が一件もない
							MessageBoxEx.Show(this, "絞り込み条件に合う問題がありません。条件を変更してやり直して下さい。",
													MessageBoxButton.OK, MessageBoxImage.Asterisk);
						}
						else
						{
							// No related-problem flag is passed, and searchResult is kept, so a
							// cancel goes back to the unfiltered list.
							this.searchCompleted(engine.Result);
						}
					}
					catch (Exception ex)
					{
						engine.CloseProgressWindow(true);
						MessageBoxEx.Show(ex.Message, MessageBoxImage.Hand);
					}
				}
			};

			//検索開始
			engine.Start();
		}

		/// <summary>
		/// ユーザデータベース設定ファイルパスからデータベース問題情報を読んで
		/// 検索条件選択用の「構成要素」にデータベースの存在を判定して登録する
		/// 「問題のみ」用
		/// </summary>
		/// <param name="searchTargetDocument"></param>
		private void setUDBCondition(XDocument searchTargetDocument)
		{
			// Nothing happens for a missing document or root.
			if (searchTargetDocument == null || searchTargetDocument.Root == null)
				return;

			var componentElement = GlobalMethod.GetItemsElement(searchTargetDocument.Root, "component");
			XElement udbElement = null;

			if (componentElement != null)
			{
				// The user-database entry is the type element with id "0" under the component
				// items.
				udbElement = componentElement.Elements("type")
					.Where(e => (string)e.Attribute("id") == "0")
					.FirstOrDefault();
			}

			var udbInfoFilePath = RegisterToUserDatabase.GetTargetProblemInfoPath(this.searchTarget);
			var udbInfoDoc = GlobalMethod.GetDocument(udbInfoFilePath);

			// The entry is needed only when the target's user-database info has at least one
			// problem element. Otherwise an existing entry is removed.
			if ((udbInfoDoc != null) && (udbInfoDoc.Root != null)
				&& (udbInfoDoc.Root.Elements("problem").Count() > 0))
			{
				// A type element and two items are created only when none exists. If the component
				// items element is missing too, it is created and appended to the root.
				if (udbElement == null)
				{
					udbElement = new XElement("type",
										   new XAttribute("id", "0"),
										   new XAttribute("name", "データベース"),
										   new XElement("item",
													 new XAttribute("id", "0"),
													 new XAttribute("name", "データベース問題")),
										   new XElement("item",
													 new XAttribute("id", "1"),
													 new XAttribute("name", "ユーザーデータベース問題"))
										 );

					if (componentElement == null)
					{
						componentElement = new XElement("items",
																  new XAttribute("class", "component"),
																  new XAttribute("name", "構成要素"));
						searchTargetDocument.Root.Add(componentElement);
					}
					componentElement.Add(udbElement);
				}
			}
			else
			{
				if (udbElement != null)
					udbElement.Remove();
			}
		}

		/// <summary>
		/// Re-marks every result row against Problems: checked if a match exists, and enabled as
		/// the match is, or enabled when there is no match.
		/// </summary>
		private void adjustSearchResultSelection(ObservableCollection<ProblemInfo> searchResult)
		{
			if (searchResult == null)
				return;

			foreach (ProblemInfo searchProblem in searchResult)
			{
				var matchBigProblem = this.GetMatchBigProblem(searchProblem);
				searchProblem.IsChecked = (matchBigProblem != null);
				searchProblem.IsEnabled = (matchBigProblem != null) ? matchBigProblem.IsEnabled : true;
			}
		}

		private AddLayoutProblemResult addLayoutProblem(ProblemInfo selectedProblem)
		{
			// Null input reports Error and adds nothing.
			if (selectedProblem == null)
				return AddLayoutProblemResult.Error;

			//選択済み問題リストに該当アイテムが存在するかどうか確認
			var sameSelectedProblem = GetMatchBigProblem(selectedProblem);

			// When a match already exists nothing is added and Success is still returned, so a
			// duplicate pick is not an error.
			if (sameSelectedProblem == null)
			{
				//リストに該当アイテムが存在せず、リスト数が規定値に達していない場合は新規登録
				if (this.SelectedProblemCount < MaxLayoutProblemsCount)
				{
					// The entry added is a clone, not the result row. The result page's change
					// handling is detached from it, and its check flag is cleared.
					var offsetProblem = selectedProblem.Clone(null, Problems);

					if (this.selectLayoutProblems != null)
						this.selectLayoutProblems.RemoveProblemPropertyChanged(offsetProblem);

					offsetProblem.IsChecked = false;	//選択リストにアイテムを作る時に、このフラグが立っている必要はない

					// Inserted where getInsertProblemIndex points, or appended when that gives -1.
					var insertIdx = this.getInsertProblemIndex();

					if (insertIdx == -1)
					{
						Problems.Add(offsetProblem);
					}
					else
					{
						Problems.Insert(insertIdx, offsetProblem);
					}
				}
				else
				{
					return AddLayoutProblemResult.MaxOver;
				}
			}

			return AddLayoutProblemResult.Success;
		}

		/// <summary>検索条件に合致した問題の挿入先のインデックス番号を求めて返す</summary>
		/// <returns></returns>
		private int getInsertProblemIndex()
		{
			//追加や置換をするアイテムを探して取得
			ProblemInfo changeInfo = this.Problems.Where(problem => (
												problem.SimilarSearchStatus == ProblemInfo.SimilarProblemSearchStatus.AddTarget
												|| problem.SimilarSearchStatus == ProblemInfo.SimilarProblemSearchStatus.ReplaceTarget))
												.FirstOrDefault();
			// changeInfo is the first entry marked AddTarget or ReplaceTarget. The index returned
			// is that of the first later entry whose OldIndex is not NotLayouted. For example,
			// with A as AddTarget, B as NotLayouted and C with an OldIndex, the result is 2, so
			// the new item goes in before C.
			if (changeInfo == null)
				return -1;

			//該当アイテムのインデックスを取得
			int i = this.Problems.IndexOf(changeInfo);
			if (i == -1)
				return -1;

			//リストから消されたアイテムかを探して取得
			ProblemInfo deleteInfo = this.Problems.Skip(i + 1).Where(problem => (problem.OldIndex != ProblemInfo.NotLayouted)).FirstOrDefault();
			if (deleteInfo == null)
				return -1;

			//消されたアイテムのインデックスを返す
			return this.Problems.IndexOf(deleteInfo);
		}

		/// <summary>検索結果リスト上で表示されている大問を選択解除する</summary>
		/// <param name="selectedProblem"></param>
		private void deleteLayoutProblemsFromSearchResultList(ProblemInfo selectedProblem)
		{
			// Nothing is done for a null row, or when no entry in Problems matches it.
			if (selectedProblem == null)
				return;
			//該当大問を探して取得
			ProblemInfo matchBigProblem = this.GetMatchBigProblem(selectedProblem);

			// Copies in both result lists are unchecked before the entry is removed, so they are
			// not left showing as picked.
			if (matchBigProblem != null)
			{
				//表示されているすべての問題リストのチェックを外す
				this.changeSelectionForBigProblemDelete(matchBigProblem, this.selectLayoutProblems.Problems);
				this.changeSelectionForBigProblemDelete(matchBigProblem, this.selectLayoutProblems.RelatedProblems);

				//大問を消す
				matchBigProblem.Remove();
			}

		}

		/// <summary>選択済み問題一覧リストから大問アイテムを削除(一括)する</summary>
		private void deleteLayoutProblemsFromSelectedProblemsList()
		{
			if (this.Problems != null)
			{
				// Snapshotted with ToList because Remove changes Problems during the loop. Entries
				// with a null IsChecked pass the filter but are not removed.
				var selectedProblems = Problems.Where(problem => (problem.IsChecked != false));

				foreach (var selectedProblem in selectedProblems.ToList())
				{
					if (selectedProblem.IsChecked == true)
					{
						if (this.selectLayoutProblems != null)
						{
							// Result pages are touched only when one exists.
							this.changeSelectionForBigProblemDelete(selectedProblem, this.selectLayoutProblems.Problems);
							this.changeSelectionForBigProblemDelete(selectedProblem, this.selectLayoutProblems.RelatedProblems);
						}
						selectedProblem.Remove();
					}
				}
			}
		}

		/// <summary>指定された大問と一致した problemInfo を targetItems(検索結果リスト)から取得し、 そのチェックを解除する</summary>
		/// <param name="bigProblem"></param>
		/// <param name="targetItems"></param>
		private void changeSelectionForBigProblemDelete(ProblemInfo bigProblem, ObservableCollection<ProblemInfo> targetItems)
		{
			// Works on null lists and on lists without a match; only a found match is unchecked.
			if (targetItems != null)
			{
				var matchBigProblem = GlobalMethod.GetMatchBigProblem(bigProblem, targetItems);
				if (matchBigProblem != null)
				{
					matchBigProblem.IsChecked = false;
				}
			}
		}

		/// <summary>現在選択 が入っている画面の問題選択枠にある問題すべてを選択するボタンが押された時に表示されている問題すべてを選択状態にする</summary>
		private void selectAllProblems(object sender, RoutedEventArgs e)
		{
			// Select-all acts on the result page's view and stops at the cap.
			if (this.selectLayoutProblems == null)
				return;

			// 選択可能に表示されている問題の中から、選択可能かつ未選択な問題を抽出
			int i_checkCount = this.SelectedProblemCount;

			string message;

			//選択済み 問題リストの問題の件数が問題数の上限に達していた場合は、メッセージボックスを表示して処理を終了する。
			if (i_checkCount >= MaxLayoutProblemsCount)
			{
				message = string.Format("レイアウト可能な問題数の上限は {0} 問です。\n既に上限数を選択済みのため実行できません。", MaxLayoutProblemsCount);
				MessageBoxEx.Show(message, MessageBoxImage.Asterisk);
				return;
			}


			// Unchecked rows are counted from the page's Problems, while the loop below walks
			// ProblemCollectionView.
			var noCheckedAndEnabledProblems = this.selectLayoutProblems.Problems
				.Where(problem => (problem.IsChecked == false));

			//選択できる残り件数
			int i_remainderCount = MaxLayoutProblemsCount - i_checkCount;
			int noCheckedEndEnabledProblemsCount = noCheckedAndEnabledProblems.Count();

			//未選択な問題の数が選択できる残り件数以上だった場合
			int startProblemNo = 1;

			// When there are at least as many unchecked rows as free places, the user picks a
			// 1-based starting row. For example, with 95 picked, 5 places and 20 unchecked rows, a
			// start of 10 checks rows from 10 onward until 5 have been checked.
			if (noCheckedEndEnabledProblemsCount >= i_remainderCount)
			{
				//開始位置指定ウィンドウを表示
				SetStartProblemNoWindow startNoWindow = new SetStartProblemNoWindow();

				message = string.Format("未選択の問題 {0} 問 の中から、{1} 問 を選択します。", noCheckedEndEnabledProblemsCount, i_remainderCount);

				startNoWindow.Owner = this;
				startNoWindow.textblockMessage.Text = message;
				// The mask allows 0 up to the row count. A start of 0 is raised to 1 by Math.Max
				// in the loop.
				startNoWindow.xamMaskedEditorStartNo.Mask = string.Format("{{number:0-{0}}}", this.selectLayoutProblems.Problems.Count());
				startNoWindow.ShowInTaskbar = false;

				if (startNoWindow.ShowDialog() == true)
				{    //   入力値取得して開始インデックスとする
					// A dialog confirmed with no value keeps the default start of 1. A value that
					// is not a number stops with an error.
					if ((startNoWindow.xamMaskedEditorStartNo.Value != null)
						&& (!int.TryParse(startNoWindow.xamMaskedEditorStartNo.Value.ToString(), out startProblemNo)))
					{
						MessageBoxEx.Show("入力エラー", MessageBoxImage.Hand);
						return;
					}
				}
				else
				{
					// Cancelling the start dialog leaves everything unchecked.
					return;
				}
			}

			//表示されている件数分処理します(追加限界になるかFor文が終了するまで)

			var collectionView = this.selectLayoutProblems.ProblemCollectionView;
			if (collectionView != null)
			{
				for (int itemIndex = Math.Max(startProblemNo, 1); itemIndex <= collectionView.Count; itemIndex++)
				{
					if (i_remainderCount <= 0) break;

					// The 1-based row number is turned into the view's 0-based index.
					var problem = collectionView.GetItemAt(itemIndex - 1) as ProblemInfo;
					if (problem != null)
					{
						// Rows already checked are skipped and do not use up a free place.
						if (problem.IsChecked != true)
						{
							problem.IsChecked = true;
							i_remainderCount--;
						}
					}
				}
			}
		}

		/// <summary>ランダム選択ボタンが押された時に表示されている未選択の問題から指定数をランダムに選択状態にする</summary>
		private void selectRandomProblems(object sender, RoutedEventArgs e)
		{
			if (this.selectLayoutProblems == null)
				return;

			// Random selection draws from rows that are visible in the view and unchecked.
			int selectedCount = this.SelectedProblemCount;

			var message = string.Format("レイアウト可能な問題数の上限は {0} 問です。", MaxLayoutProblemsCount);

			//選択済み 問題リストの問題の件数が問題数の上限に達していた場合は、メッセージボックスを表示して処理を終了する。
			if (selectedCount >= MaxLayoutProblemsCount)
			{
				message += "\n既に上限数を選択済みのため実行できません。";
				MessageBoxEx.Show(message, MessageBoxImage.Asterisk);
				return;
			}

			// 選択可能に表示されている問題の中から、選択可能かつ未選択な問題を抽出
			var problems = this.selectLayoutProblems.ProblemCollectionView.Cast<ProblemInfo>();

			var noCheckedAndEnabledProblems = problems.Where(problem => (problem.IsChecked == false))
											.ToList();

			// With no candidates the dialog is not shown.
			int noCheckedAndEnabledProblemsCount = noCheckedAndEnabledProblems.Count;
			if (noCheckedAndEnabledProblemsCount < 1)
			{
				//選択可能なアイテムがない場合
				message = "選択可能な問題が1問もないため実行できません。";
				MessageBoxEx.Show(message, MessageBoxImage.Asterisk);
				return;
			}

			//選択問題数設定ウィンドウを表示
			SetRandomSelectCountWindow selectCountWindow = new SetRandomSelectCountWindow();

			//選択できる残り件数

			int selectedableCount = MaxLayoutProblemsCount - selectedCount;
			// The most that can be picked is the smaller of the free places and the candidates.
			// For example, 98 picked and 30 candidates give 2.
			if (noCheckedAndEnabledProblemsCount < selectedableCount)
			{
				selectedableCount = noCheckedAndEnabledProblemsCount;
			}

			message = string.Format("( {0} 問 まで指定できます。)", selectedableCount);

			selectCountWindow.Owner = this;
			selectCountWindow.textblockMessage.Text = message;
			selectCountWindow.xamMaskedEditorSelectCount.Mask = string.Format("{{number:0-{0}}}", selectedableCount);
			// The default count is that maximum, capped at 5.
			selectCountWindow.xamMaskedEditorSelectCount.Value = (selectedableCount < 5) ? selectedableCount : 5;
			selectCountWindow.ShowInTaskbar = false;

			if (selectCountWindow.ShowDialog() == true)
			{
				//   入力値取得して選択問題数(count)とする

				int count;
				// A confirmed dialog with no value, or a value that is not a number, shows an
				// input error and selects nothing.
				if (selectCountWindow.xamMaskedEditorSelectCount.Value != null)
				{
					if (!int.TryParse(selectCountWindow.xamMaskedEditorSelectCount.Value.ToString(), out count))
					{
						MessageBoxEx.Show("入力エラー", MessageBoxImage.Hand);
						return;
					}


					// With the history option on, candidates that have a usage history are
					// dropped. If that leaves fewer rows than asked for, the count drops to what
					// remains and the user is told.
					if (selectCountWindow.checkBoxHistory.IsChecked == true)
					{
						// 問題使用履歴有りチェック済みの場合は、該当条件の未選択アイテムを再度抽出
						noCheckedAndEnabledProblems = problems.Where(problem => ((problem.IsChecked == false)
																&& (problem.History.HasHistory == false)))
								.ToList();

						noCheckedAndEnabledProblemsCount = noCheckedAndEnabledProblems.Count;

						// 0件だったら終了
						if (noCheckedAndEnabledProblemsCount == 0)
						{
							MessageBoxEx.Show("問題使用履歴のある問題を省いたため、1問も選択されませんでした。", MessageBoxImage.Asterisk);
							return;
						}

						// 条件をクリアした問題数が選択しようとした件数より少ない場合は、件数を条件問題数に変更して、メッセージボックスで通知
						if (count > noCheckedAndEnabledProblemsCount)
						{
							MessageBoxEx.Show(string.Format("問題使用履歴のある問題を省いたため、指定した問題数分選択できません。\n" +
																"{0} 問が選択されました。", noCheckedAndEnabledProblemsCount), MessageBoxImage.Asterisk);
							count = noCheckedAndEnabledProblemsCount;
						}
					}

					var rnd = new Random();
					// The picks are drawn without repeats: remainder holds the candidate positions
					// not yet taken.
					var remainder = new List<int>();
					var selectCand = new List<int>();

					// 項目数分が利用可能
					for (int i = 0; i < noCheckedAndEnabledProblemsCount; i++)
					{
						remainder.Add(i);
					}

					// 選択必要数分の項目IDをランダムに取得
					for (int j = 0; j < count; j++)
					{
						// The range shrinks by one each round to match remainder. For example,
						// with 4 candidates and a count of 2: Next(4)=2 takes 2, leaving [0,1,3];
						// Next(3)=0 then takes 0.
						int idx = rnd.Next(noCheckedAndEnabledProblemsCount - j); // この時点での残り項目数をもとに選択する
						selectCand.Add(remainder.ElementAt(idx));  // 項目IDの取得
						remainder.RemoveAt(idx); // IDの方は取得したのでリストから抹消
					}

					// Sorting makes the picked rows get checked in view order, e.g. [2,0] becomes
					// [0,2].
					selectCand.Sort();

					// 項目IDリストの整合性が取れているはず
					for (int elemId = 0; elemId < count; elemId++)
					{
						// Each picked position is looked up in the same candidate list the
						// positions were drawn from.
						var randomProblem = noCheckedAndEnabledProblems.ElementAt(selectCand.ElementAt(elemId));
						randomProblem.IsChecked = true;

					}
				}
				else
				{
					//入力エラーのメッセージボックスを表示して終了
					MessageBoxEx.Show("入力エラー", MessageBoxImage.Hand);
					return;
				}
			}
			else
			{
				return;
			}

		}



		#endregion 画面推移

		#region 検索条件保存
		/// <summary>現在の検索条件をSearchConditionDataSource(検索条件が保持されている)に保持し、RegistarWorkに保管する</summary>
		/// <param name="doc"></param>
		private void saveSearchCondition(XDocument doc)
		{
			// Saves only when there is a document and a condition page to read the way from.
			if (doc == null || doc.Root == null)
				return;

			if (this.setSearchConditions == null)
				return;

			SearchInit.WayType wayType;
			// The way is read from which panel is visible: the book grid means Paper, the number
			// panel means Number, anything else means Detail.
			if (this.setSearchConditions.gridBook.Visibility == Visibility.Visible)
			{
				wayType = SearchInit.WayType.Paper;
			}
			else if (this.setSearchConditions.ucSetSearchFromNumber.Visibility == Visibility.Visible)
			{
				wayType = SearchInit.WayType.Number;
			}
			else
			{
				wayType = SearchInit.WayType.Detail;
			}

			if (this.setSearchConditions.ucBookControl.IsBookVisible)
			{
				// When the book is visible, its current page number is stored as a pageno
				// attribute on the root.
				doc.Root.SetAttributeValue("pageno", this.setSearchConditions.ucBookControl.NowNo.ToString());
			}

			// Written to the per-target copy set by getSearchTargetDocument.
			GlobalMethod.SaveXDocument(doc, this.selectedTargetTempPath);

			// Remembering the way lets a restored session go straight back to this condition page.
			this.searchInit.LastSearchWay = wayType;
		}
		#endregion 検索条件保存

		#region 付加機能
		/// <summary>検索条件のDataSourceから検索条件用Elementを返す</summary>
		/// <param name="condition"></param>
		/// <returns></returns>
		public ISearchConditionEx CreateNormalSearchCondition(XElement condition)
		{
			if (condition == null)
				return null;

			// The changer comes from the condition root's id attribute.
			ItemIDChanger changer = GlobalSearchDataTables.ChangerDictionary[(string)condition.Attribute("id")];

			var checker = new ItemIDCircularChecker(changer);

			// 除外指定によるエラーのチェック
			if (checker.CheckIsCircular())
				return null;

			// The text callback completes relative question paths before CreateText is raised (see
			// selectLayoutProblems_CreateText).
			return new NormalCondition(condition, changer, this.selectLayoutProblems_CreateText, this.problemReader);
		}

		/// <summary>問題番号画面からようの検索条件を生成して返す</summary>
		public ISearchConditionEx CreateProblemNumberSearchCondition(XElement condition)
		{
			if (condition == null)
				return null;

			ItemIDChanger changer = GlobalSearchDataTables.ChangerDictionary[(string)condition.Attribute("id")];

			var checker = new ItemIDCircularChecker(changer);

			// 除外指定によるエラーのチェック
			if (checker.CheckIsCircular())
				return null;

			// Number searches use the same changer lookup and circular check, but take no text
			// callback or reader.
			return new ProblemNumberCondition(condition, changer);
		}
		
		/// <summary>ブックページの本文ID(ファイル名)から問題をひっかりけるような検索条件を作る</summary>
		/// <param name="fileName"></param>
		/// <returns></returns>
		public ISearchConditionEx CreateFileNameSearchCondition(string fileName)
		{
			return new FileNameCondition(fileName);
		}

		/// <summary>検索条件に合わせてレイアウトができない問題とその理由をポップアップに表示する</summary>
		/// <param name="nonAvailableProblems"></param>
		private void showNonAvailableProblemsMessage(XElement nonAvailableProblems)
		{
			// A null or empty list clears the panel and closes any open popup window.
			if (nonAvailableProblems == null)
			{
				clearNonAvailableProblem();
				return;
			}

			// Converted with the creator from the last search and no condition root.
			var problems = this.createProblems.GetProblems(nonAvailableProblems, null);

			if(problems == null || !problems.Any())
            {
				clearNonAvailableProblem();
				return;
			}

			panelNonAvailableProblem.DataContext = problems;
			if(nonAvailableProblemWindow != null)
            {
				// An open popup window is updated with the same list as the panel.
				nonAvailableProblemWindow.DataContext = panelNonAvailableProblem.DataContext;
            }
		}

		protected override void adjustWindowMinSize()
		{
			// The base adjustment runs first, then the size is set again, and the resulting full
			// size is recorded for saving on close.
			base.adjustWindowMinSize();

			this.setWindowSize();

			if (this.windowSizeInfo != null)
			{
				this.windowSizeInfo.Width = this.fullRect.Width;
				this.windowSizeInfo.Height = this.fullRect.Height;
			}
		}

		/// <summary>リストのアイテムを移動する(ドラッグ)</summary>
		/// <param name="srcIndex">移動元</param>
		/// <param name="dstIndex">移動先</param>
		private void MoveSelectedProblemsList(int srcIndex, int dstIndex)
		{
			if (this.Problems == null)
				return;

			// Reorders in place, so Problems raises a single move change rather than a remove and
			// an add.
			this.Problems.Move(srcIndex, dstIndex);
		}

		private void buttonNonAvailableProblem_Click(object sender, RoutedEventArgs e)
		{
			// Only one popup window exists at a time. Its Closed handler clears the field so the
			// next click creates a new one, while a later click on an open window brings it
			// forward.
			if(nonAvailableProblemWindow == null)
            {
				nonAvailableProblemWindow = new NonAvailableProblemsWindow();
				nonAvailableProblemWindow.Owner = this;
				nonAvailableProblemWindow.DataContext = panelNonAvailableProblem.DataContext;
				nonAvailableProblemWindow.Closed += (s, ev) => nonAvailableProblemWindow = null;
				nonAvailableProblemWindow.Show();
            }
            else
            {
				nonAvailableProblemWindow.Activate();
			}
		}

		private void clearNonAvailableProblem()
        {
			// A new empty collection replaces the old one rather than clearing it, so the list
			// given to an earlier popup is left untouched.
			panelNonAvailableProblem.DataContext = new ObservableCollection<ProblemInfo>();

			if(nonAvailableProblemWindow != null)
            {
				// Closing runs the window's Closed handler, which clears the field.
				nonAvailableProblemWindow.Close();
			}
		}
		#endregion 付加機能

		/// <summary>問題を選択済みリストに追加した結果</summary>
		private enum AddLayoutProblemResult
		{
			/// <summary>
			/// Values start at 1, so an uninitialised value of 0 matches no named result.
			/// </summary>
			Success = 1,
			MaxOver = 2,
			Error = 3,
		}
	}
}

/*
 * Runs a problem-selection screen made of a main search-result list, a related-problem list, an
 * information pane for the activated problem and a separate preview window, plus filter and sort
 * popups. Activating a row in the main list hides the preview window, rebuilds the related list
 * (unless the layout is ForUDBEdit) and refreshes the information pane. Activating a row in the
 * related list shows that problem in the preview window. The items of both lists are hooked so
 * that an IsChecked change raises Select. Preferred sizes set before Loaded are applied by
 * initSize, and Dispose reports the current sizes back through SetSize.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Xml.Linq;
using System.Windows.Interop;

namespace Dorlania.CYTETEC.PrintCreator.Search
{
        /// <summary>
        /// 問題検索結果の一覧、関連問題の一覧、選択された問題の情報表示と
        /// 絞込み・並び替えを管理するユーザーコントロールです。
        /// </summary>
    public partial class UCSelectLayoutProblems : UserControl , IDisposable
    {
        /// <summary>
        /// Preferred width of the search column, stored by the SearchProblemListWidth setter; 0
        /// means no preference, so initSize leaves the column widths from markup untouched.
        /// </summary>
        private double searchProblemListWidth = 0;
        /// <summary>
        /// Preferred height of the search-list row; initSize uses it only when it is non-zero and
        /// the related list is visible.
        /// </summary>
        private double searchProblemListHeight = 0;

        /// <summary>
        /// ユーザーコントロールのフィールドの表示レイアウト
        /// </summary>
        public UCSearchProblemList.FieldLayoutType NowFieldLayoutType
        {
            get
            {
                return ucSearchProblemList.NowFieldLayoutType;
            }
            set
            {
                ucSearchProblemList.NowFieldLayoutType = value;
                // ForUDBEdit hides select-all, random select and the count; any other mode hides
                // the search button instead. Neither branch makes a control visible again, so a
                // control collapsed by one mode stays collapsed after switching modes.
                if (value == UCSearchProblemList.FieldLayoutType.ForUDBEdit)
                {
                    this.buttonSelectAll.Visibility = Visibility.Collapsed;
                    this.buttonSelectRandom.Visibility = Visibility.Collapsed;
                    this.textBlockProblemsCount.Visibility = Visibility.Collapsed;
                }
                else
                {
                    this.buttonSearch.Visibility = Visibility.Collapsed;
                }
            }
        }

        public double SearchProblemListWidth
        {
            get {
                // Returns the column's current laid-out width rather than the stored preference,
                // so a read just after a write does not return the written value.
                return searchProblemsColumn.ActualWidth;
            }
            set {
                searchProblemListWidth = value;
            }
        }

        public double SearchProblemListHeight
        {
            get
            {
                // Like the width getter, reports the row's actual height; Dispose sends this value
                // out through SetSize.
                return searchProblemsListWindowRow.ActualHeight;
            }
            set
            {
                searchProblemListHeight = value;
            
            }
        }

        public double PrevewPaneHeight
        { 
            get
            {
                return ucSelectProblemInformations.PreviewPaneHeight;
            }

            set
            {
                // Writes the same height to the information pane and to the preview window's pane
                // so both previews match; the getter reads only the first one.
                ucSelectProblemInformations.PreviewPaneHeight = value;
                RelatedProblemWindow.ucSelectProblemInformations.PreviewPaneHeight = value;
            }
        
        }

        /// <summary>
        /// Raised from Dispose with the current sizes, so a host can keep them and pass them back
        /// through the setters when it creates the control again.
        /// </summary>
        public delegate void SetSizeEventHandler(double searchProblemListHeight, double searchProblemListWidth, double prevewPaneHeight);
        public event SetSizeEventHandler SetSize;

        /// <summary>
        /// Raised for any problem in either list whose IsChecked changes.
        /// </summary>
        public delegate void SelectEventHandler(ProblemInfo selectedItem);
        public event SelectEventHandler Select;

        /// <summary>
        /// Raised with the new related list each time displayRelatedProblems builds one for a
        /// non-null problem.
        /// </summary>
        public delegate void RelatedProblemDisplayEventHandlar(ObservableCollection<ProblemInfo> relatedProblems);
        public event RelatedProblemDisplayEventHandlar RelatedProblemDisplay;

        /// <summary>
        /// Turns problem XML into ProblemInfo lists and fills usage history; its ProblemInfoCreator
        /// is assigned in the constructor.
        /// </summary>
        CreateProblems createProblems = new CreateProblems();

        /// <summary>
        /// A single preview window lives as long as the control; it is shown and hidden as rows are
        /// activated and is closed only in Dispose.
        /// </summary>
        public RelatedProblemPreviewWindow RelatedProblemWindow = new RelatedProblemPreviewWindow();

        

        /// <summary>
        /// UCSelectLayoutProblems constructor
        /// </summary>
        public UCSelectLayoutProblems()
        {
            InitializeComponent();

            // When the preview window is hidden, the related list's selection is cleared so no
            // related row stays selected while its preview is closed.
            RelatedProblemWindow.IsVisibleChanged += (c, d) =>
            {
                if (RelatedProblemWindow.Visibility == Visibility.Hidden)
                {
                    ucSearchProblemListForRelated.ClearRecordSelect();
                }
            };

            //設定
            ucSearchProblemList.NowFieldLayoutType = UCSearchProblemList.FieldLayoutType.Normal;
            ucSearchProblemListForRelated.NowFieldLayoutType = UCSearchProblemList.FieldLayoutType.ForRelated;
            // A main-list activation skips the related-problem search when the layout is
            // ForUDBEdit.
            ucSearchProblemList.ActivateProblem += (selectedProblem) =>
            {
                displaySelectedProblemInformations(selectedProblem, NowFieldLayoutType != UCSearchProblemList.FieldLayoutType.ForUDBEdit);
            };

            ucSearchProblemListForRelated.ActivateProblem += (selectedProblem) =>
            {
                displaySelectedProblemInformationsForRelated(selectedProblem);
            };


            // Starts with an empty filter template, so FilterCondition is never null before the
            // first filter.
            FilterCondition = createFilterConditionXML();

            createProblems.ProblemInfoCreator = new ProblemInfoFactory();

            // An explicit null DataContext stops this control from inheriting the parent's data
            // context; the count text blocks get their own DataContext in the list setters.
            DataContext = null;
        }


        /// <summary>
        /// 表示並び替え選択変更イベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void comboBoxSort_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (ucSearchProblemList != null && ucSearchProblemList.xamDataGrid1 != null
                 && ucSearchProblemList.xamDataGrid1.DataSource != null
                 )
            {
                // The combo index maps to a sort as built by initSort: 0 clears the custom sort, 1
                // sorts by title, 2 to 1+n sort by the n condition types, and anything else sorts
                // by usage history. With three condition types, indexes 2, 3 and 4 select
                // components 0, 1 and 2, and index 5 selects history. Direction index 0 means
                // ascending; any other value means descending.
                ListCollectionView view = CollectionViewSource.GetDefaultView(ucSearchProblemList.xamDataGrid1.DataSource) as ListCollectionView;
                if (comboBoxSort.SelectedIndex == 0)  // 0:標準(タイトル問題文)
                {
                    view.CustomSort = null;
                }
                else if (comboBoxSort.SelectedIndex == 1)  // 1:タイトル
                {
                    view.CustomSort = new ProblemInfoSorter(ProblemInfoSorter.SortType.Title,
                                                            listBoxSortDirection.SelectedIndex == 0 ? ProblemInfoSorter.SortDirection.Ascending : ProblemInfoSorter.SortDirection.Descending);
                }
                else if (comboBoxSort.SelectedIndex > 1 && comboBoxSort.SelectedIndex < (2 + (conditionInformation == null ? 0 : conditionInformation.Count())))
                {
                    view.CustomSort = new ProblemInfoSorter(ProblemInfoSorter.SortType.Component,
                                            listBoxSortDirection.SelectedIndex == 0 ? ProblemInfoSorter.SortDirection.Ascending : ProblemInfoSorter.SortDirection.Descending,
                                            comboBoxSort.SelectedIndex - 2);
                }
                else // 問題使用履歴
                {
                    view.CustomSort = new ProblemInfoSorter(ProblemInfoSorter.SortType.History,
                                            listBoxSortDirection.SelectedIndex == 0 ? ProblemInfoSorter.SortDirection.Ascending : ProblemInfoSorter.SortDirection.Descending);
                }

                // Refresh applies the new comparer to the grid, then the first record of the
                // re-sorted list is selected.
                view.Refresh();  // 再表示

                ucSearchProblemList.SelectFirstRecord();
            }
        }

        /// <summary>
        /// [絞込み]ボタンクリックのイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void xamMenuItemFilter_Click(object sender, EventArgs e)
        {
            // Each click toggles the popup, so a second click closes it.
            if (popupFilter != null) 
            {
                popupFilter.IsOpen = !popupFilter.IsOpen;
            }
        }

        /// <summary>
        /// [表示並び替え]ボタンクリックのイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void xamMenuItemSort_Click(object sender, EventArgs e)
        {
            if (popupSort != null) 
            {
                popupSort.IsOpen = !popupSort.IsOpen;
            }
        }

        /// <summary>
        /// 絞込みのOKボタンクリック
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonFilter_Click(object sender, RoutedEventArgs e)
        {
            // Closes the popup and hands the request to FilterOK subscribers; this method itself
            // does not filter the list.
            if (popupFilter != null) 
            {
                popupFilter.IsOpen = false;
            }

            if (FilterOK != null) 
            {
                FilterOK(sender, e);
            }
        }

        /// <summary>
        /// 絞込みクリアクリック
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonFilterClear_Click(object sender, RoutedEventArgs e)
        {
            if (popupFilter != null) 
            {
                popupFilter.IsOpen = false;
            }

            // Resets the condition and the freeword box before raising FilterCancel, so any
            // subscriber that reads FilterCondition sees the empty template.
            FilterCondition = createFilterConditionXML();

            ucSearchFromFreewordComboBox.ClearSelectedValue();

            if (FilterCancel != null) 
            {
                FilterCancel(sender, e);
            }
        }

        /// <summary>
        /// ロード時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Makes the preview window owned by the hosting window; initSize runs here because it
            // needs actual widths and heights, which exist only after layout.
            RelatedProblemWindow.Owner = Window.GetWindow(this);
            initSize(); //初期サイズ設定
        }

        /// <summary>
        /// 問題プロパティ変更
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void problem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only IsChecked changes are forwarded; if the sender is not a ProblemInfo, Select
            // receives null.
            if (Select != null && e.PropertyName == "IsChecked")
            {
                Select(sender as ProblemInfo);
            }
        }

        #region パブリック変数、メソッド

        #region パブリックメソッド

        /// <summary>
        /// dispose
        /// </summary>
        public void Dispose()
        {
            //サイズ設定
            if (SetSize != null)
            {
                // The height is reported as 0 when the related list is hidden, and initSize treats
                // 0 as no preference, so a hidden list never restores a stale row height.
                SetSize(IsVisibleRelatedProblemsWindow ? SearchProblemListHeight : 0, SearchProblemListWidth, PrevewPaneHeight);    
            }

            //キャッシュのクリア（メモリリークような気がしたので）            
            Problems = null;
            // Assigning null through both setters unhooks problem_PropertyChanged from every item
            // that was still attached.
            RelatedProblems = null;
            
            ucSelectProblemInformations.ucProblemPreview.Dispose();

            // Closing, rather than hiding, the owned preview window ends its life together with
            // this control.
            RelatedProblemWindow.Close();

        }

        /// <summary>
        /// 問題のプロパティ変更イベントの解除
        /// </summary>
        /// <param name="problem"></param>
        public void RemoveProblemPropertyChanged(ProblemInfo problem)
        {
            // Detaches a single problem from Select notifications; a null problem is ignored.
            if (problem != null)
            {
                problem.PropertyChanged -= problem_PropertyChanged;
            }
        }


        /// <summary>
        /// 情報更新
        /// </summary>
        /// <param name="isRelated"></param>
        public void UpdatePage(bool isRelated = true)
        {
            // Redraws the information for the current main-list selection and does nothing when no
            // row is selected; by default it also rebuilds the related list.
            ProblemInfo selectedProblem = ucSearchProblemList.SelectedItem;
            if (selectedProblem != null)
            {
                //UCSelectProblemInformations再描画
                displaySelectedProblemInformations(selectedProblem, isRelated);
            }
        }

        #endregion

        #endregion

        #region 問題一覧操作

        /// <summary>
        /// 関連情報の表示
        /// </summary>
        /// <param name="targetProblem"></param>
        private void displayRelatedProblems(ProblemInfo targetProblem)
        {
            
            // A null problem empties the related list without raising RelatedProblemDisplay.
            if (targetProblem == null)
            {
                RelatedProblems = null;
                return;
            }

            ObservableCollection<ProblemInfo> relatedProblems = null;
            // A problem with no RelatedFile gets its related problems from a similarity search
            // that uses its original condition XML, its search method and the relation filter for
            // the current Subject. Otherwise they are read from the related file under DataPath.
            if (string.IsNullOrEmpty(targetProblem.RelatedFile))
            {
                // 類似検索
                Search.DatabaseEngine.RelationSearchEngine search = new Search.DatabaseEngine.RelationSearchEngine();
                search.OriginalConditionXmlData = targetProblem.OriginalConditionXmlData;
                search.SearchMethod = targetProblem.SearchMethod;
                search.Filter = GlobalSearchInit.RelationFilterElement[this.Subject];
                relatedProblems = search.Search(targetProblem.FileName);
            }
            else
            {
                relatedProblems = new ObservableCollection<ProblemInfo>();
                addRelatedProblems(targetProblem.RelatedFile, relatedProblems);

                // Problems loaded from a file get the original condition XML of the problem that
                // listed them.
                foreach (ProblemInfo x in relatedProblems)
                {
                    x.OriginalConditionXmlData = targetProblem.OriginalConditionXmlData;
                }
            }

            // History is attached before the list is assigned, so the grid receives items that
            // already carry their history.
            createProblems.SetHistory(relatedProblems);
            RelatedProblems = relatedProblems;
            // Subscribers are notified only after the setter has hooked the new items and cleared
            // the related list's selection.
            RelatedProblemDisplay(RelatedProblems);

        }


        private void addRelatedProblems(string relatedFile, ObservableCollection<ProblemInfo> relatedProblems)
        {
            // A null file name leaves the list unchanged; a relative name is resolved against
            // DataPath.
            if (relatedFile == null)
                return;

            string path = System.IO.Path.Combine(DataPath, relatedFile);
            XDocument doc = GlobalMethod.GetDocument(path);
            if (doc != null)
            {
                // Each root child that lacks idxbasepath gets the CYTETEC data path before
                // GetProblems parses the document; existing attributes are kept.
                foreach (XElement ele in doc.Root.Elements())
                {
                    if (ele.Attribute("idxbasepath") == null)
                    {
                        ele.Add(new XAttribute("idxbasepath", GlobalMethod.CYTETECDataPath));
                    }
                }
            }

            if (doc != null)
            {
                ObservableCollection<ProblemInfo> probs = createProblems.GetProblems(doc.Root, null);

                foreach (ProblemInfo prob in probs)
                {
                    // A problem is skipped when GetMatchBigProblem finds a match among those
                    // already added, so repeated entries in the file appear once. Added items are
                    // unchecked clones.
                    ProblemInfo dup = GlobalMethod.GetMatchBigProblem(prob, relatedProblems);
                    if (dup == null)
                    {
                        ProblemInfo add = prob.Clone(null, relatedProblems);
                        add.IsChecked = false;
                        relatedProblems.Add(add);
                    }
                }
            }
        }

        /// <summary>
        /// 問題一覧アクティベート時イベント
        /// </summary>
        /// <param name="selectedProblem"></param>
        private void displaySelectedProblemInformations(ProblemInfo selectedProblem, bool isRelated)
        {
            // Any main-list activation closes the preview of a related problem, which may no
            // longer belong to the new selection.
            if (RelatedProblemWindow.Visibility == Visibility.Visible)
            {
                RelatedProblemWindow.Hide();
            }

            //選択された問題の情報
            if (isRelated)
            {
                displayRelatedProblems(selectedProblem);
            }
            // The information pane is refreshed after the related list, whether or not the related
            // search ran.
            ucSelectProblemInformations.DisplaySelectedProblemInformations (selectedProblem);
        }


        /// <summary>
        /// 問題一覧アクティベート時イベント
        /// </summary>
        /// <param name="selectedProblem"></param>
        private void displaySelectedProblemInformationsForRelated(ProblemInfo selectedProblem)
        {
            //選択された問題の情報
            RelatedProblemWindow.Problem = selectedProblem;

            // The problem is assigned even when it is null, but the window is shown only for a
            // real problem that is not already on screen.
            if (selectedProblem != null && RelatedProblemWindow.Visibility != Visibility.Visible)
            {
                RelatedProblemWindow.Show();

                // 親に戻す
                var window = Window.GetWindow(this);
                // Focus goes back to the owning window after Show, so keyboard input stays in the
                // main screen.
                if (window != null)
                {
                    window.Focus();
                }
                
            }

        }

        #endregion

    

        #region 表示並び順
        /// <summary>
        /// 表示並び順リス設定
        /// </summary>
        private void initSort()
        { 
            // Keeps the current sort choice across a rebuild by its name, since the same index can
            // name another sort in a list of another length; a name no longer listed falls back to
            // the standard sort.
            int lastIndex = comboBoxSort.SelectedIndex;
            // Treats no selection (-1) as the standard entry. For example, if history was at index
            // 4 with two condition types and the rebuild leaves one type, the name lookup finds
            // history at index 3.
            if (lastIndex < 0)
                lastIndex = 0;
            object lastName = lastIndex < comboBoxSort.Items.Count ? ((ComboBoxItem)comboBoxSort.Items[lastIndex]).Content : null;

            comboBoxSort.Items.Clear();
            //並び替え条件に標準を追加
            ComboBoxItem standardItem = new ComboBoxItem();
            standardItem.Content = "標準";
            comboBoxSort.Items.Add(standardItem);

            //並び替え条件にタイトルを追加 
            ComboBoxItem titleItem = new ComboBoxItem();
            titleItem.Content = "タイトル";
            comboBoxSort.Items.Add(titleItem);

            // The items are added in the same order that comboBoxSort_SelectionChanged decodes
            // indexes: standard, title, each condition type, then history.
            if (conditionInformation != null)
            {
                //並び替え条件に各選択肢Typeを追加   Mantis #16853
                for (int i = 0; i < conditionInformation.Count(); i++)
                {
                    ComboBoxItem comboBoxItem = new ComboBoxItem();
                    comboBoxItem.Content = conditionInformation.ElementAt(i).Name;
                    comboBoxSort.Items.Add(comboBoxItem);
                }
            }
            //並び替え条件に履歴を追加
            ComboBoxItem kanriItem = new ComboBoxItem();
            kanriItem.Content = "問題使用履歴";
            comboBoxSort.Items.Add(kanriItem);
            // The name lookup compares Content with object.Equals, so two condition types with the
            // same name resolve to the first one.
            lastIndex = comboBoxSort.Items.Cast<ComboBoxItem>().ToList().FindIndex(item => object.Equals(item.Content, lastName));
            comboBoxSort.SelectedIndex = (lastIndex >= 0) ? lastIndex : 0;
        }

        /// <summary>
        /// 空の絞込み条件文を生成する
        /// </summary>
        /// <returns></returns>
        private XElement createFilterConditionXML()
        {
            // Builds an empty template with freeword slots for information, title and problem
            // text; the FilterCondition getter fills these slots through SaveFreeword.
            return new XElement("conditions",
                        new XElement("freewords",
                        new XElement("information",
                            new XElement("freeword"
                            )
                        ),
                        new XElement("title",
                            new XElement("freeword"
                            )
                        ),
                        new XElement("problem",
                            new XElement("freeword"
                            )
                        )
                    )
            );
        }
        #endregion

        private void initSize()
        {
            //検索結果のサイズの初期設定
            if (searchProblemListWidth != 0)
            {
                // Converts the preferred width into star ratios. Example: a 1000-wide grid with a
                // 5-wide splitter leaves 995; a preference of 600 leaves 395, and with an
                // information minimum of 400 that becomes 400 and 595. The result is 595/400 ≈
                // 1.49 stars to 1, which keeps the proportion on resize. If the search side falls
                // below its own minimum, the markup widths stay.
                double sumWidth = gridRoot.ActualWidth - gridSplitterColumn.ActualWidth;
                double w1 = searchProblemListWidth;
                double w2 = sumWidth - w1;

                if (w2 < selectProblemInformationColumn.MinWidth)
                {
                    w2 = selectProblemInformationColumn.MinWidth;
                    w1 = sumWidth - w2;
                }

                if (w1 >= searchProblemsColumn.MinWidth)
                {
                    searchProblemsColumn.Width = new GridLength(w1 / w2, GridUnitType.Star);
                    selectProblemInformationColumn.Width = new GridLength(1, GridUnitType.Star);
                }
            }

            // Rows use the same star-ratio scheme as the columns, but only while the related list
            // is shown.
            if (IsVisibleRelatedProblemsWindow && searchProblemListHeight != 0)
            {
                double sumHeight = gridProblemList.ActualHeight - gridSplitterRow.ActualHeight;
                double h1 = searchProblemListHeight;
                double h2 = sumHeight - h1;

                if (h2 < relatedProblemsListWindowRow.MinHeight)
                {
                    h2 = relatedProblemsListWindowRow.MinHeight;
                    h1 = sumHeight - h2;
                }

                if (h1 >= searchProblemsListWindowRow.MinHeight)
                {
                    searchProblemsListWindowRow.Height = new GridLength(h1 / h2, GridUnitType.Star);
                    relatedProblemsListWindowRow.Height = new GridLength(1, GridUnitType.Star);
                }
            }

            // RelateFormウィンドウの位置、サイズ設定
            this.UpdateLayout(); // 最新の結果を取得 Point()
            Point p = ucSelectProblemInformations.PointToScreen(new Point(0, 0));
            var window = Window.GetWindow(this);
            if (window != null) 
            {
               // PointToScreen returns physical pixels, while Left and Top use 1/96-inch units, so
               // the point is scaled by 96/dpi read through GDI+. For example, at 144 DPI a point
               // at 300 pixels becomes 200. Without a host window the point stays unscaled.
               var interopHelper = new WindowInteropHelper(Window.GetWindow(this));
               System.Drawing.Graphics gra = System.Drawing.Graphics.FromHwnd(interopHelper.Handle);
               float dpiX = gra.DpiX;
               float dpiY = gra.DpiY;
               gra.Dispose();
               p.X *= 96f / dpiX;
               p.Y *= 96f / dpiY;
            }
            // The preview window opens offset 15 units right and down from the pane's corner and
            // takes the pane's size.
            p.Offset(15, 15);
            RelatedProblemWindow.Left = p.X;
            RelatedProblemWindow.Top = p.Y;
            RelatedProblemWindow.Width = ucSelectProblemInformations.ActualWidth;
            RelatedProblemWindow.Height = ucSelectProblemInformations.ActualHeight;
        }

        public System.Windows.Data.CollectionView ProblemCollectionView
        {
            get
            {
                // This is the same default view that the sort handler changes, so callers see the
                // current sort order.
                return CollectionViewSource.GetDefaultView(ucSearchProblemList.xamDataGrid1.DataSource) as CollectionView;
            }
        }

        #region プロパティ
        public ObservableCollection<ProblemInfo> Problems
        {
            get
            {
                return this.ucSearchProblemList.Problems;
            }

            set
            {
                // Unhooks the old items before replacing the list, so a list that is assigned
                // again does not get a second handler. Only items present at assignment are
                // hooked; items added to the collection later are not.
                if (this.ucSearchProblemList.Problems != null)
                {
                    foreach (var i in this.ucSearchProblemList.Problems)
                    {
                        i.PropertyChanged -= this.problem_PropertyChanged;
                    }
                }

                this.ucSearchProblemList.Problems = value;

                if (value != null)
                {
                    foreach (var i in value)
                    {
                        i.PropertyChanged += this.problem_PropertyChanged;
                    }
                }

                // The count text binds directly to the assigned collection.
                textBlockProblemsCount.DataContext = value;
            }
        }

        public event EventHandler<RoutedEventArgs> FilterOK;
        public event EventHandler<RoutedEventArgs> FilterCancel;

        private XElement filterCondition;
        public XElement FilterCondition
        {
            get
            {
                // The template is created lazily. Each read calls SaveFreeword on the stored
                // element first, so the returned XML carries the freeword box's current input.
                if (this.filterCondition == null)
                {
                    this.filterCondition = createFilterConditionXML();
                }

                ucSearchFromFreewordComboBox.SaveFreeword(this.filterCondition); 

                return filterCondition; 
            }

            private set
            {
                this.filterCondition = value;
            }
        }

        ObservableCollection<ItemType> conditionInformation;
        public ObservableCollection<ItemType> ConditionInformation
        {
            get { return conditionInformation; }
            // Every assignment rebuilds the sort choices, so this must be set again whenever the
            // condition types change, or sort indexes will point to the wrong component.
            set { conditionInformation = value; initSort(); }
        }

        /// <summary>
        /// Base folder that a problem's RelatedFile is combined with.
        /// </summary>
        public string DataPath { get; set; }   // 関連問題検索時のみ使用する

        /// <summary>
        /// Used as the key into GlobalSearchInit.RelationFilterElement for similarity searches.
        /// </summary>
        public string Subject { get; set; }

        public ObservableCollection<ProblemInfo> RelatedProblems
        {
            get
            {
                return this.ucSearchProblemListForRelated.Problems;
            }

            set
            {
                // Same hook and unhook rule as Problems, so related items also raise Select on
                // IsChecked changes.
                if (this.ucSearchProblemListForRelated.Problems != null)
                {
                    foreach (var i in this.ucSearchProblemListForRelated.Problems)
                    {
                        i.PropertyChanged -= this.problem_PropertyChanged;
                    }
                }

                this.ucSearchProblemListForRelated.Problems = value;

                if (value != null)
                {
                    foreach (var i in value)
                    {
                        i.PropertyChanged += this.problem_PropertyChanged;
                    }
                }

                textBlockRelatedCount.DataContext = value;
                // Selection is cleared after each replacement, so no row of the new list is
                // preselected.
                ucSearchProblemListForRelated.ClearRecordSelect(); // 選択解除 関連問題の中から選択したので。

            }
        }

        public bool IsVisibleRelatedProblemsWindow
        {
            get
            {
                return relatedProblemsListWindow.Visibility == Visibility.Visible;
            }

            set
            {
                // Showing the list sets a minimum height of 100 and a star height. Hiding
                // collapses the row to zero with no minimum, so the search list fills the whole
                // height. The getter reads the panel's visibility, which initSize and Dispose
                // depend on.
                if (value)
                {
                    relatedProblemsListWindowSplitter.Visibility = Visibility.Visible;
                    relatedProblemsListWindow.Visibility = Visibility.Visible;
                    relatedProblemsListWindowRow.MinHeight = 100;
                    relatedProblemsListWindowRow.Height = new GridLength(1, GridUnitType.Star);
                }
                else
                {
                    relatedProblemsListWindowSplitter.Visibility = Visibility.Collapsed;
                    relatedProblemsListWindow.Visibility = Visibility.Collapsed;
                    relatedProblemsListWindowRow.MinHeight = 0;
                    relatedProblemsListWindowRow.Height = new GridLength(0);
                }
            }
        }
        #endregion

    }
}

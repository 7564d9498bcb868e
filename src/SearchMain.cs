/*
 * Opens the search-related WPF dialogs for a native host window and carries the problem list
 * between them. Each public entry point wraps its work in a try block that shows the exception
 * message and returns false. Modal windows are attached to the host handle through
 * WindowInteropHelper so they stay above it. The Problems collection is the shared state: the
 * search dialogs receive a filtered copy, and on OK Problems is replaced by the collection the
 * dialog leaves behind. CreateImage and CreateText raised by child windows are relayed to this
 * object's own subscribers, so callers subscribe once here.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Interop;

namespace Dorlania.CYTETEC.PrintCreator.Search
{
    /// <summary>
    /// 検索処理クラスです。
    /// </summary>
    public class SearchMain
    {
        private ObservableCollection<ProblemInfo> problems;

        /// <summary>
        /// 検索で利用可能な問題情報のコレクションです。
        /// </summary>
        public ObservableCollection<ProblemInfo> Problems
        {
            get { return problems; }
            set { problems = value; }
        }

        /// <summary>
        /// 検索ダイアログを表示します。
        /// </summary>
        /// <param name="viewID">UDB連携クラスへ渡すViewID</param>
        /// <param name="hwndOwner">親ウィンドウハンドル</param>
        /// <returns>OKがクリックされた場合はTrue。それ以外はFalse。</returns>
        public bool? ShowDialog(int viewID, IntPtr hwndOwner)
        {
            try
            {
                // A new MainWindow is created for every call. Any exception from constructing or
                // showing it lands in the catch below, so callers get false instead of an
                // exception.
                return showDialogBase(new MainWindow(viewID, true), hwndOwner);
            }
            catch (Exception ex)
            {
                MessageBoxEx.Show(ex.Message, MessageBoxImage.Hand);
                return false;
            }
        }

        /// <summary>
        /// UDB登録ツールを表示します。
        /// </summary>
        /// <param name="viewID">UDB連携クラスへ渡すViewID</param>
        /// <param name="hwndOwner">親ウィンドウハンドル</param>
        /// <returns>OKがクリックされた場合はTrue。それ以外はFalse。</returns>
        public bool? ShowUDBManagerToolDialog(int viewID, IntPtr hwndOwner)
        {
            try
            {
                // One SearchInit is created per tool session and shared by every edit window
                // opened from the Edit button.
                var searchInit = new SearchInit(viewID, true);

                var udbManagerToolWindow = new UDBManagerToolWindow();
                var udbWindowInteropHelper = new WindowInteropHelper(udbManagerToolWindow);
                udbWindowInteropHelper.Owner = hwndOwner;

                //UDB登録ボタンが押されたとき
                udbManagerToolWindow.buttonRegister.Click += (sender, e) =>
                {
                    // Setting DialogResult closes the modal tool window and makes the ShowDialog
                    // call below return true.
                    udbManagerToolWindow.DialogResult = true;
                    return;
                };

                //UDB編集ボタンが押されたとき
                udbManagerToolWindow.buttonEdit.Click += (sender, e) =>
                {
                    var selectTargetWindow = new SelectTargetWindow(searchInit);
                    selectTargetWindow.Owner = udbManagerToolWindow;
                    // Both true and null results go on to editing; only an explicit false cancels.
                    if (selectTargetWindow.ShowDialog() != false)
                    {
                        if (selectTargetWindow.SelectedTarget == null)
                        {
                            MessageBoxEx.Show("編集対象の情報が正しく取得できませんでした。\n変更をキャンセルします。", MessageBoxImage.Hand);
                            return;
                        }

                        var target = selectTargetWindow.SelectedTarget;
                        if (target != null)
                        {
                            // The edit window is owned by the tool window, which stays open
                            // afterwards so several targets can be edited in turn.
                            this.ShowEditUDBDialog(udbManagerToolWindow, target, searchInit);
                        }
                    }

                    return;
                };
                
                // Blocks until the tool window closes. Closing it without pressing Register
                // returns false.
                return udbManagerToolWindow.ShowDialog();
            }
            catch (Exception ex)
            {
                MessageBoxEx.Show(ex.Message, MessageBoxImage.Hand);
                return false;
            }
        }

        /// <summary>
        /// UDB編集画面を開きます
        /// </summary>
        /// <param name="owner">親ウインドウ</param>
        /// <param name="target">ターゲット情報</param>
        /// <param name="searchInit">SearchInit</param>
        /// <returns></returns>
        public bool? ShowEditUDBDialog(Window owner, Target target, SearchInit searchInit)
        {
            try
            {
                var udbWindow = new EditUDBWindow(this.Problems, target, searchInit);
                udbWindow.CreateImage += window_CreateImage;
                udbWindow.CreateText += window_CreateText;

                if (udbWindow == null) return false;

                // The owner here is a WPF Window, so it is assigned directly instead of through an
                // interop helper.
                udbWindow.Owner = owner;

                return udbWindow.ShowDialog();
            }
            catch (Exception ex)
            {
                MessageBoxEx.Show(ex.Message, MessageBoxImage.Hand);
                return false;
            }
        }

        /// <summary>
        /// 類問検索ダイアログを表示する。
        /// </summary>
        /// <param name="viewID">View.ID</param>
        /// <param name="hwndOwner">親ウィンドウのハンドル</param>
        /// <returns>条件設定に成功した場合はTrue。失敗またはキャンセルした場合はFalse。</returns>
        public bool? ShowSimilarProblemSearchDialog(int viewID, IntPtr hwndOwner)
        {
            try
            {
                // 類問検索出来る問題を取得し、類問検索クラスを作成
                var targetProblem = this.Problems.Where(problem => problem.SimilarSearchStatus == ProblemInfo.SimilarProblemSearchStatus.AddTarget).FirstOrDefault();
                var searchManager = new SimilarProblemSearchManager(targetProblem);
                if (!searchManager.IsAvailable)
                {
                    MessageBoxEx.Show("この問題は類問検索できません。");
                    return false;
                }
               
                //通常検索or2分探索
                var similarProblemSearchTypeResult = this.showSimilarProblemSearchTypeDialog(hwndOwner, searchManager);
                // Any result other than true, including null, is returned unchanged, and the
                // selection dialog is not shown.
                if (similarProblemSearchTypeResult != true)
                {
                    return similarProblemSearchTypeResult;
                }
                return this.showSimilarProblemSelectDialog(viewID, hwndOwner, searchManager);
            }
            catch (System.Exception ex)
            {
                MessageBoxEx.Show(ex.Message, MessageBoxImage.Hand);
                return false;
            }
        }

        /// <summary>
        /// Microsoft365連携用の画像を作成する際に呼ばれる処理
        /// </summary>
        public event EventHandler<CreateImageEventArgs> CreateImage;
        private void window_CreateImage(object sender, CreateImageEventArgs e)
        {
            // With no subscriber, the child window's event is dropped. The original sender is
            // passed on unchanged, so handlers see the child window rather than this object.
            if (this.CreateImage != null)
            {
                this.CreateImage(sender, e);
            }
        }

        /// <summary>
        /// Microsoft365連携用のテキストを作成する際に呼ばれる処理
        /// </summary>
        public event EventHandler<CreateTextEventArgs> CreateText;
        private void window_CreateText(object sender, CreateTextEventArgs e)
        {
            if (this.CreateText != null)
            {
                this.CreateText(sender, e);
            }
        }


        /// <summary>
        /// 通常検索or2分探索設定ダイアログを表示する
        /// </summary>
        /// <param name="hwndOwner">オーナーウィンドウハンドル</param>
        /// <param name="searchManager">類問検索クラス</param>
        /// <returns>条件設定に成功した場合はTrue。失敗またはキャンセルした場合はFalse。</returns>
        private bool? showSimilarProblemSearchTypeDialog(IntPtr hwndOwner, SimilarProblemSearchManager searchManager)
        {
            if (searchManager == null || searchManager.SearchCondition == null)
            {
                return false;
            }

            var window = new SimilarProblemSearchWindow();
            window.SearchManager = searchManager;
            var windowInteropHelper = new WindowInteropHelper(window);
            windowInteropHelper.Owner = hwndOwner;
            // As in showDialogBase, the window is kept out of the taskbar.
            window.ShowInTaskbar = false;

            return window.ShowDialog();
        }
    
        /// <summary>
        /// 類問選択ダイアログを表示する
        /// </summary>
        /// <param name="hwndOwner">オーナーウィンドウハンドル</param>
        /// <param name="searchManager">類問検索クラス</param>
        /// <returns>条件設定に成功した場合はTrue。失敗またはキャンセルした場合はFalse。</returns>
        private bool? showSimilarProblemSelectDialog(int viewID, IntPtr hwndOwner, SimilarProblemSearchManager searchManager)
        {
            if (searchManager == null)
            {
                return false;
            }

            var window = new SimilarProblemSelectWindow(viewID);
            // The select window receives a factory from the manager rather than the manager
            // itself. Because it is a MainWindow, it shares the filtering, event relay and result
            // handling of showDialogBase.
            window.SearchConditionFactory = searchManager.CreateSimilarSearchConditionFactory();
            return this.showDialogBase(window, hwndOwner);
        }

        /// <summary>
        /// ダイアログ表示の基本処理をおこなう
        /// </summary>
        /// <param name="mainWindow">ダイアログ</param>
        /// <param name="hwndOwner">オーナーウィンドウハンドル</param>
        /// <returns>条件設定に成功した場合はTrue。失敗またはキャンセルした場合はFalse。</returns>
        private bool? showDialogBase(MainWindow mainWindow, IntPtr hwndOwner)
        {
            if(mainWindow == null) return false;

            ObservableCollection<ProblemInfo> originalProblems = new ObservableCollection<ProblemInfo>();
            foreach (ProblemInfo item in this.Problems)
            {
                // Only problems whose IsEmpty is exactly false are passed on; true and null are
                // both skipped. For example, items with IsEmpty false, null and false yield a
                // two-item copy.
                if (item.IsEmpty != false)
                {
                    continue;
                }
                originalProblems.Add(item);
            }

            // The dialog works on this new collection, so a cancelled dialog leaves the Problems
            // collection as it was, although the item objects are shared with the copy.
            mainWindow.OriginalProblems  = originalProblems;

            // モーダルダイアログの表示（Microsoft365画像作成処理をこのオブジェクトに伝播するようにする）
            mainWindow.CreateImage += window_CreateImage;
            mainWindow.CreateText += window_CreateText;


            //WindowsInstance append
            var windowInteropHelper = new WindowInteropHelper(mainWindow);
            windowInteropHelper.Owner = hwndOwner;

            // ダイアログ起動時のスペース押下によりWIXが起動しないようにする
            mainWindow.ShowInTaskbar = false;
            var result = mainWindow.ShowDialog();

            if(result == true)
            {
                // On OK the whole collection is swapped, so empty problems filtered out above are
                // no longer in Problems. Callers must read Problems again rather than keep the old
                // reference.
                this.Problems = mainWindow.OriginalProblems;
            }
            return result;
        }
       
        public void ShowProblemInformationDialog(IntPtr hwndOwner, ProblemInfo selectedPloblem)
        {
            // The information window is opened with its preview, and its result is not used.
            var window = new ProblemInformationWindow(isVisiblePreview: true);

            // Only CreateImage is relayed from this window.
            window.CreateImage += window_CreateImage;
            // The selected problem is converted into the window's own information model before the
            // window is shown.
            window.SetProblem(InformationProblemCreator.CreateInformationProblem(selectedPloblem));

            //WindowsInstance append
            var windowInteropHelper = new WindowInteropHelper(window);
            windowInteropHelper.Owner = hwndOwner;

            window.ShowDialog();
        }
    }
}

/*
 * Runs a problem search on a BackgroundWorker while a modal progress window, if one is set, blocks
 * the caller. Start launches the worker and then shows the window. doWork pulls problems from the
 * source built by SearchDataFactory, keeps those the Condition matches, and splits them into
 * displayable and non-displayable problems; it aborts with an error message when a problem's file
 * is missing. runWorkerCompleted then either shows that error or forwards completion to
 * RunWorkerCompleted, closes the window and disposes the worker. Configuration must be set before
 * Start, because the setters ignore changes while busy.
 */
using System;
using System.ComponentModel;
using System.Windows.Threading;
using System.Xml.Linq;

namespace Dorlania.CYTETEC.PrintCreator.Search.DatabaseEngine
{
    class SearchEngineAsync : IDisposable
    {
        private ISearchConditionEx condition = null;  // 検索条件
        private ISearchDataFactory searchDataFactory = null;  // ゲータ保存先
        /// <summary>
        /// Holds the total count reported by the source, which is written into the result's
        /// problemcount attribute; it is not the number of matches.
        /// </summary>
        private int problemCount = 0;  // 問題数
        private XElement result = null;  // 結果
        private XElement nonAvailableProblems = null;  // 表示不可な問題
        private BackgroundWorker worker = null;  // 非同期スレッド

        SearchProgressWindow progressWindow = null;  // 進捗表示ウインドウ

        bool existsRelatedProblem = false;  // 関連問題が存在しているか

        /// <summary>
        /// Only doWork sets this, when a problem file is missing; when it is non-null,
        /// runWorkerCompleted shows it instead of raising RunWorkerCompleted.
        /// </summary>
        string errorMessage = null;  // エラーメッセージ

        public SearchEngineAsync() 
        {
            // When the thread that calls RunWorkerAsync has a synchronization context,
            // ProgressChanged and RunWorkerCompleted run on that thread, which lets these handlers
            // touch the progress window directly.
            worker = new BackgroundWorker();
            worker.WorkerReportsProgress = true;
            worker.WorkerSupportsCancellation = true;
            worker.DoWork += new DoWorkEventHandler(doWork);
            worker.ProgressChanged += new ProgressChangedEventHandler(workerProgressChanged);
            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(runWorkerCompleted);
        }

        #region プロパティ

        public ISearchConditionEx Condition
        {
            get
            {
                return this.condition;
            }
            set
            {
                // Ignoring changes during a run keeps the condition that doWork reads on the
                // worker thread fixed.
                if (IsBusy) return;

                this.condition = value;
            }
        }

        public ISearchDataFactory SearchDataFactory
        {
            get
            {
                return this.searchDataFactory;
            }
            set
            {
                if (IsBusy) return;

                this.searchDataFactory = value;
            }
        }

        public SearchProgressWindow ProgressWindow
        {
            get
            {
                return this.progressWindow;
            }
            set
            {
                if (IsBusy) return;

                this.progressWindow = value;
            }
        }

        public int ProblemCount { get { return problemCount; } }

        public XElement Result { get { return result; } }

        public XElement NonAvailableProblems { get { return nonAvailableProblems; } }

        public bool IsBusy { get { return worker.IsBusy; } }

        public bool ExistsRelatedProblem { get { return this.existsRelatedProblem; } }

        #endregion

        public void Dispose()
        {
            worker.Dispose();
        }

        // 実行する
        public void Start()
        {
            if (this.IsBusy) return;
            
            // ゲータ保存先がnullなら処理終了
            if (this.searchDataFactory == null) return;
                
            // Cleared before the run, so a cancelled or failed search leaves them null instead of
            // showing the previous results.
            result = null;
            nonAvailableProblems = null;

            // The worker starts before ShowDialog because ShowDialog blocks until the window
            // closes, and runWorkerCompleted closes it by setting DialogResult.
            worker.RunWorkerAsync();

            // 進捗表示ウインドウが登録されているなら
            if (progressWindow != null)
            {
                progressWindow.ShowInTaskbar = false;
                // ShowDialog returns true only after a normal completion, through
                // CloseProgressWindowAsync(true). If the user closes the window, it returns false
                // or null and cancellation is requested, which the source notices during
                // enumeration.
                if (progressWindow.ShowDialog() != true)
                {
                    worker.CancelAsync();
                }
            }
        }

        // 実行が終わったときの処理（呼び出し元）
        public event RunWorkerCompletedEventHandler RunWorkerCompleted;

        // 進捗表示ウインドウを閉じる
        public void CloseProgressWindow(bool? dialogResult)
        {
            // 進捗表示ウインドウが登録されているなら
            if (progressWindow != null && progressWindow.IsVisible)
            {
                // Setting DialogResult on the modal window closes it and makes ShowDialog in Start
                // return this value.
                progressWindow.DialogResult = dialogResult;
            }
        }


        // 進捗表示ウインドウを閉じる
        public void CloseProgressWindowAsync(bool? dialogResult)
        {
            // 進捗表示ウインドウが登録されているなら
            if (progressWindow != null && progressWindow.IsVisible)
            {
                // Background priority is below Render, so the close waits until the 100 percent
                // value set just before it can be drawn.
                progressWindow.Dispatcher.BeginInvoke(new Action(() => CloseProgressWindow(dialogResult)), DispatcherPriority.Background);
            }
        }

        // 非同期処理（コアとなる処理）
        private void doWork(object sender, DoWorkEventArgs e)
        {
            errorMessage = null;

            using (ProblemFileChecker problemChecker = new ProblemFileChecker())
            {
                // The source receives the worker so it can report progress and notice cancellation
                // while being enumerated.
                var searchSource = searchDataFactory.Create(worker);

                // Must run before ProblemCount is read.
                searchSource.SetProblemCount();

                problemCount = searchSource.ProblemCount;

                // Set by each isMatch to the problem's small-problem flags for AddSmallProblemInfo.
                bool[] smallProblemMatchInfo = null;

                XElement resultRef = new XElement("problems", new XAttribute("problemcount", ProblemCount.ToString()));

                XElement nonAvailableResultRef = new XElement("problems");

                // 問題情報を取得する
                foreach (XElement element in searchSource)
                {
                    // 条件に一致する問題なら結果に追加する
                    if (isMatch(element, out smallProblemMatchInfo))
                    {
                        var problem = ProblemXMLFactory.AddSmallProblemInfo(element, smallProblemMatchInfo);

                        // Displayable problems go to the result, other non-empty problems go to
                        // the non-displayable list, and empty ones are dropped.
                        if (SearchEngineTool.IsAvailableProblem(problem))
                        {
                            resultRef.Add(problem);

                            // 圧縮ファイルの存在チェック
                            if (!problemChecker.ExistsFile(problem))
                            {
                                errorMessage = string.Format("問題ファイルが見つからないため、検索を中止します。\n\n圧縮ファイル：{0}\n\n問題ファイル：{1}",
                                    (string)problem.Attribute("idxpath"), (string)problem.Attribute("filepath"));
                                e.Cancel = true;
                                return;
                            }

                            // 関連問題が存在するか
                            if (!existsRelatedProblem && GlobalSearchDataTables.Relation.ContainsKey((string)element.Attribute("filepath")))
                            {
                                existsRelatedProblem = true;
                            }
                            if (!existsRelatedProblem && (string)element.Attribute("related") != null) 
                            {
                                existsRelatedProblem = true; 
                            }
                        }
                        else if (!SearchEngineTool.IsEmptyProblem(problem))
                        {
                            nonAvailableResultRef.Add(problem);
                        }
                    }
                }

                // 終了したか否か
                if (worker != null && worker.CancellationPending)
                {
                    e.Cancel = true;
                    return;
                }

                result = resultRef;
                nonAvailableProblems = nonAvailableResultRef;                
            }
        }


        // 進捗表示ウインドウを更新する
        private void workerProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // 進捗表示ウインドウが登録されているなら
            if (progressWindow != null && progressWindow.IsVisible)
            {
                // The source must report progress with a double as user state. ProgressPercentage
                // is ignored, and any other type throws InvalidCastException.
                progressWindow.Persentage = (double)e.UserState;
            }
        }

        private void runWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // On the error path doWork has set e.Cancel, so e.Cancelled is true and the window
            // closes with DialogResult false; the message is shown and RunWorkerCompleted
            // subscribers are not notified.
            if (this.errorMessage != null)
            {
                this.CloseProgressWindow(!e.Cancelled);
                MessageBoxEx.Show(this.errorMessage, System.Windows.MessageBoxImage.Error);
                this.Dispose();

                return;
            }

            // 進捗表示ウインドウに終了したことを知らせる
            if (progressWindow != null && progressWindow.IsVisible)
            {
                // Exactly 100 passes the setter's snap check, so the bar fills completely
                // regardless of its pixel-step rule.
                progressWindow.Persentage = 100;
            }

            // Handlers can check e.Cancelled; after a cancelled run, Result is null.
            if(RunWorkerCompleted != null)  // 通知先が登録されているなら
            {
                // 実行が終わったときに何かをする
                RunWorkerCompleted(this, e);
            }

            // 進捗表示ウインドウを閉じる
            CloseProgressWindowAsync(!e.Cancelled);
            Dispose();
        }

        private bool isMatch(XElement problem, out bool[] smallProblemMatchInfo)
        {
            smallProblemMatchInfo = null;
            // A null condition matches every problem and leaves the small-problem flags null.
            return (condition == null) ? true : condition.IsMatch(problem.Attributes(), problem.Elements(), out smallProblemMatchInfo);
        }
    }
}

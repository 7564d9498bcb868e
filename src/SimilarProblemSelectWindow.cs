/*
 * Main window used for selecting similar problems: it runs a similar-problem search by itself as
 * soon as it loads, and returns the chosen problems to its caller. A SearchConditionFactory must
 * be assigned before loading. The factory supplies the string table, the target ID, the search
 * condition, the data-source document transform and a count that is subtracted from the selection.
 * On load the window moves to the selection page for the factory's target and starts the search.
 * InitProblems disables the problems marked as add or replace targets. The layout button rebuilds
 * OriginalProblemsBase and then closes the window with true.
 */
using System;
using System.Linq;
using System.Windows;
using System.Collections.ObjectModel;
using Dorlania.CYTETEC.PrintCreator.Search.DatabaseEngine;

namespace Dorlania.CYTETEC.PrintCreator.Search
{
    public class SimilarProblemSelectWindow : MainWindow
    {
        #region Constructors
        /// <summary>
        /// viewID is passed on to the base window together with false.
        /// </summary>
        public SimilarProblemSelectWindow(int viewID)
            : base(viewID, false)
        {
            // Both handlers are attached here and detached during the first load, so the automatic
            // search runs only once.
            this.MainWindowLoaded += new RoutedEventHandler(SetSearchConditionPage_Loaded);
            this.InitDataSourceDocument += new EventHandler<XDocumentEventArgs>(mainWindow_InitDataSourceDocument);
        }
        #endregion


        #region Properties

        private SimilarSearchConditionFactory searchConditionFactory;
        public SimilarSearchConditionFactory SearchConditionFactory
        {
            get { return this.searchConditionFactory; }
            set
            {
                this.searchConditionFactory = value;
                if (this.searchConditionFactory != null)
                {
                    // The string table is copied from the factory at the moment the factory is
                    // assigned.
                    this.StringTable = this.searchConditionFactory.StringTable;
                }
            }
        }

        /// <summary>
        /// Starts as AddTarget. InitProblems overwrites it with the status of the last marked
        /// problem it finds.
        /// </summary>
        private ProblemInfo.SimilarProblemSearchStatus similarSearchStatus = ProblemInfo.SimilarProblemSearchStatus.AddTarget;

        #endregion


        protected override void InitProblems()
        {
            base.InitProblems();
            // The base initialization may leave Problems null, and in that case there is nothing
            // to mark.
            if (this.Problems == null)
            {
                return;
            }
            foreach (var problem in this.Problems)
            {
                if (problem.SimilarSearchStatus == ProblemInfo.SimilarProblemSearchStatus.AddTarget ||
                    problem.SimilarSearchStatus == ProblemInfo.SimilarProblemSearchStatus.ReplaceTarget)
                {
                    // Problems marked as add or replace targets are disabled. If several are
                    // marked, the status of the last one in the list is the one kept.
                    problem.IsEnabled = false;
                    this.similarSearchStatus = problem.SimilarSearchStatus;
                }
            }
        }

        public override int SelectedProblemCount
        {
            get
            {
                int count = base.SelectedProblemCount;
                if (this.SearchConditionFactory != null)
                {
                    // The factory's RemoveProblemCount is taken off the base count. For example, 5
                    // selected with 2 to remove reports 3.
                    count -= this.SearchConditionFactory.RemoveProblemCount;
                }
                return count;
            }
        }

        protected override void ButtonGoLayout_Click(object sender, RoutedEventArgs e)
        {
            // The original list must be rebuilt before DialogResult is set, because setting
            // DialogResult closes the window.
            this.updateOriginalProblems();
            this.DialogResult = true;
        }

        #region WindowEvent
        private void SetSearchConditionPage_Loaded(object sender, RoutedEventArgs e)
        {
            // The handler detaches itself before searching. Removing a new delegate works because
            // delegates compare equal when they have the same target and method.
            this.MainWindowLoaded -= new RoutedEventHandler(SetSearchConditionPage_Loaded);
            this.startSimilarProblemSearch();
            // The data-source handler is also removed inside startSimilarProblemSearch, and
            // removing it a second time does nothing.
            this.InitDataSourceDocument -= new EventHandler<XDocumentEventArgs>(mainWindow_InitDataSourceDocument);
        }
        #endregion


        private void startSimilarProblemSearch()
        {
            if (this.SearchConditionFactory == null)
            {
                return;
            }
            ProblemInfo problem = this.SearchConditionFactory.Problem;
            if (problem == null)
            {
                return;
            }
            // 類似条件ファイルの対象区分をもたせておく
            Target target = GlobalMethod.GetTargetFromID(this.SearchConditionFactory.ID);
            // With no target the search is never started and the window stays on its current page.
            if (target == null)
            {
                return;
            }
            // The data-source handler is still attached during this call, so any document
            // initialization raised here goes through the factory.
            this.MoveSelectWayPage(target, true);

            // 選択が決まっていて、ここで無駄に dataSourceの検索をしてしまう。
            this.InitDataSourceDocument -= new EventHandler<XDocumentEventArgs>(mainWindow_InitDataSourceDocument);
            // The factory builds the condition using this window. A null result means no search is
            // run.
            ISearchConditionEx searchCondition = this.SearchConditionFactory.CreateSearchCondition(this);
            if (searchCondition == null)
            {
                return;
            }
            this.StartSearch(searchCondition);
        }

        void mainWindow_InitDataSourceDocument(object sender, XDocumentEventArgs e)
        {
            if (this.SearchConditionFactory == null)
            {
                return;
            }
            // The factory returns the document to use, and assigning it back to e.Document passes
            // it on to whoever raised the event.
            e.Document = this.SearchConditionFactory.InitDataSourceDocument(e.Document);
        }

        private void updateOriginalProblems()
        {
            if (this.Problems == null || !this.Problems.Any())
            {
                return;
            }
            // True when at least one problem has OldIndex equal to NotLayouted.
            bool isExistNotLayoutedProblems =
                this.Problems.Where((ProblemInfo problem) => { return problem.OldIndex == ProblemInfo.NotLayouted; }).
                Any();

            ObservableCollection<ProblemInfo> originalProblems =
                new ObservableCollection<ProblemInfo>();
            foreach (var problem in this.Problems)
            {
                // Replace targets are dropped only when some not-laid-out problem exists. For
                // example, [P1 ReplaceTarget, P2 NotLayouted] becomes [P2], while a list with no
                // NotLayouted problem keeps P1.
                if (problem.SimilarSearchStatus == ProblemInfo.SimilarProblemSearchStatus.ReplaceTarget &&
                    isExistNotLayoutedProblems == true)
                {
                    continue;
                }
                originalProblems.Add(problem);
            }
            // A new collection is assigned, and problems keep their original order.
            this.OriginalProblemsBase = originalProblems;
        }

        protected override void buttonHelp_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.Help.ShowHelp(null, GlobalMethod.CYTETECHelpPath, System.Windows.Forms.HelpNavigator.TopicId, "0706");
        }

    }
}

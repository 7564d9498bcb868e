/*
 * Runs the same filtering as the asynchronous engine on the calling thread and returns the result
 * directly. Start builds a source from SearchDataFactory with no worker, so nothing reports
 * progress or can cancel. It then keeps the matching problems, putting displayable ones in Result
 * and other non-empty ones in NonAvailableProblems. Unlike the asynchronous engine, it does not
 * check that problem files exist, and its properties can be changed at any time.
 */
using System;
using System.Windows.Threading;
using System.Xml.Linq;

namespace Dorlania.CYTETEC.PrintCreator.Search.DatabaseEngine
{
    class SearchEngineSync
    {
        /// <summary>
        /// Reset by each Start.
        /// </summary>
        bool existsRelatedProblem = false;  // 関連問題が存在しているか

        public SearchEngineSync()
        {
        }

        #region プロパティ

        public ISearchConditionEx Condition { get; set; }

        public ISearchDataFactory SearchDataFactory { get; set; }  // ゲータ保存先

        public int ProblemCount { get; private set; }

        public XElement Result { get; private set; }  // 結果
        
        public XElement NonAvailableProblems { get; private set; }  // 表示不可な問題

        public bool ExistsRelatedProblem { get { return this.existsRelatedProblem; } }

        #endregion
        
        // 実行する
        public XElement Start()
        {
            // ゲータ保存先がnullなら処理終了
            if (this.SearchDataFactory == null) return null;

            XElement resultRef = null;
            XElement nonAvailableResultRef = null;
            // This flag is reset on every run, whereas Result and NonAvailableProblems keep their
            // earlier values if Start returned early because the factory was null.
            this.existsRelatedProblem = false;

            // With a null worker, the source has nothing to report progress to or to read
            // cancellation from.
            var searchSource = this.SearchDataFactory.Create(null);

            searchSource.SetProblemCount();

            this.ProblemCount = searchSource.ProblemCount;

            // Set by each isMatch to the problem's small-problem flags, matching the async engine.
            bool[] smallProblemMatchInfo = null;

            // problemcount records the source's total, not the number of matches.
            resultRef = new XElement("problems", new XAttribute("problemcount", this.ProblemCount.ToString()));

            nonAvailableResultRef = new XElement("problems");

            // 問題情報を取得する
            foreach (XElement element in searchSource)
            {
                // 条件に一致する問題なら結果に追加する
                if (isMatch(element, out smallProblemMatchInfo))
                {
                    var problem = ProblemXMLFactory.AddSmallProblemInfo(element, smallProblemMatchInfo);

                    // Uses the same split as the asynchronous engine: displayable problems go to
                    // the result, other non-empty problems go aside, and empty ones are dropped.
                    if (SearchEngineTool.IsAvailableProblem(problem))
                    {
                        resultRef.Add(problem);

                        // 関連問題が存在するか
                        if (!this.existsRelatedProblem && GlobalSearchDataTables.Relation.ContainsKey((string)element.Attribute("filepath")))
                        {
                            this.existsRelatedProblem = true;
                        }
                        if (!this.existsRelatedProblem && (string)element.Attribute("related") != null) 
                        { 
                            this.existsRelatedProblem = true; 
                        }
                    }
                    else if (!SearchEngineTool.IsEmptyProblem(problem))
                    {
                        nonAvailableResultRef.Add(problem);
                    }
                }
            }

            this.Result = resultRef;
            this.NonAvailableProblems = nonAvailableResultRef;

            // Returns the same element that is now stored in Result.
            return this.Result;
        }
        
        private bool isMatch(XElement problem, out bool[] smallProblemMatchInfo)
        {
            smallProblemMatchInfo = null;
            // With no Condition, every problem matches and the small-problem flags stay null.
            return (this.Condition == null) ? true : this.Condition.IsMatch(problem.Attributes(), problem.Elements(), out smallProblemMatchInfo);
        }
    }
}

/*
 * Creates ProblemInfoDelayed instances from the source and condition XML. Unlike the base factory,
 * it builds no Informations here and leaves that to the instance's getter on first read.
 */
namespace Dorlania.CYTETEC.PrintCreator.Search
{
    /// <summary>
    /// 指定フォルダから遅延読込の問題情報の作成を行うファクトリークラス
    /// </summary>
    internal class ProblemInfoDelayedFactory : ProblemInfoFactory
    {
        public ProblemInfoDelayedFactory()
        {
            MultiProblemInfoMode = true;
        }

        /// <summary>
        /// 複数の問題文情報付きで遅延読込したものをInformationとして扱うときはtrue
        /// (Informationsに2番目以降の問題文情報を追加する処理などに使っている)
        /// 指定の問題文情報のみの場合はfalse
        /// trueが標準。
        /// </summary>
        public bool MultiProblemInfoMode { get; set; }

        public override ProblemInfo CreateProblemInfo()
        {
            // Both inputs are needed, because the delayed instance builds its data from both.
            if (ConditionXmlData == null || SourceElement == null)
            {
                return null;
            }

            ProblemInfoDelayed problemInfo = new ProblemInfoDelayed();
            // Init already assigns the condition XML. Assigning it again below runs the setter
            // again, which recreates the creator and drops any problem XML.
            Init(problemInfo);
            
            problemInfo.ConditionXmlData = ConditionXmlData;
            // The factory's own SourceElement is handed over, so the default component item that
            // the setter adds changes that element in place.
            problemInfo.SourceElement = SourceElement;
            // Takes effect on the first Informations read, which comes after this assignment.
            problemInfo.MultiProblemInfoMode = MultiProblemInfoMode;

            return problemInfo;
        }
    }
}

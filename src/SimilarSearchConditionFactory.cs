using System.Xml.Linq;

namespace Dorlania.CYTETEC.PrintCreator.Search
{
    /// <summary>
    /// 類似問題検索の検索条件を作成するクラスの基底クラス
    /// </summary>
    public abstract class SimilarSearchConditionFactory
    {
        /// <summary>
        /// 類似問題を探す元の問題
        /// </summary>
        public ProblemInfo Problem { get; set; }

        /// <summary>
        /// 検索対象のデータベースID
        /// </summary>
        public string ID { get; set; }

        /// <summary>
        /// 検索画面に表示する文字列
        /// </summary>
        public SearchStringTable StringTable { get; } = new SearchStringTable();

        /// <summary>
        /// 選択問題数から除く問題の数 (元の問題を置き換える場合は、元の問題の1問)
        /// </summary>
        public int RemoveProblemCount
        {
            get
            {
                return Problem != null && Problem.SimilarSearchStatus == ProblemInfo.SimilarProblemSearchStatus.ReplaceTarget ? 1 : 0;
            }
        }

        /// <summary>
        /// 検索条件設定画面のデータソースを初期化する (既定では何も変えない)
        /// </summary>
        /// <param name="doc">検索条件のデータソース</param>
        /// <returns>初期化したデータソース</returns>
        public virtual XDocument InitDataSourceDocument(XDocument doc)
        {
            return doc;
        }

        /// <summary>
        /// 類似問題を探す検索条件を作成する
        /// </summary>
        /// <param name="window">検索画面</param>
        /// <returns>検索条件</returns>
        public abstract DatabaseEngine.ISearchConditionEx CreateSearchCondition(MainWindow window);
    }
}

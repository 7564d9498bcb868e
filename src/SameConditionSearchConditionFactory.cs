/*
 * A similar-search factory that reruns the original problem's search. InitDataSourceDocument
 * copies the selections of the original condition into the data-source document.
 * CreateSearchCondition builds a problem-number condition or a normal condition from the window's
 * data source, depending on how the problem was found.
 */
using System.Xml.Linq;

namespace Dorlania.CYTETEC.PrintCreator.Search
{
    /// <summary>
    /// 元の問題を検索した時と同じ条件で検索する検索条件を作成する
    /// </summary>
    internal class SameConditionSearchConditionFactory : SimilarSearchConditionFactory
    {
        /// <summary>
        /// 元の問題の検索条件の選択状態をデータソースに写す
        /// </summary>
        public override XDocument InitDataSourceDocument(XDocument doc)
        {
            // Without the original condition there is nothing to copy, so the document is returned
            // unchanged.
            if (Problem == null || Problem.OriginalConditionXmlData == null)
            {
                return doc;
            }

            // The caller must use the returned document, because CopySelection may return a
            // different instance from doc.
            return Copier.CopySelection(doc, new SameConditionSelectInfo(Problem.OriginalConditionXmlData));
        }

        /// <summary>
        /// 問題番号で検索された問題は問題番号検索、それ以外は通常の検索の条件を作成する
        /// </summary>
        public override DatabaseEngine.ISearchConditionEx CreateSearchCondition(MainWindow window)
        {
            if (Problem == null || window == null)
            {
                return null;
            }
            // Only the window's current data source is read here, so the copied selections take
            // effect only once that document has become SearchConditionDataSource.
            XDocument doc = window.SearchConditionDataSource;
            if (doc == null || doc.Root == null)
            {
                return null;
            }

            // The comparison is exact and case-sensitive. Any other SearchMethod, including null,
            // falls back to the normal search.
            if (string.Equals(Problem.SearchMethod, "number"))
            {
                return window.CreateProblemNumberSearchCondition(doc.Root);
            }
            return window.CreateNormalSearchCondition(doc.Root);
        }
    }
}

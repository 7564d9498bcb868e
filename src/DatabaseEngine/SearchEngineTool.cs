/*
 * Helpers for the search engine: checking whether a condition subtree has any selected node,
 * classifying problems by their filepath attribute, and spacing progress reports.
 */
using System;
using System.Linq;
using System.Xml.Linq;

namespace Dorlania.CYTETEC.PrintCreator.Search.DatabaseEngine
{
    /// <summary>
    /// 検索エンジン用ツールです。
    /// </summary>
    internal static class SearchEngineTool
    {
        /// <summary>
        /// 条件が選択 (select属性値がtrue)されているかを子孫要素を含めて調査し、
        /// 1つでもあれば、検索処理はされると判定できます。
        /// </summary>
        /// <param name="condition">条件XML。</param>
        /// <returns>
        /// <para><c>true</c>：子孫要素も含め、1つでも条件が選択済み。</para>
        /// <para><c>false</c>：子孫要素も含め、全ての条件が選択されていない。</para>
        /// </returns>
        public static bool IsSelectedDescendantsAndSelf(XElement condition)
        {
            if (condition == null) { return false; }

            // The element itself is included, and the comparison is case-sensitive, so
            // select="True" does not count as selected.
            var selectedConditions = condition.DescendantsAndSelf().Where(subCondition =>
                string.Equals((string)subCondition.Attribute("select"), "true"));

            return selectedConditions.Any();
        }

        /// <summary>
        /// 対象が使用可能な問題かどうかを調べます。
        /// </summary>
        /// <param name="problem">問題XML。</param>
        /// <returns>
        /// <para><c>true</c>：使用可能な問題。</para>
        /// <para><c>false</c>：使用できない無効な問題。</para>
        /// </returns>
        public static bool IsAvailableProblem(XElement problem)
        {
            if (problem == null) { return false; }
            string path = (string)problem.Attribute("filepath");
            // A missing or empty path, or one starting with "//", marks the problem as unusable.
            if (string.IsNullOrEmpty(path) || string.Equals(path.Substring(0, 2), "//")) { return false; }
            return true;
        }

        /// <summary>
        /// 進捗状況の更新間隔を取得します。
        /// </summary>
        /// <param name="problemCount">問題数。</param>
        /// <returns>更新間隔。</returns>
        public static int GetReportProcessInterval(int problemCount)
        {
            // Integer division gives 1 for 0 to 399 problems, 2 for 400 to 799, and 3 for 1000,
            // which keeps the number of reports to roughly 400.
            return problemCount / 400 + 1;
        }

        /// <summary>
        /// 対象が空の問題かどうかを調べます。
        /// </summary>
        /// <param name="problem">問題XML。</param>
        /// <returns>
        /// <para><c>true</c>：空の問題。</para>
        /// <para><c>false</c>：空ではない問題。</para>
        /// </returns>
        public static bool IsEmptyProblem(XElement problem)
        {
            if (problem == null) { return true; }
            string path = (string)problem.Attribute("filepath");
            // Unlike IsAvailableProblem, a path starting with "//" is not empty here, so such a
            // problem is neither empty nor available.
            if (string.IsNullOrEmpty(path)) { return true; }
            return false;
        }
    }
}

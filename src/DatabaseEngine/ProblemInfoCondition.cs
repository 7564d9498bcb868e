/*
 * Matches problems by free words checked against their information items and remarks, and reports
 * a result for each sub-problem. The constructor builds a child only when the condition holds a
 * freewords/information/freeword path. IsMatch gathers the children of the problem's items
 * element, with the children of remarks added when present. A problem without smallproblems is
 * matched once against those. With smallproblems, each sub-problem's own items and remarks are
 * combined with the parent's and matched separately, and the array of results goes back through
 * the out parameter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Dorlania.CYTETEC.PrintCreator.Search.DatabaseEngine
{
        internal class ProblemInfoCondition : ISearchConditionEx
    {
        private ISearchCondition child;

        public ProblemInfoCondition(XElement condition, ItemIDChanger itemIDChanger)
        {
            if (condition == null)
                return;
            var freeWords = condition.Element("freewords");
            if (freeWords == null)
                return;
            var information = freeWords.Element("information");
            if (information == null)
                return;
            var freeWord = information.Element("freeword");
            if (freeWord == null)
                return;
            // The child receives the whole condition and the itemIDChanger as well as the split
            // words.
            child = new ProblemInfoAndCondition(condition, itemIDChanger, TextSearchTool.SplitByWord(freeWord.Value));
        }

        public bool IsMatch(IEnumerable<XAttribute> attributes, IEnumerable<XElement> elements,
            out bool[] smallProblemMatchInfo)
        {
            smallProblemMatchInfo = null;
            if (child == null)
                return true;
            var items = elements.FirstOrDefault(element => element.Name.ToString().Equals("items"));
            // A record without an items element is rejected, whereas a missing free word accepts
            // everything.
            if (items == null)
                return false;
            var remarks =
                elements.FirstOrDefault(element => element.Name.ToString().Equals("remarks"));
            // Remarks children are appended after the items children, so both feed the same
            // condition set.
            var conditions = remarks == null
                ? items.Elements()
                : items.Elements().Union(remarks.Elements());
            var smallProblems =
                elements.FirstOrDefault(element => element.Name.ToString().Equals("smallproblems"));
            return smallProblems == null
                ? items == null || isMatchProblem(attributes, conditions)
                : isMatchSmallProblems(attributes, smallProblems.Elements(), out smallProblemMatchInfo, conditions);
        }

        public string SearchType => "normal";

        private bool isMatchProblem(IEnumerable<XAttribute> attributes, IEnumerable<XElement> elements)
        {
            if (child == null)
                return true;
            return child.IsMatch(attributes, elements);
        }

        private bool isMatchSmallProblems(IEnumerable<XAttribute> attributes, IEnumerable<XElement> elements,
            out bool[] smallProblemMatchInfo, IEnumerable<XElement> bigProblemConditions)
        {
            // For each sub-problem, the children of all its items elements are taken, plus its
            // remarks children when it has a remarks element.
            var smallProblemConditions =
                elements.Select(smallProblem => new
                {
                    smallProblem = smallProblem,
                    items = smallProblem.Elements("items")
                }).Select(itemsInfo => new
                {
                    itemsInfo = itemsInfo,
                    remarks = itemsInfo.smallProblem.Element("remarks")
                }).Select(remarksInfo =>
                    remarksInfo.remarks == null
                        ? remarksInfo.itemsInfo.items.Elements()
                        : remarksInfo.itemsInfo.items.Elements().Union(remarksInfo.remarks.Elements()));
            // The parent's conditions come first, so each sub-problem is judged on the parent's
            // and its own entries together. For example, three sub-problems giving [false, true,
            // false] make the method return true.
            var matches = smallProblemConditions.Select(conditions => isMatchProblem(attributes,
                    bigProblemConditions == null ? conditions : bigProblemConditions.Union(conditions)))
                .ToArray();
            // Which sub-problems matched goes back to the caller as smallProblemMatchInfo.
            smallProblemMatchInfo = matches;
            return matches.Any(matched => matched);
        }
    }
}

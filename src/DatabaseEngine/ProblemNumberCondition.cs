/*
 * Tests a problem against a number search. The condition must contain a numberinformation element.
 * From it, a selector check on the whole condition and an input-box check on numberinformation are
 * built. Both checks must pass against the children of the problem's items element.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Dorlania.CYTETEC.PrintCreator.Search.DatabaseEngine
{
    /// <summary>
    /// 問題番号検索を表現する条件。
    /// </summary>
    internal class ProblemNumberCondition : ISearchConditionEx
    {
        private IEnumerable<ISearchCondition> children;

        public ProblemNumberCondition(
            XElement condition, ItemIDChanger itemIDChanger)
        {
            if (condition == null) { return; }
            XElement conditionInfo = condition.Element("numberinformation");
            // Without numberinformation, children stays null and IsMatch accepts every problem.
            if (conditionInfo == null) { return; }

            List<ISearchCondition> childrenCondition = new List<ISearchCondition>();
            childrenCondition.Add(new SelectorsCondition(condition));
            childrenCondition.Add(new InputBoxesCondition(conditionInfo, itemIDChanger));

            children = childrenCondition;
        }

        /// <inheritdoc />
        public bool IsMatch(IEnumerable<XAttribute> attributes,
            IEnumerable<XElement> elements, out bool[] smallProblemMatchInfo)
        {
            // The out parameter is assigned before any return, because C# requires it on every
            // path.
            smallProblemMatchInfo = null;
            if (children == null || !children.Any()) { return true; }

            // Only an element named exactly "items" qualifies, and only the first such element is
            // used.
            var items = elements.FirstOrDefault(element =>
                element.Name.ToString().Equals("items"));
            if (items == null) { return false; }

            // Both children see just the children of the items element, and smallProblemMatchInfo
            // stays null.
            return children.All(condition =>
                condition.IsMatch(attributes, items.Elements()));
        }

        /// <inheritdoc />
        public string SearchType { get { return "number"; } }
    }
}

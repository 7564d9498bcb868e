/*
 * Matches problems by free words in their titles. The condition element's text is split into words
 * for a TextAndCondition child. IsMatch tests the problem's title element and, when sub-problems
 * exist, each sub-problem's title, passing each title as a "source" attribute. A null condition
 * leaves child null, so every problem matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Dorlania.CYTETEC.PrintCreator.Search.DatabaseEngine
{
        internal class ProblemTitleCondition : ISearchConditionEx
    {
        private ISearchCondition child;

        public ProblemTitleCondition(XElement condition)
        {
            if (condition == null)
                return;
            // Value is the concatenated text of the element and all its descendants.
            child = new TextAndCondition(TextSearchTool.SplitByWord(condition.Value));
        }

        public bool IsMatch(IEnumerable<XAttribute> attributes, IEnumerable<XElement> elements,
            out bool[] smallProblemMatchInfo)
        {
            smallProblemMatchInfo = null;
            if (child == null)
                return true;
            var title = elements.FirstOrDefault(element => element.Name.ToString().Equals("title"));
            var smallProblems = elements.FirstOrDefault(element => element.Name.ToString().Equals("smallproblems"));
            // A problem with no title element fails its own check but can still match through a
            // sub-problem.
            var matched = isMatchProblem(title);
            // The problem matches when its own title or the title of one of its sub-problems
            // matches; smallProblemMatchInfo stays null when there are no sub-problems.
            if (smallProblems != null)
                matched |= isMatchSmallProblems(smallProblems.Elements(), out smallProblemMatchInfo);
            return matched;
        }

        public string SearchType => "normal";

        private bool isMatchProblem(XElement problemTitle)
        {
            if (child == null)
                return true;
            if (problemTitle == null)
                return false;
            var sourceAttributes = new List<XAttribute>();
            sourceAttributes.Add(new XAttribute("source", problemTitle.Value));
            return child.IsMatch(sourceAttributes, null);
        }

        private bool isMatchSmallProblems(IEnumerable<XElement> elements, out bool[] smallProblemMatchInfo)
        {
            smallProblemMatchInfo = null;
            if (child == null)
                return true;
            var titles =
                elements.Select(smallProblem => smallProblem.Element("title"));
            var matches = titles.Select(problemTitle => isMatchProblem(problemTitle)).ToArray();
            // The per-sub-problem result goes back to the caller as smallProblemMatchInfo.
            smallProblemMatchInfo = matches;
            return matches.Any(matched => matched);
        }
    }
}

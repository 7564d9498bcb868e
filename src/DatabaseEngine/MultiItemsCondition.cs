/*
 * Applies the selected items conditions of a search to one question. Each selected items child of
 * the condition element becomes an ItemsCondition, and all of them must match. With no
 * smallproblems element they are tested against the children of the question's items element;
 * otherwise each sub-question is tested on its own items together with the main problem's, the
 * question matches if any sub-question does, and an array of per-sub-question results is returned
 * through the out parameter.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Dorlania.CYTETEC.PrintCreator.Search.DatabaseEngine
{
    internal class MultiItemsCondition : ISearchConditionEx
    {
        private IEnumerable<ISearchCondition> children = null;

        public MultiItemsCondition(XElement condition, ItemIDChanger itemIDChanger)
        {
            if (condition == null) return;

            // The query is deferred, so the ItemsCondition objects are built anew each time
            // children is enumerated; an empty result counts as no condition and matches.
            children = condition.Elements().
                                 Where(subCondition => subCondition.Name.ToString().Equals("items")
                                                       && SearchEngineTool.IsSelectedDescendantsAndSelf(subCondition)).
                                 Select(subCondition => new ItemsCondition(subCondition, itemIDChanger));
        }

        public bool IsMatch(IEnumerable<XAttribute> attributes, IEnumerable<XElement> elements, out bool[] smallProblemMatchInfo)
        {
            smallProblemMatchInfo = null;
            // children is null only for a null condition.
            if (children == null) return true;

            var problem = elements.FirstOrDefault(element => element.Name.ToString().Equals("items"));
            var smallProblems = elements.FirstOrDefault(element => element.Name.ToString().Equals("smallproblems"));

            // Without sub-questions the out array stays null, and a question lacking an items
            // element matches.
            if (smallProblems == null)
            {
                //大問のみ
                return (problem == null) ? true : isMatchProblem(attributes, problem.Elements());
            }
            else
            {
                //大問小問
                return isMatchSmallProblems(attributes, smallProblems.Elements(), out smallProblemMatchInfo, problem);
            }
        }

        public string SearchType
        {
            get { return "normal"; }
        }

        /// <summary>
        /// 大問単位での条件
        /// </summary>
        /// <param name="attributes"></param>
        /// <param name="elements"></param>
        /// <returns></returns>
        private bool isMatchProblem(IEnumerable<XAttribute> attributes, IEnumerable<XElement> elements)
        {
            if (children == null || !children.Any())
            {
                return true;
            }

            return children.All(condition => condition.IsMatch(attributes, elements));
        }

        /// <summary>
        /// 小問単位での条件
        /// </summary>
        /// <param name="attributes"></param>
        /// <param name="elements"></param>
        /// <param name="smallProblemMatchInfo"></param>
        /// <returns></returns>
        private bool isMatchSmallProblems(IEnumerable<XAttribute> attributes, IEnumerable<XElement> elements, out bool[] smallProblemMatchInfo, XElement bigProblemConditions)
        {
            //<items><ns0:item ...
            var smallProblemItems = elements.Select(smallProblem => smallProblem.Elements("items"));
            //条件 OR用
            var result = smallProblemItems.Select(conditions => isMatchProblem(attributes,
                                                                            (bigProblemConditions == null) ?
                                                                             conditions.Elements() : bigProblemConditions.Elements().Union(conditions.Elements())));

            // Holds one entry per sub-question, true where its items (with the main problem's)
            // satisfied all conditions.
            smallProblemMatchInfo = result.ToArray();
            // Each sub-question's item elements, merged by reference with the main problem's
            // through Union, are tested separately; e.g. three sub-questions where only the second
            // matches give [false, true, false] and true, while an empty smallproblems element
            // gives an empty array and false.
            return smallProblemMatchInfo.Any(matched => matched);
        }
    }
}

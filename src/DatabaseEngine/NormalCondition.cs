/*
 * Combines the parts of a normal search into one test. The constructor adds a MultiItemsCondition
 * when the condition element has items, a ProblemInfoCondition and a ProblemTitleCondition for
 * free words under information and title, and keeps a ProblemContentCondition for free words under
 * problem apart from the rest. IsMatch runs the listed conditions in that order, stops at the
 * first failure, merges their per-sub-question arrays with a logical AND, and only then checks the
 * content condition.
 */
using System.Xml.Linq;
using System.Collections.Generic;
using System;
using Dorlania.CYTETEC.PrintCreator.Search.DataReader;

namespace Dorlania.CYTETEC.PrintCreator.Search.DatabaseEngine
{
    internal class NormalCondition : ISearchConditionEx
    {
        private IEnumerable<ISearchConditionEx> children = null;
        
        private ProblemContentCondition contentCondition = null;
        
        public NormalCondition(XElement condition, ItemIDChanger itemIDChanger,
                               EventHandler<CreateTextEventArgs> createText,
                               ProblemReader problemReader)
        {
            // A null condition leaves children and contentCondition null, so IsMatch returns true.
            if (condition == null) return;
            
            var children = new List<ISearchConditionEx>();
            // The field refers to the same list, so the additions below are visible through it.
            this.children = children;

            if (condition.Element("items") != null)
            {
                children.Add(new MultiItemsCondition(condition, itemIDChanger));
            }
            
            var freeWords = condition.Element("freewords");
            if (freeWords != null)
            {
                var information = freeWords.Element("information");
                if (information != null)
                {
                    var freeWord = information.Element("freeword");
                    if (freeWord != null)
                    {
                        // Receives the whole condition element, unlike the title condition, which
                        // gets only its freeword element.
                        children.Add(new ProblemInfoCondition(condition, itemIDChanger));
                    }
                }

                var title = freeWords.Element("title");
                if (title != null)
                {
                    var freeWord = title.Element("freeword");
                    if (freeWord != null)
                    {
                        children.Add(new ProblemTitleCondition(freeWord));
                    }
                }

                var problem = freeWords.Element("problem");
                if (problem != null)
                {
                    var freeWord = problem.Element("freeword");
                    if (freeWord != null)
                    {
                        // Held outside children so the content check runs only after every other
                        // condition has passed, and its result adds nothing to the sub-question
                        // array.
                        contentCondition = new ProblemContentCondition(problem, createText, problemReader);
                    }
                }
            }
        }
        
        public bool IsMatch(IEnumerable<XAttribute> attributes, IEnumerable<XElement> elements, out bool[] smallProblemMatchInfo)
        {
            smallProblemMatchInfo = null;
            bool result = true;
            
            if (children != null)
            {
                foreach (var subCondition in children)
                {
                    bool[] resultCheck = null;
                    if (subCondition.IsMatch(attributes, elements, out resultCheck))
                    {
                        updateSmallProblemInfo(ref smallProblemMatchInfo, resultCheck);
                    }
                    else
                    {
                        //NG
                        result = false;
                        // A failure discards any sub-question data merged so far.
                        smallProblemMatchInfo = null;
                        return false;
                    }
                }
            }
            
            if (result && contentCondition != null)
            {
                result = contentCondition.IsMatch(attributes, elements);
            }
            
            return result;
        }

        public string SearchType
        {
            get { return "normal"; }
        }

        /// <summary>
        /// 小問条件を更新
        /// </summary>
        /// <param name="smallProblemMatchInfo"></param>
        /// <param name="addSmallProblemMatchInfo"></param>
        private void updateSmallProblemInfo(ref bool[] smallProblemMatchInfo, bool[] addSmallProblemMatchInfo)
        {
            // The first array received is taken by reference, so later merges write into it; e.g.
            // [true, true, false] merged with [false, true] becomes [false, true, false], since
            // entries past the shorter array keep their value and extra entries in the new one are
            // ignored.
            if (smallProblemMatchInfo == null)
            {
                smallProblemMatchInfo = addSmallProblemMatchInfo;
            }
            else
            {
                for( int i = 0; i < smallProblemMatchInfo.Length; i++ )
                {
                    if (i < addSmallProblemMatchInfo.Length)
                    {
                        smallProblemMatchInfo[i] = smallProblemMatchInfo[i] && addSmallProblemMatchInfo[i];
                    }
                }
            }
        }
    }
}

/*
 * Combines the problem-number selectors of a search condition into one filter. Each selectortype
 * under numberinformation/selectors becomes a SelectorTypeCondition, built with the items tree of
 * its selectors' class and paired with that class. IsMatch gives each child only the elements of
 * its own class and requires every child to match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Dorlania.CYTETEC.PrintCreator.Search.DatabaseEngine
{
    /// <summary>
    /// 問題番号検索の numberinformation/selectors をまとめた条件。selectors ごとに同じ class の要素だけを
    /// そのセレクタ種別の条件にかけ、すべての条件に一致した場合に一致とします。
    /// </summary>
    class SelectorsCondition : ISearchCondition
    {
        /// <summary>
        /// Each entry pairs a class name with the condition for one selector type, kept in XML
        /// order.
        /// </summary>
        private List<Tuple<string, ISearchCondition>> children = new List<Tuple<string, ISearchCondition>>();

        public SelectorsCondition(XElement condition)
        {
            // A missing condition or numberinformation leaves the list empty, which makes IsMatch
            // always true.
            if(condition == null || condition.Element("numberinformation") == null)
            {
                return;
            }

            foreach(XElement selectors in condition.Element("numberinformation").Elements("selectors"))
            {
                string className = (string)selectors.Attribute("class");

                // セレクタの項目は、同じ class の items の種別ツリーから探す
                XElement items = GlobalMethod.GetItemsElement(condition, className);

                foreach(XElement selectorType in selectors.Elements("selectortype"))
                {
                    children.Add(Tuple.Create(className, (ISearchCondition)new SelectorTypeCondition(selectorType, items)));
                }
            }
        }

        public bool IsMatch(IEnumerable<XAttribute> attributes, IEnumerable<XElement> elements)
        {
            // セレクタが無い場合はすべて一致
            return children.All(child => child.Item2.IsMatch(attributes,
                elements.Where(element => string.Equals((string)element.Attribute("class"), child.Item1))));
        }
    }
}

/*
 * Wraps an and/or child condition so that it only sees elements whose type attribute matches the
 * id read from the condition element. The constructor picks the child once from the searchtype
 * attribute. IsMatch narrows the element sequence, then hands it and the untouched attributes to
 * that child.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Dorlania.CYTETEC.PrintCreator.Search.DatabaseEngine
{
    class TypeCondition : ISearchCondition
    {
        /// <summary>
        /// Null when the condition element has no id attribute; then no element passes the type
        /// filter.
        /// </summary>
        private string typeId;
        /// <summary>
        /// Stays null when built from a null element, which makes IsMatch accept every input.
        /// </summary>
        private ISearchCondition child;

        public TypeCondition(XElement condition, ItemIDChanger itemIDChanger)
        {
            if (condition == null)
            {
                return;
            }

            XAttribute attr = condition.Attribute("id");
            this.typeId = attr == null ? null : attr.Value;

            if (isAndCondition(condition))
            {
                this.child = new AndCondition(condition, itemIDChanger);
            }
            else
            {
                this.child = new OrCondition(condition, itemIDChanger);
            }
        }

        public bool IsMatch(IEnumerable<XAttribute> attributes, IEnumerable<XElement> elements)
        {
            if (this.child == null)
            {
                return true;
            }

            // Once a child exists, a null element sequence never matches, whatever the attributes
            // hold.
            if (elements == null)
            {
                return false;
            }

            // Keeps only elements whose type attribute exactly equals typeId (none when the type
            // has no id), while attributes pass through unfiltered. The query is lazy and is filtered when the child enumerates
            // it.
            IEnumerable<XElement> selectedElement = elements.Select(element =>
                                                        new
                                                        {
                                                            element = element,
                                                            attr = element.Attribute("type")
                                                        })
                                                        .Where(c => c.attr != null && string.Equals(this.typeId, c.attr.Value))
                                                        .Select(c => c.element);
            
            return this.child.IsMatch(attributes, selectedElement);
        }

        private bool isAndCondition(XElement condition)
        {
            if (condition == null)
            {
                return false;
            }

            string type = (string)condition.Attribute("searchtype");
            // The comparison is case-sensitive, so "AND" or a missing attribute selects
            // OrCondition.
            return string.Equals(type, "and");
        }
    }
}

/*
 * Narrows a selector to one item type. The constructor reads the type id, takes the first child
 * marked select="true", finds the first "type" element with that id in the items tree, and builds
 * a SelectorCondition from them. IsMatch keeps only elements whose type attribute equals the type
 * id and lets that SelectorCondition decide. No selector type or no selected child leaves the
 * condition open, matching everything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Dorlania.CYTETEC.PrintCreator.Search.DatabaseEngine
{
    class SelectorTypeCondition : ISearchCondition
    {
        private string typeId;
        private ISearchCondition child;

        public SelectorTypeCondition(XElement selectorType, XElement items)
        {
            if(selectorType == null)
            {
                return;
            }

            XAttribute idAttr = selectorType.Attribute("id");

            // With no id attribute, typeId is null. No attribute value then equals it, so no type
            // element is found and the selector falls back to its own id; IsMatch also filters out
            // every element.
            typeId = idAttr == null ? null : idAttr.Value;

            XElement selection = selectorType.Elements()
                .Select(element => new
                {
                    element = element,
                    attr = element.Attribute("select")
                })
                .Where(c => c.attr != null && string.Equals(c.attr.Value, "true"))
                .Select(c => c.element)
                .FirstOrDefault();

            if(selection == null)
            {
                return;
            }

            XElement type = items.Descendants("type")
                .Select(item => new
                {
                    item = item,
                    attr = item.Attribute("id")
                })
                .Where(c => c.attr != null && string.Equals(c.attr.Value, typeId))
                .Select(c => c.item)
                .FirstOrDefault();

            this.child = new SelectorCondition(selection, type);
        }

        public bool IsMatch(IEnumerable<XAttribute> attributes, IEnumerable<XElement> elements)
        {
            if(child == null)
            {
                return true;
            }

            // Only elements whose type attribute equals typeId reach the child. If none do, the
            // child's Any check returns false.
            IEnumerable<XElement> subElements = elements.Select(element => new { element = element, attr = element.Attribute("type")})
                .Where(c => c.attr != null && string.Equals(typeId, c.attr.Value))
                .Select(c => c.element);

            return child.IsMatch(attributes, subElements);
        }
    }
}

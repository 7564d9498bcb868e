/*
 * Collects the ids a selector accepts and matches elements carrying one of them. The selector's id
 * element is always accepted. When a type tree holds an item with that id, that item and every id
 * attribute nested beneath it are accepted instead. A missing selector or id element leaves the
 * set null, which accepts everything.
 */
using System.Xml.Linq;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dorlania.CYTETEC.PrintCreator.Search.DatabaseEngine
{
    class SelectorCondition : ISearchCondition
    {
        private Dictionary<string, string> children;

        public SelectorCondition(XElement selector, XElement itemType)
        {
            if(selector == null)
            {
                return;
            }

            XElement selectorID = selector.Element("id");

            if(selectorID == null)
            {
                return;
            }

            IEnumerable<string> idAttributes = null;

            if(itemType == null)
            {
                idAttributes = new string[] { selectorID.Value };
            }
            else
            {
                // Takes the first node anywhere under the type tree whose id attribute equals the
                // selector id; for selector id 5, that is the first node with id="5".
                XElement selectedItem = itemType.Descendants()
                .Select(item => new
                {
                    item = item,
                    attr = item.Attribute("id")
                })
                .Where(c => c.attr != null && string.Equals(c.attr.Value, selectorID.Value))
                .Select(c => c.item)
                .FirstOrDefault();

                if (selectedItem != null)
                {
                    // DescendantsAndSelf includes the chosen node itself, so selecting a parent
                    // also accepts each id nested below it.
                    idAttributes = selectedItem
                    .DescendantsAndSelf()
                    .Select(item => new
                    {
                        item = item,
                        attr = item.Attribute("id")
                    })
                    .Where(c => c.attr != null)
                    .Select(c => c.attr.Value);
                }
            }

            // Ids serve as both keys and values; only key lookup is used. A selector id that the
            // type tree lacks is accepted on its own, as without a tree.
            children = (idAttributes ?? new string[] { selectorID.Value }).ToDictionary(idAttr => idAttr);
        }

        /// <summary>
        /// Duplicate ids in that subtree make ToDictionary throw when the constructor runs.
        /// </summary>
        public bool IsMatch(IEnumerable<XAttribute> attributes, IEnumerable<XElement> elements)
        {
            if(children == null)
            {
                return true;
            }

            // Elements without an id attribute are skipped. An empty element list yields false.
            IEnumerable<XAttribute> ids = elements.Select(element => element.Attribute("id"));

            return ids.Any(idAttr => idAttr != null && children.ContainsKey(idAttr.Value));
        }
    }
}

/*
 * Filters problem elements by input-box number values. InputBoxCondition takes an item ID and a
 * list of number texts split on commas and spaces. It keeps only the elements whose change item
 * IDs include that ID, then matches if any of its NumberValueCondition children matches them.
 * InputBoxesCondition first narrows the elements to one class and type, then matches if any of its
 * InputBoxCondition children does. In both classes, a missing setup leaves the children null, and
 * a null children list lets every element through.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Dorlania.CYTETEC.PrintCreator.Search.DatabaseEngine {
    class InputBoxCondition : ISearchCondition {
        /// <summary>
        /// The ID compared against the IDs that ProblemTypeCreatorTool.GetChangeItemIDs produces
        /// for each element.
        /// </summary>
        private string itemID;
        /// <summary>
        /// Built by a deferred Select, so new NumberValueCondition objects are created each time
        /// IsMatch enumerates it.
        /// </summary>
        private IEnumerable<ISearchCondition> children;

        private ItemIDChanger changer;

        public InputBoxCondition(XElement condition, ItemIDChanger itemIDChanger) {
            this.changer = itemIDChanger;
            if (condition == null) {
                return;
            }
            // Without an "id" child, both the item ID and the children stay null, so IsMatch
            // returns true.
            var idElm = condition.Element("id");
            if (idElm == null) {
                return;
            }
            this.itemID = idElm.Value;
            var numberValueElm = condition.Element("numbervalue");
            if (numberValueElm == null || string.IsNullOrWhiteSpace(numberValueElm.Value)) {
                return;
            }
            var number = GlobalMethod.ConvertProblemNumberStringToHankaku(numberValueElm.Value);
            // The comma, the ASCII space and the full-width space all separate entries, and empty
            // entries are dropped, so "1, 3-5" yields "1" and "3-5".
            var seps = new char[] { ',', ' ', '　' };
            var numbers = number.Split(seps, System.StringSplitOptions.RemoveEmptyEntries);
            this.children = numbers.Select(numberText => new NumberValueCondition(numberText));
        }

        public bool IsMatch(IEnumerable<XAttribute> attributes, IEnumerable<XElement> elements) {
            if (this.children == null) {
                // No number filter was given, so this condition doesn't restrict the search.
                return true;
            }
            // Deferred query, run only when a child enumerates it; each child sees just the
            // elements tied to this input box's item ID.
            var query = from element in elements
                        where getChangeItemIDs(element).Where(changeID => string.Equals(changeID, this.itemID)).Any()
                        select element;
            return this.children.Any(condition => condition.IsMatch(attributes, query));
        }

        IEnumerable<string> getChangeItemIDs(XElement element) {
            if (element == null) {
                // A null element yields no IDs, so it is filtered out.
                return new string[0];
            }
            // The class, type and id attributes can be null, and they are passed on as they are.
            string itemClass = (string)element.Attribute("class");
            string itemType = (string)element.Attribute("type");
            string itemId = (string)element.Attribute("id");

            return ProblemTypeCreatorTool.GetChangeItemIDs(this.changer, itemClass, itemType, itemId);
        }
    }

    class InputBoxesCondition : ISearchCondition {
        private string className;
        private string typeId;
        /// <summary>
        /// One InputBoxCondition per sub-element of "inputboxes" that has a non-empty "numbervalue"
        /// child; this is also a deferred query.
        /// </summary>
        private IEnumerable<ISearchCondition> children;

        public InputBoxesCondition(XElement condition, ItemIDChanger itemIDChanger) {
            if (condition == null) {
                return;
            }
            // Without an "inputboxes" element, the children stay null and IsMatch returns true.
            var inputBoxesElm = condition.Element("inputboxes");
            if (inputBoxesElm == null) {
                return;
            }
            var classAttr = inputBoxesElm.Attribute("class");
            this.className = classAttr == null ? null : classAttr.Value;
            var typeAttr = inputBoxesElm.Attribute("type");
            this.typeId = typeAttr == null ? null : typeAttr.Value;
            this.children = from c in (from subCondition in inputBoxesElm.Elements()
                                       select new { subCondition, numberValueElement = subCondition.Element("numbervalue") })
                            where c.numberValueElement != null && !string.IsNullOrEmpty(c.numberValueElement.Value)
                            select new InputBoxCondition(c.subCondition, itemIDChanger);
        }

        public bool IsMatch(IEnumerable<XAttribute> attributes, IEnumerable<XElement> elements) {
            if (this.children == null) {
                return true;
            }
            // Keeps elements whose class and type attributes both exist and equal the stored
            // values exactly.
            var query = from c in (from c in (from element in elements
                                              select new { element, classAttr = element.Attribute("class") })
                                   select new { c, typeAttr = c.element.Attribute("type") })
                        where c.c.classAttr != null && string.Equals(this.className, c.c.classAttr.Value) && c.typeAttr != null && string.Equals(this.typeId, c.typeAttr.Value)
                        select c.c.element;
            // If no sub-element had a number value, the children list is empty and this returns
            // false.
            return this.children.Any(condition => condition.IsMatch(attributes, query));
        }
    }
}

/*
 * Tests one class of item elements: it keeps only the incoming elements named "item" whose class
 * attribute equals the condition's class, and hands that subset to an ItemsAndCondition or
 * ItemsOrCondition built from the same condition element. The choice comes from the searchtype
 * attribute, defaulting to or for the "content" class and to and otherwise.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Dorlania.CYTETEC.PrintCreator.Search.DatabaseEngine
{
    internal class ItemsCondition : ISearchCondition
    {
        private string className = null;
        private ISearchCondition child = null;

        public ItemsCondition(XElement condition, ItemIDChanger itemIDChanger)
        {
            if (condition == null) return;

            //type class exception
            var classAttr = condition.Attribute("class");
            // Must be set before isAndCondition runs, because that method reads it to pick the
            // default.
            className = (classAttr == null) ? null : classAttr.Value;

            if (isAndCondition(condition))
            {
                child = new ItemsAndCondition(condition, itemIDChanger);
            }
            else
            {
                child = new ItemsOrCondition(condition, itemIDChanger);
            }
        }

        public bool IsMatch(IEnumerable<XAttribute> attributes, IEnumerable<XElement> elements)
        {
            // Only a null condition leaves child null, so no condition matches everything.
            if (child == null) return true;
            
            //Item & 該当Item のみ抜き出し
            if (elements == null) return false;
            // Without a class attribute className is null, and string.Equals never matches a real
            // attribute value, so the child receives an empty sequence.
            var items = elements.Select(element => new {
                                                            element = element,
                                                            attr = element.Attribute("class")
                                                        }).
                                 Where(c => c.element.Name.ToString().Equals("item") && 
                                            c.attr != null && 
                                            string.Equals(className, c.attr.Value)).
                                 Select(c => c.element);

            return child.IsMatch(attributes, items);
        }

        private bool isAndCondition(XElement condition)
        {
            if (condition == null) return true;

            var searchtype = (string)condition.Attribute("searchtype");
            // An explicit searchtype wins over the class; e.g. class "content" with no searchtype
            // gives an or condition, while class "content" with searchtype "and" gives an and
            // condition.
            if (string.Equals(searchtype, "and")) return true;
            if (string.Equals(searchtype, "or")) return false;

            if (string.Equals(className, "content")) return false;
            return true;
        }
    }
}

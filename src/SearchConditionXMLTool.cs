/*
 * Navigates a search-condition XML tree to find configuration elements by class, type and item ID,
 * and returns null at the first missing level instead of throwing. Two branches are searched:
 * items elements directly under the condition, which hold type and item elements, and the
 * selectors and inputboxes elements under the first numberinformation child. Each deeper lookup
 * calls the shallower one first. GetItemElement goes through GetTypeElement and GetItemsElement,
 * and GetSelectorElement goes through GetSelectorTypeElement and GetSelectorsElement. Stored IDs
 * are passed through ProblemTypeCreatorTool.GetChangeItemIDs with the given changer before
 * comparison, so a requested ID can match an element whose stored id differs.
 */
using Dorlania.CYTETEC.PrintCreator.Search.DatabaseEngine;
using System.Linq;
using System.Xml.Linq;

namespace Dorlania.CYTETEC.PrintCreator.Search
{
    /// <summary>
    /// 提供检索条件的XML的工具
    /// </summary>
    static class SearchConditionXMLTool
    {
        /// <summary>
        /// 获得指定分类的配置项
        /// </summary>
        /// <param name="condition">检索条件</param>
        /// <param name="className">分类名</param>
        /// <returns>配置</returns>
        public static XElement GetItemsElement(XElement condition , string className)
        {
            if (condition == null)
            {
                return null;
            }

            // The attribute cast yields null when class is missing, and string.Equals treats two
            // nulls as equal. So a null className selects the first items element that has no
            // class attribute. The comparison is ordinal and case-sensitive.
            var queryCheckItem = from subCondition in condition.Elements("items")
                            where string.Equals((string)subCondition.Attribute("class") , className)
                            select subCondition;

            // When class values are duplicated, only the first element in document order is
            // returned; if none match, the result is null.
            return queryCheckItem.FirstOrDefault();
        }

        /// <summary>
        /// 获得指定事故类型的配置项
        /// </summary>
        /// <param name="condition">检索条件</param>
        /// <param name="className">分类名</param>
        /// <param name="typeID">检索类型</param>
        /// <returns>配置</returns>
        public static XElement GetTypeElement(XElement condition, string className, string typeID)
        {
            if (condition == null)
            {
                return null;
            }

            // Reusing the class lookup means the type is searched only inside the first matching
            // items element, not across all of them.
            var checkItemsElement = GetItemsElement(condition, className);
            if (checkItemsElement == null)
            {
                return null;
            }

            // For condition <items class="A"><type id="T1"/></items>, asking for class A and type
            // T1 first finds the items element by class A, then returns its direct type child with
            // id T1. Asking for class B returns null at the first step.
            var queryType = from subCondition in checkItemsElement.Elements("type")
                            where string.Equals((string)subCondition.Attribute("id"), typeID)
                            select subCondition;

            return queryType.FirstOrDefault();
        }

        /// <summary>
        /// 获得指定条项目的配置元素
        /// </summary>
        /// <param name="condition">检索条件</param>
        /// <param name="className">分类名</param>
        /// <param name="typeID">检索类型</param>
        /// <param name="itemID">事项ID</param>
        /// <returns>配置</returns>
        public static XElement GetItemElement(XElement condition, ItemIDChanger changer, string className, string typeID, string itemID)
        {
            if (condition == null)
            {
                return null;
            }

            var typeElement = GetTypeElement(condition, className, typeID);
            if (typeElement == null)
            {
                return null;
            }

            // Descendants searches at any depth below the type, unlike the direct-child searches
            // elsewhere. A candidate matches if any ID returned by GetChangeItemIDs for its stored
            // id equals itemID. A missing id attribute is passed as null. Because the query is
            // lazy and FirstOrDefault stops at the first hit, candidates after the match are never
            // expanded.
            var queryItem = from subCondition in typeElement.Descendants("item")
                            where ProblemTypeCreatorTool.GetChangeItemIDs(changer, className, typeID, (string)subCondition.Attribute("id")).Where(changeItemID => string.Equals(changeItemID, itemID)).Any()
                            select subCondition;

            return queryItem.FirstOrDefault();
        }

        /// <summary>
        /// 获得指定分类的对照表配置项
        /// </summary>
        /// <param name="condition">检索条件</param>
        /// <param name="className">分类名</param>
        /// <returns>配置</returns>
        public static XElement GetSelectorsElement(XElement condition, string className)
        {
            if (condition == null)
            {
                return null;
            }

            // Element returns only the first numberinformation child, so selectors in any later
            // one are never seen.
            var numberInfoElement = condition.Element("numberinformation");
            if (numberInfoElement == null)
            {
                return null;
            }

            var querySelectors = from subCondition in numberInfoElement.Elements("selectors")
                                 where string.Equals((string)subCondition.Attribute("class"), className)
                                 select subCondition;

            return querySelectors.FirstOrDefault();
        }

        /// <summary>
        /// 获得指定对照表类型的配置项
        /// </summary>
        /// <param name="condition">检索条件</param>
        /// <param name="className">分类名</param>
        /// <param name="typeID">检索类型</param>
        /// <returns>配置</returns>
        public static XElement GetSelectorTypeElement(XElement condition, string className, string typeID)
        {
            // No null check on condition is needed here because GetSelectorsElement already
            // returns null for it.
            var selectorsElement = GetSelectorsElement(condition, className);
            if (selectorsElement == null)
            {
                return null;
            }

            var queryType = from subCondition in selectorsElement.Elements("selectortype")
                            where string.Equals((string)subCondition.Attribute("id"), typeID)
                            select subCondition;

            return queryType.FirstOrDefault();
        }

        /// <summary>
        /// 获得指定条项目的配置元素
        /// </summary>
        /// <param name="condition">检索条件</param>
        /// <param name="className">分类名</param>
        /// <param name="typeID">检索类型</param>
        /// <param name="itemID">对照表事项ID</param>
        /// <returns>配置</returns>
        public static XElement GetSelectorElement(XElement condition, ItemIDChanger changer, string className, string typeID, string itemID)
        {
            var typeElement = GetSelectorTypeElement(condition, className, typeID);
            if (typeElement == null)
            {
                return null;
            }

            // A null or empty itemID asks for the default selector: one with no id child element,
            // or one whose id text is empty. Selector ids are child elements, not attributes as on
            // items.
            if (string.IsNullOrEmpty(itemID))
            {
                var queryItem = from c in (from subCondition in typeElement.Elements("selector") select new { subCondition, subConditionIDElement = subCondition.Element("id") })
                                where c.subConditionIDElement == null || string.IsNullOrEmpty(c.subConditionIDElement.Value)
                                select c.subCondition;

                return queryItem.FirstOrDefault();
            }
            else
            {
                // In this branch a selector without an id child is skipped. For the remaining
                // selectors, the id element's text is expanded through GetChangeItemIDs and
                // compared with itemID in the same way as for items.
                var queryItem = from c in (from subCondition in typeElement.Elements("selector") select new { subCondition, subConditionIDElement = subCondition.Element("id") })
                                where c.subConditionIDElement != null && ProblemTypeCreatorTool.GetChangeItemIDs(changer, className, typeID, c.subConditionIDElement.Value).Where(changeItemID => string.Equals(changeItemID , itemID)).Any()
                                select c.subCondition;

                return queryItem.FirstOrDefault();
            }
        }

        /// <summary>
        /// 获得指定条事故类别的INPUTBOX配置项
        /// </summary>
        /// <param name="condition">检索条件</param>
        /// <param name="className">分类名</param>
        /// <param name="typeID">检索类型</param>
        /// <returns>配置</returns>
        public static XElement GetInputBoxesElement(XElement condition, string className, string typeID)
        {
            if (condition == null)
            {
                return null;
            }

            var numberInfoElement = condition.Element("numberinformation");
            if (numberInfoElement == null)
            {
                return null;
            }

            // Both the class and type attributes must match on the same inputboxes element, so
            // unlike selectors there is no separate type level to descend through.
            var queryType = from subCondition in numberInfoElement.Elements("inputboxes")
                            where string.Equals((string)subCondition.Attribute("class"), className) && string.Equals((string)subCondition.Attribute("type"), typeID)
                            select subCondition;
            return queryType.FirstOrDefault();
        }

        /// <summary>
        /// 获得指定条项目的INPUTBOX配置
        /// </summary>
        /// <param name="condition">检索条件</param>
        /// <param name="className">分类名</param>
        /// <param name="typeID">检索类型</param>
        /// <param name="itemID">事项ID</param>
        /// <returns>配置</returns>
        public static XElement GetInputBoxElement(XElement condition, ItemIDChanger changer, string className, string typeID, string itemID)
        {
            var typeElement = GetInputBoxesElement(condition, className, typeID);
            if (typeElement == null)
            {
                return null;
            }

            // Unlike GetSelectorElement, there is no default branch here: an inputbox without an
            // id child never matches, even when itemID is empty.
            var queryItem = from c in (from subCondition in typeElement.Elements("inputbox") select new { subCondition, subConditionIDElement = subCondition.Element("id") })
                            where c.subConditionIDElement != null && ProblemTypeCreatorTool.GetChangeItemIDs(changer, className, typeID, c.subConditionIDElement.Value).Where(changeItemID => string.Equals(changeItemID, itemID)).Any()
                            select c.subCondition;
            return queryItem.FirstOrDefault();
        }
    }
}

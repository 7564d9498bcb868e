/*
 * Builds a tree of search conditions from an XML condition element and tests whether an item
 * satisfies at least one branch of it. The constructor groups the selected child elements by their
 * searchtype attribute: "and" and "or" groups become nested AndCondition or OrCondition children,
 * and every other group adds leaf IDs to a lookup dictionary. IsMatch first checks the item's
 * elements against that ID lookup, translating each ID through the optional ItemIDChanger, and
 * only then asks the child conditions. The attributes argument is only passed on to children; this
 * class never reads it itself.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Dorlania.CYTETEC.PrintCreator.Search.DatabaseEngine
{
    /// <summary>
    /// 子条件是或的搜索条件
    /// </summary>
    class OrCondition : ISearchCondition
    {
        /// <summary>
        /// 子条件
        /// </summary>
        private IEnumerable<ISearchCondition> children = null;
        /// <summary>
        /// 自身的条件
        /// </summary>
        private Dictionary<string, string> orConditions = null;
        /// <summary>
        /// 对象标识符更改器
        /// </summary>
        ItemIDChanger itemIDChanger = null;
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="condition"></param>
        public OrCondition(XElement condition,ItemIDChanger itemIDChanger)
        {
            // Stored before the null check, so a condition built from a null element still keeps
            // the changer while its children and IDs stay null, which makes IsMatch accept
            // everything.
            this.itemIDChanger = itemIDChanger;
            if (condition == null)
            {
                return;
            }
            IEnumerable<XElement> subConditions = condition.Elements();
            // Only elements accepted by SearchEngineTool.IsSelectedDescendantsAndSelf take part.
            // An element without a searchtype attribute gets a null key and falls into the default
            // branch.
            var subConditionAndValues = subConditions
                .Where(subCondition => SearchEngineTool.IsSelectedDescendantsAndSelf(subCondition))
                .GroupBy(subCondition => ((string)subCondition.Attribute("searchtype")));
            List<ISearchCondition> childConditions = new List<ISearchCondition>();
            foreach (var subConditionAndValue in subConditionAndValues)
            {
                switch (subConditionAndValue.Key)
                {
                    case "and":
                        // Elements() on the group yields the child elements of every grouped
                        // element, and each of those children becomes its own AndCondition.
                        foreach (var subCondition in subConditionAndValue.Elements())
                        {
                            childConditions.Add(new AndCondition(subCondition, itemIDChanger));
                        }
                        break;
                    case "or":
                        foreach (var subCondition in subConditionAndValue.Elements())
                        {
                            childConditions.Add(new OrCondition(subCondition, itemIDChanger));
                        }
                        break;
                    default:
                        // Any searchtype other than "and" or "or", including a missing one, is
                        // read as plain IDs. Only leaf nodes with select="true" and a non-empty id
                        // are kept, added to those of earlier such groups. Distinct is required
                        // because ToDictionary throws on duplicate keys.
                        orConditions = subConditionAndValue.
                            SelectMany(subCondition => subCondition.DescendantsAndSelf(), (subCondition, descendant) => new { subCondition, descendant }).
                            Select(c => new { c, attr = ((string)c.descendant.Attribute("id")) }).
                            Where(c => !string.IsNullOrEmpty(c.attr) && string.Equals((string)c.c.descendant.Attribute("select"), "true") && !c.c.descendant.HasElements).
                            Select(c => c.attr).
                            Concat(orConditions?.Keys ?? Enumerable.Empty<string>()).
                            Distinct().
                            ToDictionary(id => id);
                        break;
                }
            }
            // Assigned even when empty, so a constructed condition without nested groups has an
            // empty, not null, children list.
            this.children = childConditions;
        }
        /// <summary>
        /// 属性是否符合本搜索条件
        /// </summary>
        /// <param name="attributes"></param>
        /// <returns></returns>
        public bool IsMatch(IEnumerable<XAttribute> attributes, IEnumerable<XElement> elements)
        {
            // A condition with neither IDs nor children places no restriction and matches every
            // item.
            if ((orConditions == null || !orConditions.Any()) 
                && (children == null || !children.Any()))
            {
                return true;
            }
            // Own IDs are tested first; child conditions are evaluated only when no element ID
            // matched, so the result is a short-circuiting OR.
            if (isMatchSelf(attributes, elements))
            {
                return true;
            }
            else if (isMatchChildren(attributes, elements))
            {
                return true;
            }
            return false;

        }
        /// <summary>
        /// 属性是否符合自身条件
        /// </summary>
        /// <param name="attributes"></param>
        /// <returns></returns>
        private bool isMatchSelf(IEnumerable<XAttribute> attributes, IEnumerable<XElement> elements)
        {
            if (orConditions == null || !orConditions.Any())
            {
                return false;
            }
            // Without elements there is no ID to compare, so only child conditions can still make
            // the item match.
            if (elements == null)
            {
                return false;
            }
            var matchedelements = elements.Where(element => isMatchID(element));
            return matchedelements.Any();
        }
        /// <summary>
        /// 属性是否符合子条件
        /// </summary>
        /// <param name="attributes"></param>
        private bool isMatchChildren(IEnumerable<XAttribute> attributes,IEnumerable<XElement> elements)
        {
            if (children == null || !children.Any())
            {
                return false;
            }
            // Where plus Any stops at the first child that matches, so later children are not
            // evaluated.
            var matchedChildren = children.Where(child => child.IsMatch(attributes,elements));
            return matchedChildren.Any();
        }
        /// <summary>
        /// 标识是否匹配
        /// </summary>
        /// <returns></returns>
        private bool isMatchID(XElement element)
        {
            if (orConditions == null) { return false; }
            if (element == null) { return false; }
            var attr = element.Attribute("id");
            if (attr == null) { return false; }
            string elementID = (string)attr;
            IEnumerable<string> changedIDs = null;
            // Without a changer the element's own id is the only candidate; with one, every ID it
            // returns is tried, and a hit on any of them is enough.
            if (itemIDChanger == null)
            {
                changedIDs = new string[] { elementID };
            }
            else
            {
                // The changer receives the element's class and type attributes along with its id;
                // either may be null when the attribute is absent.
                changedIDs = itemIDChanger.ChangeItemID((string)element.Attribute("class"), (string)element.Attribute("type"), elementID);
            }
            // A null result from the changer is treated as no match rather than an error.
            if (changedIDs == null) { return false; }
            // The dictionary maps each ID to itself and only its keys are used, so this is an
            // exact, case-sensitive membership test.
            var matchedIDs = changedIDs.Where(changedID=>orConditions.ContainsKey(changedID));
            return matchedIDs.Any();
        }
    }
}

/*
 * Combines the child conditions built by ItemsConditionImpl with logical OR, so a record matches
 * when at least one child accepts it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Dorlania.CYTETEC.PrintCreator.Search.DatabaseEngine
{
    /// <summary>
    /// 複数の条件をOR演算で結合した条件。
    /// </summary>
    internal class ItemsOrCondition : ISearchCondition
    {
        private ItemsConditionImpl itemsConditionImpl;

        public ItemsOrCondition(XElement condition, ItemIDChanger itemIDChanger)
        {
            if (condition == null) { return; }
            itemsConditionImpl = new ItemsConditionImpl(condition, itemIDChanger);
        }

        public bool IsMatch(IEnumerable<XAttribute> attributes, IEnumerable<XElement> elements)
        {
            // With no children there is nothing to test, so the condition passes every record
            // instead of rejecting them all.
            if (itemsConditionImpl == null || itemsConditionImpl.Children == null
                || !itemsConditionImpl.Children.Any())
            { return true; }
            if (elements == null) { return false; }

            // Any stops at the first child that matches, so later children are not evaluated.
            return itemsConditionImpl.Children.Any(condition =>
                condition.IsMatch(attributes, elements));
        }       
    }
}

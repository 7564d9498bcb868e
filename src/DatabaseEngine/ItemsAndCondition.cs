/*
 * Combines the child conditions built by ItemsConditionImpl with logical AND, so a record matches
 * only when every child accepts its attributes and elements.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Dorlania.CYTETEC.PrintCreator.Search.DatabaseEngine
{
    /// <summary>
    /// 複数の条件をAND演算で結合した条件。
    /// </summary>
    internal class ItemsAndCondition : ISearchCondition
    {
        private ItemsConditionImpl itemsConditionImpl;

        public ItemsAndCondition(XElement condition, ItemIDChanger itemIDChanger)
        {
            if (condition == null) { return; }
            itemsConditionImpl = new ItemsConditionImpl(condition, itemIDChanger);
        }

        /// <inheritdoc />
        public bool IsMatch(IEnumerable<XAttribute> attributes, IEnumerable<XElement> elements)
        {
            // An unset or childless condition accepts every record, so an unfilled filter excludes
            // nothing; a null elements argument is treated as a miss only after that check.
            if (itemsConditionImpl == null || itemsConditionImpl.Children == null
                || !itemsConditionImpl.Children.Any())
            { return true; }
            if (elements == null) { return false; }

            return itemsConditionImpl.Children.All(condition =>
                condition.IsMatch(attributes, elements));
        }
    }
}

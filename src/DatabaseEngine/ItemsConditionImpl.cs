/*
 * Builds the child conditions that the AND and OR item conditions share, from one condition
 * element. It prefers the direct sub-elements marked select="true" and falls back to all
 * sub-elements when none is marked. It keeps those that have a selected node anywhere in their
 * subtree and wraps each kept one as a condition object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Dorlania.CYTETEC.PrintCreator.Search.DatabaseEngine
{
    internal class ItemsConditionImpl
    {
        public IEnumerable<ISearchCondition> Children { get; set; }

        private string className;

        public ItemsConditionImpl(XElement condition, ItemIDChanger itemIDChanger)
        {
            if (condition == null) { return; }
            className = (string)condition.Attribute("class");

            var descendants = condition.Elements()
                    .Where(subCondition => string.Equals((string)subCondition.Attribute("select"), "true"));
            // When no direct child is selected, every child is considered, but the filter below
            // still drops children with no selected descendant.
            if (descendants.FirstOrDefault() == null)
            {
                descendants = condition.Elements();
            }
            // Children is a deferred query, so each enumeration re-runs the filter and creates new
            // condition objects.
            Children = descendants
                .Where(subCondition =>
                    SearchEngineTool.IsSelectedDescendantsAndSelf(subCondition))
                .Select(subCondition => createTypeCondition(subCondition, itemIDChanger));
        }

        private ISearchCondition createTypeCondition(XElement subCondition, ItemIDChanger itemIDChanger)
        {
            string id = (string)subCondition.Attribute("id");

            // Only a sub-element with id "0" under class "component" becomes a UDBCondition; every
            // other sub-element becomes a TypeCondition.
            if (string.Equals(className, "component") && string.Equals(id, "0"))
            {
                return new UDBCondition(subCondition);
            }
            return new TypeCondition(subCondition, itemIDChanger);
        }
    }
}

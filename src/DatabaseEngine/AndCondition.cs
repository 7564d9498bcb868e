/*
 * Decides whether a question's elements satisfy a condition in which every requirement must hold.
 * The constructor reads the selected children of the condition element: groups whose searchtype is
 * "and" or "or" become nested AndCondition or OrCondition objects built from their own child
 * elements, and every other group adds the ids of its selected leaf descendants to a list of
 * required ids. IsMatch then requires each required id to be found among the elements, after
 * optional translation through ItemIDChanger, and every nested condition to match the same input.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Dorlania.CYTETEC.PrintCreator.Search.DatabaseEngine
{
    internal class AndCondition : ISearchCondition
    {
        /// <summary>
        /// Lazy sequence of required ids; it stays null when no group other than "and" or "or" was
        /// seen, which IsMatch treats as no requirement.
        /// </summary>
        private IEnumerable<string> andConditions = null;
        private IEnumerable<ISearchCondition> children = null;
        private ItemIDChanger itemIDChanger = null;

        public AndCondition(XElement condition, ItemIDChanger itemIDChanger)
        {
            this.itemIDChanger = itemIDChanger;

            // A null condition leaves both lists null, so IsMatch returns true for any input.
            if (condition == null) return;

            //and or 要素を記録
            var elementGroup =
                condition.Elements().
                Where(subCondition => SearchEngineTool.IsSelectedDescendantsAndSelf(subCondition)).
                GroupBy(subCondition => (string)subCondition.Attribute("searchtype"));    
            var children = new List<ISearchCondition>();
            
            // Groups whose key is neither "and" nor "or", including elements without a searchtype
            // attribute (null key), fall through the switch; there a descendant counts only when
            // its select attribute is exactly "true" and it has no child elements.
            foreach (var group in elementGroup)
            {
                switch (group.Key)
                {
                    case "and" :

                        // group.Elements() yields the child elements of every element in the
                        // group, so each child, not the grouped element itself, becomes a nested
                        // condition.
                        foreach (var subGroup in group.Elements())
                        {
                            children.Add(new AndCondition(subGroup, itemIDChanger));
                        }

                        continue;

                    case "or" :

                        foreach (var subGroup in group.Elements())
                        {
                            children.Add(new OrCondition(subGroup, itemIDChanger));
                        }

                        continue;
                }
                
                //and or 条件ではない（searchtype の異なるグループの ID もすべて必須）
                andConditions = (andConditions ?? Enumerable.Empty<string>()).Concat(
                    from subCondition in @group
                     from descendant in subCondition.DescendantsAndSelf()
                     select new { subCondition, descendant } into c
                     select new { c, attr = c.descendant.Attribute("select") } into c
                     where c.attr != null && c.attr.Value.Equals("true") && !c.c.descendant.HasElements
                     select c.c.descendant.Attribute("id").Value);
            }

            this.children = children;
        }

        public bool IsMatch(IEnumerable<XAttribute> attributes, IEnumerable<XElement> elements)
        {
            if ((andConditions == null || !andConditions.Any()) &&
                (children == null || !children.Any()))
            {
                //条件無し
                return true;
            }

            if (!isMatchSelf(attributes, elements))
            {
                return false;
            }

            return isMatchChildren(attributes, elements);
        }

        /// <summary>
        /// Each required id needs at least one element whose id, or one of its translated ids,
        /// equals it; e.g. required {A, B} against elements with ids A and C fails because B has no
        /// match.
        /// </summary>
        private bool isMatchSelf(IEnumerable<XAttribute> attributes, IEnumerable<XElement> elements)
        {
            if (andConditions == null || !andConditions.Any())
            {
                return true;
            }

            // Ids are required but there are no elements to search, so nothing can match.
            if (elements == null)
            {
                return false;
            }

            //and条件：AndConditionで収集した[条件無esのelement/id]のみ
            return andConditions.All(subCondition =>
                elements.Where(element => isMatchID(subCondition, element)).Any());
        }

        private bool isMatchChildren(IEnumerable<XAttribute> attributes, IEnumerable<XElement> elements)
        {
            if (children == null || !children.Any())
            {
                return true;
            }

            // Every nested condition sees the same attributes and elements, and one failure makes
            // the whole condition fail.
            return children.All(child => child.IsMatch(attributes, elements));
        }

        /// <summary>
        /// addしたelementのidがsubConditionと一致しているか
        /// </summary>
        /// <param name="subCondition">HIT条件と一致するか検討するもの</param>
        /// <param name="element">subConditionと比較されるもの</param>
        /// <returns></returns>
        private bool isMatchID(string subCondition, XElement element)
        {
            if (element == null) return false;

            var id = (string)element.Attribute("id");
            if (id == null) return false;

            //ID変換
            IEnumerable<string> usedIDs = null;
            // Without a changer the element's own id is the only candidate; with one, ChangeItemID
            // receives the element's class, type and id, and any returned id may match.
            if(itemIDChanger == null)
            {
                usedIDs = new [] {id};
            }
            else
            {
                usedIDs = itemIDChanger.ChangeItemID((string)element.Attribute("class"), (string)element.Attribute("type"), id);
            }

            if (usedIDs == null) return false;

            // string.Equals compares ordinally and case-sensitively.
            var result = usedIDs.Where(changedID => string.Equals(subCondition, changedID));
            return result.Any();
        }
    }
}

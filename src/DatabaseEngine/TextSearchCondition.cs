/*
 * Text conditions that test a problem's source attribute: TextAndCondition needs every OR group to
 * match, and TextOrCondition needs any one of its terms to occur in the attribute value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Dorlania.CYTETEC.PrintCreator.Search.DatabaseEngine
{
    // and検索
    class TextAndCondition : ISearchCondition
    {
        private IEnumerable<TextOrCondition> children = null;

        public TextAndCondition(IEnumerable<string> conditions)
        {
            if (conditions == null) return;

            // Empty groups are dropped, and if none are left, All over an empty sequence matches
            // everything. The query is lazy and runs again on each IsMatch.
            this.children = TextSearchTool.CombineOrCondition(conditions).Where(condition => condition.Any())
                .Select(condition => new TextOrCondition(condition));
        }

        public bool IsMatch(IEnumerable<XAttribute> attributes, IEnumerable<XElement> elements)
        {
            if (this.children == null) return true;  // 全部検索
            return children.All(condition => condition.IsMatch(attributes, elements));
        }
    }

    // or検索
    class TextOrCondition : ISearchCondition
    {
        private IEnumerable<string> children = null;

        public TextOrCondition(IEnumerable<string> conditions)
        {
            if (conditions == null) return;

            // Quote marks are trimmed only at the ends, and only after empty terms are removed, so
            // a term of just two quotes becomes an empty string that every source contains.
            children = conditions.Where(condition => !string.IsNullOrEmpty(condition)).Select(condition => condition.Trim(new char[] { '"', '“', '”' }));
        }

        public bool IsMatch(IEnumerable<XAttribute> attributes, IEnumerable<XElement> elements)
        {
            if (children == null) return true;  // 全部検索
                        
            if (attributes == null) return false;

            var attrSource = attributes.FirstOrDefault(attr => string.Equals(attr.Name.ToString(), "source"));
            if (attrSource == null) return false;

            // string.Contains is ordinal and case-sensitive. If every term was null or empty, Any
            // finds nothing and the problem does not match.
            return children.Any(condition => attrSource.Value.Contains(condition));
        }
    }
}

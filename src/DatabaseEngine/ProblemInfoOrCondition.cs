/*
 * Applies a free-word OR filter to a problem's information elements. The constructor keeps the
 * non-empty words and strips quote marks from their ends. IsMatch turns each element into strings
 * and succeeds when any string contains any word. A remark gives its text. An item gives the names
 * found in the search condition's type tree, looked up by its id after ItemIDChanger mapping.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Dorlania.CYTETEC.PrintCreator.Search.DatabaseEngine
{
    /// <summary>
    /// 問題情報のフリーワードのOR条件。いずれかの語が、問題の item の名称（検索条件の種別ツリーから取得）
    /// または remark の文字列に含まれていれば一致します。
    /// </summary>
    class ProblemInfoOrCondition : ISearchCondition
    {
        private XElement condition;
        private ItemIDChanger itemIDChanger;
        private IEnumerable<string> words;

        public ProblemInfoOrCondition(XElement condition, ItemIDChanger itemIDChanger, IEnumerable<string> problemInfoStrings)
        {
            this.condition = condition;
            this.itemIDChanger = itemIDChanger;
            // A null word list leaves words null, which makes IsMatch accept everything. A
            // non-null list whose words are all empty gives an empty array, which then matches
            // nothing.
            if(problemInfoStrings == null)
            {
                return;
            }

            // TextOrCondition と同じく、引用符は両端だけ外して比較する
            words = problemInfoStrings.Where(word => !string.IsNullOrEmpty(word))
                .Select(word => word.Trim(new char[] { '"', '“', '”' })).ToArray();
        }

        public bool IsMatch(IEnumerable<XAttribute> attributes, IEnumerable<XElement> elements)
        {
            if(words == null)
            {
                return true;
            }
            // Once there are words to look for, a problem with no elements cannot match.
            if(elements == null)
            {
                return false;
            }
            // Contains is an ordinal, case-sensitive substring test. Null names from items without
            // a name attribute are skipped here.
            return elements.SelectMany(element => getTexts(element))
                .Any(text => text != null && words.Any(word => text.Contains(word)));
        }

        /// <summary>
        /// 要素の検索対象の文字列を取得します。item は ID 変換後の ID を持つ種別ツリーの item の名称、
        /// それ以外（remark）は要素の文字列です。
        /// </summary>
        private IEnumerable<string> getTexts(XElement element)
        {
            if(element.Name.LocalName != "item")
            {
                return new string[] { element.Value };
            }

            string className = (string)element.Attribute("class");
            string typeID = (string)element.Attribute("type");
            XElement type = SearchConditionXMLTool.GetTypeElement(condition, className, typeID);
            // The element's id is mapped through the changer for its class and type, which can
            // yield several ids to look up.
            IEnumerable<string> ids = ProblemTypeCreatorTool.GetChangeItemIDs(itemIDChanger, className, typeID, (string)element.Attribute("id"));
            if(type == null || ids == null)
            {
                return new string[0];
            }
            // Descendants searches the type tree at every depth, so nested items also supply
            // names.
            return type.Descendants("item")
                .Where(item => ids.Contains((string)item.Attribute("id")))
                .Select(item => (string)item.Attribute("name"));
        }
    }
}

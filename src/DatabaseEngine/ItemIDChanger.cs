/*
 * Maps a problem's item id to the ids the search conditions should use, from an exclusion table
 * keyed by class and type. The constructor merges every item element into per-type lists.
 * ChangeItemID walks those lists recursively: it keeps ids that have no entry, follows ids that
 * do, and uses a visited set to stop cycles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Dorlania.CYTETEC.PrintCreator.Search.DatabaseEngine
{
    /// <summary>
    /// 問題情報の項目IDを、除外指定に従って検索条件の項目IDに置き換えます。
    /// 除外指定は種別（class と type）ごとに、除外した項目IDと置き換え先の項目IDを持ちます。
    /// 置き換え先が無い項目はどの条件にも一致せず、置き換え先に自身のIDを含めると自身も残ります。
    /// <code>
    /// &lt;changes&gt;
    ///   &lt;item class="content" type="1" id="13"&gt;&lt;id&gt;11&lt;/id&gt;&lt;id&gt;12&lt;/id&gt;&lt;/item&gt;
    /// &lt;/changes&gt;
    /// </code>
    /// </summary>
    public class ItemIDChanger
    {
        /// <summary>
        /// 種別ごとの、項目IDから置き換え先の項目IDへの対応表
        /// </summary>
        private Dictionary<Tuple<string, string>, Dictionary<string, List<string>>> tables =
            new Dictionary<Tuple<string, string>, Dictionary<string, List<string>>>();

        /// <summary>
        /// 除外指定の要素から作成します。null の場合、項目IDは置き換えません。
        /// </summary>
        public ItemIDChanger(XElement changeElement)
        {
            if (changeElement == null)
            {
                return;
            }

            foreach (XElement item in changeElement.Elements("item"))
            {
                var key = Tuple.Create((string)item.Attribute("class"), (string)item.Attribute("type"));
                if (!tables.ContainsKey(key))
                {
                    tables.Add(key, new Dictionary<string, List<string>>());
                }
                string id = (string)item.Attribute("id");
                if (!tables[key].ContainsKey(id))
                {
                    tables[key].Add(id, new List<string>());
                }
                // Repeated entries for the same class, type and id append to one list, so two
                // entries for 13 with 11 and with 12 give [11, 12].
                tables[key][id].AddRange(item.Elements("id").Select(changeID => changeID.Value));
            }
        }

        /// <summary>
        /// 種別ごとの置き換え対応表
        /// </summary>
        internal IEnumerable<Dictionary<string, List<string>>> Tables
        {
            get { return tables.Values; }
        }

        /// <summary>
        /// 項目IDを置き換えた項目IDを取得します。置き換え先がさらに置き換えられる場合はたどります。
        /// </summary>
        /// <returns>置き換えた項目ID。除外指定の無い項目IDはそのまま返します。</returns>
        public IEnumerable<string> ChangeItemID(string className, string typeID, string itemID)
        {
            Dictionary<string, List<string>> table;
            // An unknown type leaves table null, and the id comes back unchanged.
            tables.TryGetValue(Tuple.Create(className, typeID), out table);

            var result = new List<string>();
            addChangedIDs(table, itemID, null, result, new HashSet<string>());
            return result;
        }

        private static void addChangedIDs(Dictionary<string, List<string>> table, string itemID, string prevID,
            List<string> result, HashSet<string> usedIDs)
        {
            List<string> changedIDs = null;

            // 除外指定の無いID、置き換え先に指定された自身のIDはそのまま使う
            if (table == null || itemID == null || string.Equals(itemID, prevID) || !table.TryGetValue(itemID, out changedIDs))
            {
                // Duplicates are dropped in first-found order: 13 to [11, 12] with 12 to [11]
                // gives ["11"].
                if (!result.Contains(itemID))
                {
                    result.Add(itemID);
                }
                return;
            }

            // 循環している場合、同じIDは二度たどらない
            if (!usedIDs.Add(itemID))
            {
                return;
            }
            foreach (string changedID in changedIDs)
            {
                addChangedIDs(table, changedID, itemID, result, usedIDs);
            }
        }
    }
}

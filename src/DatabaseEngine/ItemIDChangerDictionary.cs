/*
 * Builds one ItemIDChanger per search-target id the first time that id is looked up, then caches
 * it. The id is matched against the book, database and category elements of the loaded search.xml,
 * and the first non-empty directory attribute among them is taken. The file itemid_change.xml in
 * that directory under the data path is then loaded. Its root, or null when search.xml, the
 * directory or the file is absent, goes to the ItemIDChanger constructor.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Dorlania.CYTETEC.PrintCreator.Search.DatabaseEngine
{
    /// <summary>
    /// 検索対象ID（book・database・category の id）ごとの ItemIDChanger。
    /// 初めて参照したときに、search.xml でそのIDの検索対象のフォルダにある除外指定ファイルから作成します。
    /// ファイルが無い場合は項目IDを置き換えません。
    /// </summary>
    internal class ItemIDChangerDictionary
    {
        /// <summary>
        /// 除外指定ファイル名
        /// </summary>
        private const string changeFileName = "itemid_change.xml";

        /// <summary>
        /// Keys use the default ordinal string comparison and entries are never removed, so a
        /// change file edited after an id's first lookup is not reread.
        /// </summary>
        private Dictionary<string, ItemIDChanger> changers = new Dictionary<string, ItemIDChanger>();

        /// <summary>
        /// 検索対象IDの ItemIDChanger。IDが null の場合は ArgumentNullException
        /// </summary>
        public ItemIDChanger this[string id]
        {
            get
            {
                ItemIDChanger changer;
                if (!changers.TryGetValue(id, out changer))
                {
                    // A changer is built and cached even when no element was found, so a missing
                    // file costs only one search per id.
                    changer = new ItemIDChanger(loadChangeElement(id));
                    changers.Add(id, changer);
                }
                return changer;
            }
        }

        private static XElement loadChangeElement(string id)
        {
            var databases = GlobalSearchDataTables.SearchXml.DatabaseXmlElements;
            if (databases == null)
            {
                return null;
            }

            // The id must match exactly. Elements with the id but no usable directory are skipped,
            // so a later element with the same id can still supply the folder.
            string directory = databases
                .Where(database => string.Equals((string)database.Attribute("id"), id))
                .Select(database => (string)database.Attribute("directory"))
                .FirstOrDefault(path => !string.IsNullOrEmpty(path));
            if (directory == null)
            {
                return null;
            }
            // A null document from GetDocument becomes a null root through the null-conditional
            // access instead of throwing.
            return GlobalMethod.GetDocument(Path.Combine(GlobalMethod.CYTETECDataPath, directory, changeFileName))?.Root;
        }
    }
}

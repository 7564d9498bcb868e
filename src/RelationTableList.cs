/*
 * Loads a relation list XML file when constructed and exposes its root element. A missing file or
 * a file that fails to load leaves the root null, so callers must handle null.
 */
using System.Xml.Linq;
using System.IO;

namespace Dorlania.CYTETEC.PrintCreator.Search
{
    /// <summary>
    /// 指定のフォルダにあるRelationTableList.xmlを制御するクラス
    /// </summary>
    internal class RelationTableList
    {
        public RelationTableList(string relationListXmlPath)
        {
            if (!File.Exists(relationListXmlPath))
            {
                return;
            }

            XDocument document;
            try
            {
                // A load error is caught below and leaves the root null instead of stopping the
                // search.
                document = XDocument.Load(relationListXmlPath);
                if (document == null)
                {
                    return;
                }
            }
            catch
            {
                //RelationTableList.xmlが壊れていても、検索を続けられるようにする。
                return;
            }

            // Assigned only after a successful load.
            relationTableListElement = document.Root;
        }

        /// <summary>
        /// RelationTableList要素
        /// </summary>
        public XElement RelationTableListElement
        {
            get
            {
                return relationTableListElement;
            }
        }

        private XElement relationTableListElement;
    }
}

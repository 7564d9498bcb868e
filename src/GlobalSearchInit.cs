/*
 * Keeps the user's saved search state, the free words and the relation filter selection, as lazily
 * loaded statics and writes both back in SaveSearchInit. Free words come from freeword.xml in the
 * application folder, or from an empty skeleton with information, title and problem sections. The
 * relation filter is built from relation_list.xml in the data folder and then merged with the
 * selection stored in filter.xml.
 */
using Dorlania.CYTETEC.Common.Package;
using System.Xml.Linq;
using System.IO;
namespace Dorlania.CYTETEC.PrintCreator.Search
{
    internal class GlobalSearchInit
    {
        static public string SearchInitPath = Path.Combine(GlobalMethod.CYTETECAppPath, "search_info.xml");

        static private XElement freeWordsElement;
        /// <summary>
        /// These paths are fixed when the type is first used, from CYTETECAppPath at that moment.
        /// </summary>
        static private string freeWordFilePath = Path.Combine(GlobalMethod.CYTETECAppPath, "freeword.xml");
        public static XElement FreeWordsElement
        {
            get
            {
                if (freeWordsElement == null)
                {
                    XDocument doc = GlobalMethod.GetDocument(freeWordFilePath);
                    // A root without child elements counts as missing, so an empty freeword.xml is
                    // replaced by the skeleton.
                    if (doc != null && doc.Root != null && doc.Root.HasElements)
                    { freeWordsElement = doc.Root; }
                    if (freeWordsElement == null)
                    {
                        doc = new XDocument(
                            new XElement("freewords",
                                new XElement("information"),
                                new XElement("title"),
                                new XElement("problem")
                            )
                        );
                        freeWordsElement = doc.Root;
                    }
                }
                return freeWordsElement;
            }
        }

        static private RelationFilter relationFilterElement;
        static private string relationFilterTempPath = Path.Combine(GlobalMethod.CYTETECAppPath, "filter.xml");
        public static RelationFilter RelationFilterElement
        {
            get
            {
                if (relationFilterElement == null)
                {
                    string xmlPath = Path.Combine(GlobalMethod.CYTETECDataPath, "relation_list.xml");
                    var filter = new RelationFilter(xmlPath);
                    // The base list is loaded first and the saved selection is applied on top of
                    // it.
                    filter.MergeSelection(relationFilterTempPath);
                    relationFilterElement = filter;
                }
                return relationFilterElement;
            }
            // Setting null makes the next read rebuild the filter from both files.
            set { relationFilterElement = value; }
        }

        /// <summary>検索条件を保存します</summary>
        public static void SaveSearchInit()
        {
            // Reading the properties loads them if they were never read, so a save writes the
            // skeleton or a freshly merged filter even when the user never touched them.
            if (FreeWordsElement != null)
            { GlobalMethod.SaveXDocument(FreeWordsElement.Document, freeWordFilePath); }
            if (RelationFilterElement != null)
            { RelationFilterElement.Save(relationFilterTempPath); }
        }
    }
}

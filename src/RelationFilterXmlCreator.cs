/*
 * Loads filter.xml from a given folder and prunes it so that only usable entries remain, exposing
 * the pruned root through RelationFilterXml. The root's children act as categories and their
 * children as series. A series survives only if at least one of its own children names an
 * installed package or a known database element. Pruning runs in the constructor: series are
 * removed first, then categories left without any series element. When the folder is empty or the
 * file cannot be loaded, RelationFilterXml stays null.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Dorlania.CYTETEC.PrintCreator.Search
{
    /// <summary>
    /// タクサス連携情報用XMLを作成します
    /// </summary>
    internal class RelationFilterXmlCreator
    {
        /// <summary>
        /// タクサス連携情報用XML
        /// </summary>
        private XElement relationFilterXml;

        /// <summary>
        /// instance
        /// </summary>
        /// <param name="targetPath">指定対象パス</param>
        public RelationFilterXmlCreator(string targetPath)
        {
            if ( string.IsNullOrEmpty(targetPath) )
            {
                return;
            }
            
            var filePath = Path.Combine(targetPath, "filter.xml");
            var document = GlobalMethod.GetDocument(filePath);
            if ( document == null || document.Root == null )
            {
                return;
            }
            this.relationFilterXml = document.Root;

            // Series must be removed before categories, because a category becomes empty only
            // after its unusable series are gone.
            this.removeNonAvailableSeries();
            this.removeNonAvailableCategories();
        }

        /// <summary>
        /// 利用可能なシリーズのみを設定したタクサス連携情報
        /// </summary>
        public XElement RelationFilterXml
        {
            get { return this.relationFilterXml; }
        }

        /// <summary>
        /// 利用可能なシリーズ以外をタクサス連携情報から除去した状態を作成します
        /// </summary>
        private void removeNonAvailableSeries()
        {
            if ( this.RelationFilterXml == null )
            {
                return;
            }

            var instPackageXml = GlobalSearchDataTables.InstPackageXml;
            // Without package information no series is removed at all, including series that
            // reference only books or databases.
            if ( instPackageXml == null )
            {
                return;
            }

            //タクサス連携情報から利用可能なシリーズ以外を除去
            var elements = from element in this.RelationFilterXml.Elements()
                           from series in element.Elements()
                           where !this.isAvailableSeries(series)
                           select series;

            // The XNode Remove extension copies the matched nodes to a list before detaching them,
            // so the lazy query is not changed while its results are being removed.
            elements.Remove();
        }

        private bool isAvailableSeries(XElement series)
        {
            if ( series == null )
            {
                return false;
            }

            var availableElements = from element in series.Elements()
                                    where this.isAvailableSearchElement(element)
                                    select element;

            // One usable child is enough. A series with no children is treated as unusable and
            // removed.
            return availableElements.Any();
        }

        private bool isAvailableSearchElement(XElement element)
        {
            if ( element == null )
            {
                return false;
            }

            var isAvailable = false;
            switch ( element.Name.ToString() )
            {
                case "package":
                    var instPackageXml = GlobalSearchDataTables.InstPackageXml;
                    if ( instPackageXml == null )
                    {
                        break;
                    }
                    isAvailable = instPackageXml.IsAvailable((string)element.Attribute("id"));
                    break;
                case "book":
                case "database":
                case "category":
                    var searchXml = GlobalSearchDataTables.SearchXml;
                    if ( searchXml == null )
                    {
                        break;
                    }
                    var databaseXmlElements = searchXml.DatabaseXmlElements;
                    if ( databaseXmlElements == null )
                    {
                        break;
                    }
                    // Book, database and category entries are usable when their id equals the id
                    // of any element in the search data's database list. Element names other than
                    // these four are never usable.
                    var availableElements = from databaseXmlElement in databaseXmlElements
                                            where string.Equals((string)databaseXmlElement.Attribute("id"), (string)element.Attribute("id"))
                                            select databaseXmlElement;
                    isAvailable = availableElements.Any();
                    break;
                default:
                    isAvailable = false;
                    break;
            }

            return isAvailable;
        }

        /// <summary>
        /// シリーズ内データが存在しないカテゴリーを除去した状態を作成します
        /// </summary>
        private void removeNonAvailableCategories()
        {
            if ( this.RelationFilterXml == null )
            {
                return;
            }

            // Only child elements named series count here, so a category whose remaining children
            // all have other names is also removed.
            var emptyCategories = this.RelationFilterXml.Elements()
                                  .Where(category => !category.Elements("series").Any());

            emptyCategories.Remove();

        }

    }
}

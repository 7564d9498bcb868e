/*
 * Prunes a search definition XML in place while it is constructed. First the entries under books,
 * databases and categories get their directory and name rewritten from revision data. Then
 * unavailable entries are removed, then groups that no remaining entry references, and finally the
 * database references inside books that no longer appear under databases. The order matters:
 * availability is judged on the rewritten directories, and the group and book cleanups read the
 * lists already pruned.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using System.Linq;
using Dorlania.CYTETEC.Common.Package;
using System.IO;

namespace Dorlania.CYTETEC.PrintCreator.Search {
    internal class SearchXmlCreator {
        /// <summary>
        /// Root of the search XML; it stays null when the constructor receives null, and then no
        /// pruning step runs.
        /// </summary>
        private XElement searchXmlElement;

        public SearchXmlCreator(XElement searchXmlElement) {
            if (searchXmlElement == null) {
                return;
            }
            this.searchXmlElement = searchXmlElement;

            // Revision updates come first so the availability checks below see the rewritten
            // directory paths.
            updateRevisionSearchElements(SearchXmlElement.Element("books"));
            updateRevisionSearchElements(SearchXmlElement.Element("databases"));
            updateRevisionSearchElements(SearchXmlElement.Element("categories"));
            // Books are pruned before databases because a database entry without a usable
            // directory survives only if a remaining book still references its id.
            removeNonAvailableSearchElements(SearchXmlElement.Element("books"));
            removeNonAvailableSearchElements(SearchXmlElement.Element("databases"));
            removeNonAvailableSearchElements(SearchXmlElement.Element("categories"));
            // Groups are pruned after all three lists because a group survives only while some
            // remaining entry has a group child with its id.
            removeNonAvailableGroups();
            removeNonAvailableDatabaseInBooks();
        }

        public XElement SearchXmlElement {
            get { return searchXmlElement; }
        }

        private void updateRevisionSearchElements(XElement searchElement) {
            if (searchElement == null) {
                return;
            }

            IEnumerable<XElement> subelements = searchElement.Elements();
            foreach (XElement subelement in subelements) {
                updateRevisionSearchElement(subelement);
            }
        }

        private void updateRevisionSearchElement(XElement element) {
            if (element == null) {
                return;
            }

            // Only elements that carry both a directory and a revisionpath attribute are
            // rewritten; others keep their attributes.
            string searchBookDirectoryPath = (string)element.Attribute("directory");
            if (string.IsNullOrEmpty(searchBookDirectoryPath)) {
                return;
            }
            string searchBookRevisionPath = (string)element.Attribute("revisionpath");
            if (string.IsNullOrEmpty(searchBookRevisionPath)) {
                return;
            }

            SearchRevisionXmlCreator creator = new SearchRevisionXmlCreator(searchBookDirectoryPath,
                                                                            searchBookRevisionPath);
            // Each attribute is replaced only when SearchRevisionXmlCreator gives a non-empty
            // value, so an empty result keeps the old one.
            if (!string.IsNullOrEmpty(creator.Directory)) {
                element.SetAttributeValue("directory", creator.Directory);
            }
            if (!string.IsNullOrEmpty(creator.Name)) {
                element.SetAttributeValue("name", creator.Name);
            }
        }

        private void removeNonAvailableSearchElements(XElement searchElement) {
            if (searchElement == null) {
                return;
            }

            IEnumerable<XElement> removeTargetElements = searchElement.Elements().Where(element => !isAvailable(element));
            // The LINQ to XML Remove extension collects the matches before detaching them, so the
            // lazy filter over the same siblings can be removed in one step.
            removeTargetElements.Remove();
        }

        private bool isAvailable(XElement element) {
            if (element == null) {
                return false;
            }

            // ディレクトリが存在するなら表示可能
            string directoryPath = (string)element.Attribute("directory");
            if (!string.IsNullOrEmpty(directoryPath)) {
                // The directory is relative to the CYTETEC data path; the entry counts as
                // available when ProblemListXmlCreator reports the combined path available.
                ProblemListXmlCreator creator = new ProblemListXmlCreator(Path.Combine(GlobalMethod.CYTETECDataPath, directoryPath), true);
                if (creator.IsAvailable) {
                    return true;
                }
            }

            // データベースが表示可能であれば表示可能
            if (element.Name.ToString() == "database" && isAvailableBookInDatabase((string)element.Attribute("id")) && isVisibleSearchElement(element)) {
                return true;
            }

            return false;
        }

        private bool isAvailableBookInDatabase(string databaseID) {
            if (SearchXmlElement == null) {
                return false;
            }

            XElement bookXml = SearchXmlElement.Element("books");
            if (bookXml == null) {
                return false;
            }

            // Looks through the database references nested inside every book element, not the
            // top-level databases list.
            var databases = from book in bookXml.Elements("book")
                            from database in book.Elements("database")
                            where string.Equals((string)database.Attribute("id"), databaseID)
                            select database;

            return databases.Any();
        }

        private bool isAvailableDatabase(string databaseID) {
            if (SearchXmlElement == null) {
                return false;
            }

            XElement databaseXml = SearchXmlElement.Element("databases");
            if (databaseXml == null) {
                return false;
            }

            // Checks the top-level databases list, which by the time this runs has already been
            // pruned.
            var database = from entry in databaseXml.Elements("database")
                           where string.Equals((string)entry.Attribute("id"), databaseID)
                           select entry;

            return database.Any();
        }

        private bool isVisibleSearchElement(XElement element) {
            if (element == null) {
                return false;
            }

            // Without installed package data the element is hidden, even if it lists no package.
            InstPackage instPackageXml = GlobalSearchDataTables.InstPackageXml;
            if (instPackageXml == null) {
                return false;
            }

            var packageElements = element.Elements("package");
            // An element with no package children is treated as visible; otherwise at least one
            // listed package id must be installed.
            if (packageElements == null || !packageElements.Any()) {
                return true;
            }

            var packages = from package in packageElements
                           where instPackageXml.IsAvailable((string)package.Attribute("id"))
                           select package;

            return packages.Any();
        }

        private void removeNonAvailableGroups() {
            if (SearchXmlElement == null) {
                return;
            }

            XElement groupXml = SearchXmlElement.Element("groups");
            if (groupXml == null) {
                return;
            }

            // A group entry with a missing or empty id is always removed, since existsGroup
            // returns false for it.
            var removeGroupXml = groupXml.Elements().Where(element => !existsGroup((string)element.Attribute("id")));
            removeGroupXml.Remove();
        }

        /// <summary>
        /// 指定したグループ ID のグループがデータソースに存在するかどうかを取得します。
        /// </summary>
        /// <param name="groupID">グループ ID。</param>
        /// <returns>指定したグループ ID のグループが存在する場合は true。 存在しない場合は false。</returns>
        private bool existsGroup(string groupID) {
            if (string.IsNullOrEmpty(groupID)) {
                return false;
            }
            // For example, a group with id g1 stays when any remaining book, database or category
            // has a group child with id g1.
            return existsGroupInSearchElement(SearchXmlElement.Element("books"), groupID) ||
                   existsGroupInSearchElement(SearchXmlElement.Element("databases"), groupID) ||
                   existsGroupInSearchElement(SearchXmlElement.Element("categories"), groupID);
        }

        private bool existsGroupInSearchElement(XElement searchElement, string groupID) {
            if (searchElement == null) {
                return false;
            }

            var groups = from element in searchElement.Elements()
                         from subElement in element.Elements("group")
                         where string.Equals((string)subElement.Attribute("id"), groupID)
                         select subElement;

            return groups.Any();
        }

        private void removeNonAvailableDatabaseInBooks() {
            if (SearchXmlElement == null) {
                return;
            }

            XElement booksElement = SearchXmlElement.Element("books");
            if (booksElement == null) {
                return;
            }

            foreach (XElement book in booksElement.Elements("book")) {
                // A book's database reference is dropped when no entry with the same id remains
                // under databases; with no databases element at all, every reference is dropped.
                IEnumerable<XElement> removeDatabases = book.Elements("database").Where(database => !isAvailableDatabase((string)database.Attribute("id")));
                removeDatabases.Remove();
            }
        }
    }
}

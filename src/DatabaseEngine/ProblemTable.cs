/*
 * Builds a ProblemDictionary that maps each problem file path to an element recording where its
 * problem data was found. The first constructor walks the "books", "databases" and "categories"
 * sections of a search XML. For each database, SearchListFile reads the database's directory
 * through ProblemListXmlCreator and adds every file listed in each problem's search data. When
 * createAllRevision is set, the directories listed in the database's revision document are added
 * first, each through a copy of the database element pointing at that directory. The second
 * constructor hands the element and path straight to ProblemDictionary, and the lookups and Save
 * delegate to the dictionary.
 */
using System;
using System.IO;
using System.Xml.Linq;

namespace Dorlania.CYTETEC.PrintCreator.Search.DatabaseEngine {
    class ProblemTable {
		ProblemDictionary dictionary;
        bool createAllRevision;
        public ProblemTable(XElement searchXml, bool createAllRevision) {
            // The dictionary is created before the null check, so the indexer and Save still work
            // on an empty table when no XML is given.
            this.dictionary = new ProblemDictionary();
            if (searchXml == null) {
                return;
            }
            this.createAllRevision = createAllRevision;
            // The sections are added in this order, all into the same dictionary.
            addProblemsFromDatabases(searchXml.Element("books"));
            addProblemsFromDatabases(searchXml.Element("databases"));
            addProblemsFromDatabases(searchXml.Element("categories"));
        }

        //最強問題集データは毎年リビジョンが更新されるのにSearch.xmlの更新は小まめに行われないため、
        //比較的プログラムで対応がしやすい問題データについてのみ、リビジョンが上がってもプログラム側の対応で正しく処理される仕組みにしている。
        void addProblemsFromDatabases(XElement databases) {
            if (databases == null) {
				return;
			}
            foreach (var database in databases.Elements()) {
                addProblemsFromDatabase(database);
            }
        }
        private void addProblemsFromDatabase(XElement database) {
            if (database == null) {
                return;
            }
            if (createAllRevision) {
                // The revision directories are added before the database's own directory.
                addProblemsFromDatabaseAllRevision(database);
            }
            SearchListFile searchListFile = new SearchListFile(database);
            searchListFile.ProblemDic = this.dictionary;
            searchListFile.AddProblems();
        }


		void addProblemsFromDatabaseAllRevision(XElement database) {
            if (database == null) {
                return;
            }
            string revisionPath = (string)database.Attribute("revisionpath");
            if (string.IsNullOrEmpty(revisionPath)) {
                return;
            }
            // The revision path is relative to GlobalMethod.CYTETECDataPath; a missing or
            // unreadable document skips only the revision step.
            var revisionDocument = GlobalMethod.GetDocument(Path.Combine(GlobalMethod.CYTETECDataPath, revisionPath));
            if (revisionDocument == null || revisionDocument.Root == null) {
                return;
            }
            var revisions = revisionDocument.Root.Elements("revision");
            foreach (var revision in revisions) {
                if (revision == null) {
                    continue;
                }
                string revisionDirectory = (string)revision.Attribute("directory");
                if (string.IsNullOrEmpty(revisionDirectory)) {
                    continue;
                }
                // The copy keeps every attribute of the database element but replaces the
                // directory, so the original element is left unchanged.
                XElement tempDatabase = new XElement(database);
                tempDatabase.SetAttributeValue("directory", revisionDirectory);
                SearchListFile searchListFile = new SearchListFile(tempDatabase);
                searchListFile.ProblemDic = this.dictionary;
                searchListFile.AddProblems();
            }
        }

        /// <summary>
        /// This constructor reads no databases and leaves createAllRevision false.
        /// </summary>
        public ProblemTable(System.Xml.Linq.XElement searchXmlElement, string path) {
            this.dictionary = new ProblemDictionary(searchXmlElement, path);
        }

        public ProblemInfo this[string key] {
            get {
                return this.dictionary[key];
            }
        }

        public string GetTitleHeader(string key) {
            if (this.dictionary == null) {
                return null;
            }
            return this.dictionary.GetTitleHeader(key);
        }

        public string GetOriginalSource(string key) {
            if (this.dictionary == null) {
                return null;
            }
            return this.dictionary.GetOriginalSource(key);
        }

        public void Save(string problemCachePath) {
            this.dictionary.Save(problemCachePath);
        }
    }

    class SearchListFile {
        /// <summary>
        /// The directory as written in the attribute, relative to CYTETECDataPath; it is also
        /// stored in each problem's "searchinfo" attribute.
        /// </summary>
        string selectedTargetPath;
        /// <summary>
        /// Stays null when the directory is missing or no problem list could be created, and
        /// AddProblems then does nothing.
        /// </summary>
        XElement searchList;
        public SearchListFile(XElement database) {
            this.selectedTargetPath = (string)database.Attribute("directory");
            if (string.IsNullOrEmpty(this.selectedTargetPath)) {
                return;
            }
            string selectedTargetDirectory = Path.Combine(GlobalMethod.CYTETECDataPath, this.selectedTargetPath);
            if (string.IsNullOrEmpty(selectedTargetDirectory) || !Directory.Exists(selectedTargetDirectory)) {
                return;
            }

            var creator = new ProblemListXmlCreator(selectedTargetDirectory, true);
            var searchXmlFile = creator.ProblemListXml;

            if (searchXmlFile == null) {
                return;
            }
            this.searchList = searchXmlFile;
        }

        /// <summary>
        /// Must be set before AddProblems is called, otherwise nothing is added.
        /// </summary>
        public ProblemDictionary ProblemDic { get; set; }
        public void AddProblems() {
            if (this.searchList == null || this.ProblemDic == null) {
                return;
            }
            foreach (var searchElement in this.searchList.Elements()) {
                addProblem(searchElement);
            }
        }

        void addProblem(XElement searchElement) {
            if (searchElement == null) {
                return;
            }
            string infoPath = (string)searchElement.Attribute("directory");
            if (string.IsNullOrEmpty(infoPath)) {
                return;
            }
            var infoXmlFile = GlobalMethod.CreateSearchDataXMLFromProblemInfoPath(infoPath);
            ISearchData searchData = new SearchDataSource(infoXmlFile, null);
            // One element is shared by all files of this problem, so every file path added below
            // maps to the same instance.
            var problemElm = new XElement("problem",
                    new XAttribute("searchinfo", this.selectedTargetPath),
                    new XAttribute("probleminfo", infoPath));
            foreach (XElement elm in searchData) {
                string filepath = (string)elm.Attribute("filepath");
                // Files with an empty path, or a path starting with "//", are skipped.
                if (string.IsNullOrEmpty(filepath) || filepath.StartsWith("//")) {
                    continue;
                }
                this.ProblemDic.Add(filepath, problemElm);
            }
        }
    }
}

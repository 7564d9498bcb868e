/*
 * Holds process-wide tables for search: the install package description, the search XML table, the
 * problem and relation tables, and an ID changer dictionary. Each public property builds its value
 * on first read and keeps it in a static field, and a factory may read another property, so
 * building one table can build others first. Init fills any field still null in a fixed order
 * inside one try block: if a factory throws, the message is shown in a message box, later fields
 * stay null, and their properties try again on first read. The search.xml root is parsed into
 * searchXmlElement and shared by the search table and the DB group dictionary.
 */
using Dorlania.CYTETEC.Common.Package;
using Dorlania.CYTETEC.PrintCreator.Search.DatabaseEngine;
using System;
using System.IO;
using System.Xml.Linq;
namespace Dorlania.CYTETEC.PrintCreator.Search
{
    internal static class GlobalSearchDataTables
    {
        private const string exeType = "print";
        private static InstPackage instPackageXml;
        private static SearchXmlTable searchXml;
        private static ProblemTable problem;
        private static RelationTable relation;
        private static ItemIDChangerDictionary changerDictionary;
        /// <summary>
        /// Shared search.xml root, filled by whichever of createSearchXml or
        /// createDBGroupDictionary runs first; it stays null when the document could not be read,
        /// so the next caller tries to load it again.
        /// </summary>
        private static XElement searchXmlElement;
        /// <summary>
        /// Compared case-insensitively with GlobalMethod.GetSubjectArea() to decide whether a DB
        /// group dictionary is built.
        /// </summary>
        private const string subjectScience = "SCIENCE";

        public static InstPackage InstPackageXml
        {
            // The ?? assignment builds the value only while the field is null; later reads return
            // the same instance.
            get { return instPackageXml ?? (instPackageXml = createInstPackage()); }
        }

        public static SearchXmlTable SearchXml
        {
            get { return searchXml ?? (searchXml = createSearchXml()); }
        }

        public static ProblemTable Problem
        {
            get { return problem ?? (problem = createProblemTable()); }
        }

        public static RelationTable Relation
        {
            get { return relation ?? (relation = createRelationTable()); }
        }

        public static ItemIDChangerDictionary ChangerDictionary
        {
            get { return changerDictionary ?? (changerDictionary = createChangerDictionary()); }
        }

        /// <summary>データテーブルを初期化します。</summary>
        public static void Init()
        {
            // One try covers all five steps, so a failure in one factory skips the rest and leaves
            // them to be built lazily by their properties.
            try
            {
                if (instPackageXml == null) { instPackageXml = createInstPackage(); }
                if (searchXml == null) { searchXml = createSearchXml(); }
                if (problem == null) { problem = createProblemTable(); }
                if (relation == null) { relation = createRelationTable(); }
                if (changerDictionary == null) { changerDictionary = createChangerDictionary(); }
            }
            catch (Exception e) { MessageBoxEx.Show(e.Message); }
        }

        private static InstPackage createInstPackage()
        {
            // Null unless the subject area is SCIENCE; the result is passed as-is to InstPackage.
            DBGroupDictionary dbGroupDictionary = createDBGroupDictionary();
            string instPackageXmlPath = Path.Combine(GlobalMethod.CYTETECDataPath, "inst_package.xml");
            return new InstPackage(instPackageXmlPath, exeType, dbGroupDictionary);
        }

        private static SearchXmlTable createSearchXml()
        {
            if (searchXmlElement == null)
            {
                searchXmlElement = createSearchXmlElement();
            }
            SearchXmlTable searchXml = new SearchXmlTable(searchXmlElement, true);
            // Reading the property builds the install package here if it does not exist yet; its
            // factory reuses searchXmlElement loaded just above.
            InstPackage instPackageXml = InstPackageXml;
            if (instPackageXml != null)
            {
                searchXml.ExistsExpirationDate = InstPackageXml.ExistsExpirationDate();
            }
            // These two names are in the application folder, whereas the update check below reads
            // lastwritetime.xml in the cache data folder.
            GlobalMethod.FileDeleteReadOnly(Path.Combine(GlobalMethod.CYTETECAppPath, "search_cache.xml"));
            GlobalMethod.FileDeleteReadOnly(Path.Combine(GlobalMethod.CYTETECAppPath, "lastwritetime.xml"));
            return searchXml;
        }

        private static ProblemTable createProblemTable()
        {
            // The checker compares recorded write times in lastwritetime.xml against the
            // registered inst_package.xml.
            UpdateFileChecker updateFileChecker = new UpdateFileChecker(Path.Combine(GlobalMethod.CYTETECCacheDataPath, "lastwritetime.xml"));
            updateFileChecker.AddFile("inst_package.xml", false);

            // The binary cache is read only when both conditions hold; for example, an unchanged
            // inst_package.xml with ExistsNeedCreateCacheFile false loads problem_cache.bin, and
            // either change falls through to a build from the search XML.
            if (updateFileChecker.IsUpdated == false && !GlobalMethod.ExistsNeedCreateCacheFile)
            {
                // Reading SearchXml can build the search table and install package first.
                return new ProblemTable(SearchXml.SearchXmlElement, Path.Combine(GlobalMethod.CYTETECCacheDataPath, "problem_cache.bin"));
            }
            return new ProblemTable(SearchXml.SearchXmlElement, false);
        }

        private static RelationTable createRelationTable()
        {
            // The same check as createProblemTable runs separately here, so each table decides on
            // its own cache.
            UpdateFileChecker updateFileChecker = new UpdateFileChecker(Path.Combine(GlobalMethod.CYTETECCacheDataPath, "lastwritetime.xml"));
            updateFileChecker.AddFile("inst_package.xml", false);

            if (updateFileChecker.IsUpdated == false && !GlobalMethod.ExistsNeedCreateCacheFile)
            {
                return new RelationTable(Path.Combine(GlobalMethod.CYTETECCacheDataPath, "relation_cache.bin"));
            }

            // Without a usable cache the relation data is built from relation_list.xml in the data
            // folder.
            RelationTableList relationList = new RelationTableList(Path.Combine(GlobalMethod.CYTETECDataPath, "relation_list.xml"));
            return new RelationTable(relationList.RelationTableListElement);
        }

        private static ItemIDChangerDictionary createChangerDictionary()
        {
            return new ItemIDChangerDictionary();
        }

        private static XElement createSearchXmlElement()
        {
            string searchXmlPath = Path.Combine(GlobalMethod.CYTETECDataPath, "search.xml");
            XDocument doc = GlobalMethod.GetDocument(searchXmlPath);
            // Null when GlobalMethod.GetDocument gives no document; callers then receive a null
            // root.
            if (doc == null) { return null; }
            return doc.Root;
        }

        private static DBGroupDictionary createDBGroupDictionary()
        {
            // Any subject other than SCIENCE, ignoring case, yields no dictionary; "science"
            // matches, "MATH" does not.
            if (string.Compare(GlobalMethod.GetSubjectArea(), subjectScience, true) != 0)
            { return null; }
            if (searchXmlElement == null)
            {
                searchXmlElement = createSearchXmlElement();
            }
            DBGroupDictionaryCreator creator = new DBGroupDictionaryCreator(searchXmlElement);
            return creator.Create();
        }
    }
}

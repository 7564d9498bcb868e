/*
 * Builds a search for problems that share a theme with the current problem. InitDataSourceDocument
 * picks one information element from the problem and copies the document's selection through
 * SameThemeSelectInfo with the optional database filter. CreateSearchCondition later reads the
 * window's SearchConditionDataSource root to build a normal condition, and returns null when that
 * source or its root is missing.
 */
using System.Xml.Linq;
using System.Linq;

namespace Dorlania.CYTETEC.PrintCreator.Search {
    internal class SameThemeSearchConditionFactory : SimilarSearchConditionFactory {
        /// <summary>
        /// Optional filter handed to SameThemeSelectInfo; the parameterless constructor leaves it
        /// null.
        /// </summary>
        private readonly XElement databaseFilterXml;

        public SameThemeSearchConditionFactory() {
            databaseFilterXml = null;
        }

        public SameThemeSearchConditionFactory(XElement databaseFilterXml) {
            this.databaseFilterXml = databaseFilterXml;
        }

        public override XDocument InitDataSourceDocument(XDocument doc) {
            // Without a problem the document passes through unchanged, but a document without a
            // root yields null.
            if (Problem == null) {
                return doc;
            }
            if (doc == null || doc.Root == null) {
                return null;
            }
            XElement element = null;

            switch (Problem.ProblemFileType) {
                // データベース問題ファイルの初期化
                case ProblemInfo.FileType.DatabaseProblem:
                    // The table entry for this file name takes precedence; if it is missing or
                    // unavailable the current problem is used, and if that is unavailable too the
                    // document is returned as is.
                    ProblemInfo problemDB = GlobalSearchDataTables.Problem[Problem.FileName];
                    if (problemDB == null || !problemDB.IsAvailable) {
                        problemDB = Problem;
                        if (!problemDB.IsAvailable) {
                            return doc;
                        }
                    }
                    // Only the information whose ID equals this factory's ID is used; with no
                    // match the element stays null.
                    element = problemDB.Informations.Where(
                        infoDetail => string.Equals(infoDetail.ID, this.ID)
                            ).Select(
                        infoDetail => infoDetail.Element
                            ).FirstOrDefault();
                    break;
                // ユーザーデータベース問題ファイルの初期化
                case ProblemInfo.FileType.UserDatabaseProblem:
                    // User database problems take the first information element regardless of its
                    // ID.
                    element = Problem.Informations.Select(
                        infoDetail => infoDetail.Element
                            ).FirstOrDefault();
                    break;
            }
            // Other file types and a missing information element leave the document untouched.
            if (element == null) {
                return doc;
            }

            return Copier.CopySelection(doc, new SameThemeSelectInfo(element, databaseFilterXml));
        }

        public override DatabaseEngine.ISearchConditionEx CreateSearchCondition(MainWindow window) {
            if (Problem == null || window == null) {
                return null;
            }
            XDocument doc = window.SearchConditionDataSource;
            if (doc == null || doc.Root == null) {
                return null;
            }

            return window.CreateNormalSearchCondition(doc.Root);
        }
    }
}

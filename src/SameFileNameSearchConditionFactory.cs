/*
 * Builds a search for problems that share the current problem's file name. The data source is a
 * default selection copy of the document, and the window builds the condition from the problem's
 * file name.
 */
using System.Xml.Linq;

namespace Dorlania.CYTETEC.PrintCreator.Search {
    internal class SameFileNameSearchConditionFactory : SimilarSearchConditionFactory {
        public SameFileNameSearchConditionFactory() {
        }

        public override XDocument InitDataSourceDocument(XDocument doc) {
            return Copier.CopySelection(doc, new DefaultSelectInfo());
        }

        public override DatabaseEngine.ISearchConditionEx CreateSearchCondition(MainWindow window) {
            // Returns null with no current problem, no window or an empty file name, so no
            // condition is built for an empty name.
            if (Problem == null || window == null) {
                return null;
            }
            if (string.IsNullOrEmpty(Problem.FileName)) {
                return null;
            }

            return window.CreateFileNameSearchCondition(Problem.FileName);
        }
    }
}

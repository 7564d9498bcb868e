/*
 * Matches a question by file name: the configured name and the question's filepath attribute are
 * both reduced with DictionaryTool.GetDictionaryKey and the two keys must be equal, and no
 * per-sub-question results are ever reported.
 */
using System.Xml.Linq;
using System.Collections.Generic;
using System.Linq;

namespace Dorlania.CYTETEC.PrintCreator.Search.DatabaseEngine
{
    internal class FileNameCondition : ISearchConditionEx
    {
        private string fileName = null;

        public FileNameCondition(string fileName)
        {
            this.fileName = DictionaryTool.GetDictionaryKey(fileName);
        }

        public bool IsMatch(IEnumerable<XAttribute> attributes, IEnumerable<XElement> elements, out bool[] smallProblemMatchInfo)
        {
            smallProblemMatchInfo = null;
            if (string.IsNullOrEmpty(fileName) || attributes == null) return false;
            
            // Name.ToString() includes any namespace in braces, so only an un-namespaced filepath
            // attribute is found; a missing one becomes an empty path before key conversion, and a
            // null or empty key fails the match.
            var target = attributes.FirstOrDefault(attribute => attribute.Name.ToString().Equals("filepath"));
            var filePath = (target == null) ? string.Empty : target.Value;

            var problemFileName = DictionaryTool.GetDictionaryKey(filePath);
            if (string.IsNullOrEmpty(problemFileName)) return false;

            return string.Equals(fileName, problemFileName);
        }
        
        public string SearchType
        {
            get { return "filename"; }
        }
    }
}

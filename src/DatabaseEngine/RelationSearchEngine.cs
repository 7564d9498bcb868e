/*
 * Finds the problems related to a file. Search turns the file name into a dictionary key and looks
 * up its relations in GlobalSearchDataTables.Relation. It resolves each relation through
 * GlobalSearchDataTables.Problem and returns each available problem once. Setting Filter rebuilds
 * a set of selected series IDs, and when that set exists only relations whose ID is in it are
 * kept.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Dorlania.CYTETEC.PrintCreator.Search.DatabaseEngine {
    class RelationSearchEngine {

        /// <summary>
        /// Null when no filter is set, meaning relations are not filtered by series.
        /// </summary>
        Dictionary<string, string> idDic;

        public RelationSearchEngine() {
        }

		#region プロパティ
		public XElement OriginalConditionXmlData { get; set; }

		public string SearchMethod { get; set; }
		#endregion

		#region Public メソッド
		public System.Collections.ObjectModel.ObservableCollection<ProblemInfo> Search(string fileName) {
			System.Collections.ObjectModel.ObservableCollection<ProblemInfo> values = new System.Collections.ObjectModel.ObservableCollection<ProblemInfo>();

			var dicKey = DictionaryTool.GetDictionaryKey(fileName);

			var relations = GlobalSearchDataTables.Relation[dicKey];
			if (relations == null) {
				return values;
			}
			if (relations != null && idDic != null) {
				// An empty set, from a filter that selects no series, removes every relation.
				relations = relations.Where(info => info.ID != null && idDic.ContainsKey(info.ID));
			}

			foreach (var relation in relations) {
				ProblemInfo info = GlobalSearchDataTables.Problem[relation.FileName];
				if (info == null || !info.IsAvailable) {
					continue;
				}
				// These properties are assigned before the duplicate check, so they are set even
				// on a problem that is then skipped.
				info.OriginalConditionXmlData = OriginalConditionXmlData;
				info.SearchMethod = SearchMethod;
				// Duplicates are detected by comparing dictionary keys, so the first relation for
				// a problem decides its RelatedType.
				var sameProblemInfo = values.Where(problemInfo => string.Equals(DictionaryTool.GetDictionaryKey(problemInfo.FileName), DictionaryTool.GetDictionaryKey(relation.FileName)));
				if (!sameProblemInfo.Any()) {
					info.RelatedType = relation.RelatedType;
					values.Add(info);
				}
			}
			return values;
		}
		#endregion

		#region 内部プロパティ
		System.Xml.Linq.XElement filter;
        public System.Xml.Linq.XElement Filter {
            get { return filter; }
            set {
                filter = value;
                // Assigning Filter, even to null, is the only thing that updates idDic.
                setIDDictionary();
            }
        }
		#endregion
		#region 内部メソッド
		void setIDDictionary() {
            if (Filter == null) {
                this.idDic = null;
                return;
            }
            // A series counts as selected unless its "select" attribute is exactly "false", so a
            // missing attribute means selected; Distinct prevents ToDictionary from throwing on
            // repeated IDs.
            var idList = (from c in
                              (from series in Filter.Descendants("series")
                               select new { series, seriesID = (string)series.Attribute("id") })
                          where !string.IsNullOrEmpty(c.seriesID) && !string.Equals((string)c.series.Attribute("select"), "false")
                          select c.seriesID).Distinct();

            this.idDic = idList.ToDictionary(seriesID => seriesID, seriesID => seriesID);
        }
		#endregion
	}
}

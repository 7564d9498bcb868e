/*
 * Filters problems by whether they are marked with a "udb" attribute. The constructor reads which
 * of the two sub-conditions, with id "0" and id "1", are selected. IsMatch returns that choice for
 * the problem's kind.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Dorlania.CYTETEC.PrintCreator.Search.DatabaseEngine {
	internal class UDBCondition : ISearchCondition {

		bool dbProblemSelected;
		bool udbProblemSelected;
		public UDBCondition (XElement condition) {
			this.dbProblemSelected = isItemSelected(condition, "0");
			this.udbProblemSelected = isItemSelected(condition, "1");
		}
		public bool IsMatch(IEnumerable<XAttribute> attributes, IEnumerable<XElement> elements) {
			// Selecting both kinds, or neither, lets every problem match.
			if (this.dbProblemSelected && this.udbProblemSelected) {
				return true;
			}
			if (!this.dbProblemSelected && !this.udbProblemSelected) {
				return true;
			}
			if (attributes == null) {
				// With no attributes, the problem counts as a non-udb problem.
				return this.dbProblemSelected;
			}
			string udbAttributeValue = attributes.Where(attribute => string.Equals(attribute.Name.ToString(), "udb")).Select(attribute => attribute.Value).FirstOrDefault();
			// Only the exact value "true" marks a udb problem; a missing attribute or any other
			// value counts as non-udb.
			return string.Equals(udbAttributeValue, "true") ? this.udbProblemSelected : this.dbProblemSelected;
		}

		private bool isItemSelected(XElement condition, string id) {
			if (condition == null || string.IsNullOrEmpty(id)) {
				return false;
			}
			var subConditions = condition.Elements();
			if (subConditions == null) {
				return false;
			}
			// Reads the "select" attribute of the first sub-element with this id; with no such
			// sub-element, FirstOrDefault gives false.
			return subConditions.Where(subCondition => string.Equals((string)subCondition.Attribute("id"), id)).Select(subCondition => (bool)subCondition.Attribute("select")).FirstOrDefault();
		}
	}
}

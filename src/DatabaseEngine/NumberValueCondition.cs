/*
 * Chooses how to read a single number entry. Digit forms such as "12", "12B" or "3-5" go to
 * DigitValueCondition, and letter forms such as "a" or "B-D" go to AlphabetValueCondition. Any
 * other text leaves no child, and then IsMatch always returns false.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace Dorlania.CYTETEC.PrintCreator.Search.DatabaseEngine {
    //番号がnumberまたはnumberから始まるデータを検索対象とする。
    class NumberValueCondition : ISearchCondition {
        private ISearchCondition child;

        public NumberValueCondition(string number) {
            if (string.IsNullOrEmpty(number) || number.Equals("-")) {
                return;
            }
            // Digits with an optional letter, optionally followed by a hyphen and a second such
            // value; either side may be empty, as in "-5" or "3-".
            var digitRegex = new Regex(@"^(\d+[A-Za-z]?)?(-(\d+[A-Za-z]?)?)?$");
            if (digitRegex.IsMatch(number)) {
                this.child = new DigitValueCondition(number);
                return;
            }
            // A single letter or a letter range, with both letters in the same case; "a-C" fails
            // both patterns and leaves no child.
            var alphabetRegex = new Regex(@"^([a-z]?(-[a-z]?)?|[A-Z]?(-[A-Z]?)?)$");
            if (alphabetRegex.IsMatch(number)) {
                this.child = new AlphabetValueCondition(number);
                return;
            }
        }

        public bool IsMatch(IEnumerable<XAttribute> attributes, IEnumerable<XElement> elements) {
            if (this.child == null) {
                return false;
            }
            return this.child.IsMatch(attributes, elements);
        }
    }
}

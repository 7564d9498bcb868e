/*
 * Matches elements whose "number" attribute falls within a range parsed from text such as "12",
 * "3-5", "-5" or "7B-". Each value is a run of digits with an optional letter after it, encoded as
 * the number times 100 plus a letter offset. The constructor encodes both bounds this way, and
 * IsMatch encodes each element's attribute the same way and compares it with them. getNumberValue
 * does all the encoding, and it returns a code only after the constructor has set the regex.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace Dorlania.CYTETEC.PrintCreator.Search.DatabaseEngine {
    class DigitValueCondition : ISearchCondition {
        /// <summary>
        /// Inclusive bounds in the encoded form; -1 means no range was parsed.
        /// </summary>
        private int minNumberValue = -1;
        private int maxNumberValue = -1;

        /// <summary>
        /// Set only once the split check passes; while it is null, getNumberValue returns -1 for
        /// any input.
        /// </summary>
        private Regex regexForSearch;

        public DigitValueCondition(string number) {
            // With no parseable range both bounds stay -1, so only numbers ≤ -1 could match, and
            // getNumberValue never returns those (nor any number while the regex is unset).
            if (string.IsNullOrEmpty(number) || number.Equals("-")) {
                return;
            }
            var seps = new char[]{'-'};
            var numbers = number.Split(seps);
            // Text with more than one hyphen, such as "1-2-3", stops here before the regex is set,
            // so the condition matches nothing.
            if (numbers.Length < 1 || numbers.Length > 2) {
                return;
            }
            this.regexForSearch = new Regex(@"^(\d+)([A-Za-z]?)$");
            // An empty lower bound, as in "-5", defaults to "1", which encodes to 100.
            string minNumber = string.IsNullOrEmpty(numbers[0]) ? "1" : numbers[0];
            this.minNumberValue = this.getNumberValue(minNumber);
            // A lower bound that doesn't fit digits plus one optional letter leaves both bounds
            // unusable.
            if (this.minNumberValue < 0) {
                return;
            }
            if (numbers.Length == 2) {
                // An empty upper bound, as in "3-", defaults to "9999", which encodes to 999900
                // before the widening below.
                string maxNumber = string.IsNullOrEmpty(numbers[1]) ? "9999" : numbers[1];
                this.maxNumberValue = this.getNumberValue(maxNumber);
                if (this.maxNumberValue < 0) {
                    // The lower bound is reset so that an unparseable upper bound matches nothing.
                    this.minNumberValue = -1;
                    return;
                }
            } else {
                // A single value is a range of one; for "3" both bounds are 300 before widening.
                this.maxNumberValue = this.minNumberValue;
            }

            // Reversed ranges are swapped: "5B-3" encodes to 502 and 300, which become 300 to 502.
            if (this.minNumberValue > this.maxNumberValue) {
                var num = this.minNumberValue;
                this.minNumberValue = this.maxNumberValue;
                this.maxNumberValue = num;
            }

            // An upper bound with no letter is widened to cover its lettered forms: "3-5" gives
            // 500, raised to 599, so 5A (501) through 5Z (526) match too, and a single "3" matches
            // 300 to 399.
            if (this.maxNumberValue % 100 == 0) {
                this.maxNumberValue += 99;
            }
        }

        public bool IsMatch(IEnumerable<XAttribute> attributes, IEnumerable<XElement> elements) {
            if (elements == null) {
                return false;
            }
            // Keeps elements whose "number" attribute is present and encodes to a value inside the
            // bounds; Any stops at the first one.
            var target = from c in (from element in elements
                                    select new { element, attr = element.Attribute("number") })
                         where c.attr != null && contains(c.attr.Value)
                         select c.element;
            return target.Any();
        }

        private bool contains(string numberStr) {
            if (string.IsNullOrEmpty(numberStr)) {
                return false;
            }
            // The attribute is encoded with the same rules as the bounds, so "12B" becomes 1202
            // before the comparison.
            int number = getNumberValue(numberStr);
            if (number < 0) {
                return false;
            }
            return (this.minNumberValue <= number) && (number <= this.maxNumberValue);
        }

        private int getNumberValue(string numberStr) {
            Match m = this.regexForSearch?.Match(numberStr);
            if (m == null || !m.Success) {
                return -1;
            }
            int number;
            // A digit run too long for int fails here and counts as no match.
            if (!int.TryParse(m.Groups[1].Value, out number)) {
                return -1;
            }
            int letterOffset = 0;
            if (!string.IsNullOrEmpty(m.Groups[2].Value)) {
                // Uppercase A to Z give 1 to 26, while a lowercase letter gives 33 to 58, so "12b"
                // encodes to 1234; both stay under 100 and never reach the next number.
                letterOffset = m.Groups[2].Value[0] - 'A' + 1;
            }
            return (number * 100) + letterOffset;
        }
    }
}

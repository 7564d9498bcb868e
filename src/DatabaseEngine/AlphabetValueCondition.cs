/*
 * Holds an inclusive letter range parsed from a range string and matches when any element's number
 * attribute is a single letter inside it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Dorlania.CYTETEC.PrintCreator.Search.DatabaseEngine {
    /// <summary>
    /// 「a-c」「B」「-C」「A-」のような英字の範囲で、番号が英字１文字の要素を検索します。
    /// 大文字と小文字は区別します。
    /// </summary>
    class AlphabetValueCondition : ISearchCondition {
        private char minValue;
        private char maxValue;

        public AlphabetValueCondition(string number) {
            // 英字を含まない場合は範囲を持たず、何にも一致しない
            if (string.IsNullOrEmpty(number) || !number.Any(char.IsLetter)) {
                // Without a letter, both bounds stay '\0'; every letter is above that, so contains
                // never succeeds.
                return;
            }
            // 省略した下限・上限は、範囲と同じ大文字／小文字の a(A)・z(Z) とする
            char lowest = char.IsUpper(number.First(char.IsLetter)) ? 'A' : 'a';
            var numbers = number.Split('-');
            this.minValue = string.IsNullOrEmpty(numbers[0]) ? lowest : numbers[0][0];
            this.maxValue = this.minValue;
            if (numbers.Length == 2) {
                // lowest + 25 is 'Z' or 'z', so "a-" covers a to z. With more than one '-' the
                // maximum stays equal to the minimum.
                this.maxValue = string.IsNullOrEmpty(numbers[1]) ? (char)(lowest + 25) : numbers[1][0];
            }

            // 逆順の範囲は入れ替える
            if (this.minValue > this.maxValue) {
                var value = this.minValue;
                this.minValue = this.maxValue;
                this.maxValue = value;
            }
        }

        public bool IsMatch(IEnumerable<XAttribute> attributes, IEnumerable<XElement> elements) {
            if (elements == null) {
                return false;
            }
            return elements.Any(element => contains((string)element.Attribute("number")));
        }

        private bool contains(string numberStr) {
            if (numberStr == null || numberStr.Length != 1 || !char.IsLetter(numberStr[0])) {
                return false;
            }
            return (this.minValue <= numberStr[0]) && (numberStr[0] <= this.maxValue);
        }
    }
}

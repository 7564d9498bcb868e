/*
 * Validates the text typed into a problem-number field for WPF binding, treating null or blank
 * input as valid. The text is first passed through
 * GlobalMethod.ConvertProblemNumberStringToHankaku and split on commas. Each comma piece gets a
 * coarse character check, then each space-separated token gets a stricter range pattern, and both
 * failures return the same message.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Globalization;
using System.Windows.Controls;

namespace Dorlania.CYTETEC.PrintCreator.Search {
    class ProblemNumberValidationRule : ValidationRule
    {
        private const string errorMessage = "問題番号には1～9999までの数字またはアルファベットを入力してください。\n複数の番号を入力する場合は 3,5,7 のようにカンマで区切ります。\n範囲を指定する場合は 1-10 のようにハイフンでつなげます。";
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            if (value == null)
            {
                return ValidationResult.ValidResult;
            }
            string text = value.ToString();
            if (string.IsNullOrWhiteSpace(text))
            {
                return ValidationResult.ValidResult;
            }
            string hankakuText = GlobalMethod.ConvertProblemNumberStringToHankaku(text);
            IEnumerable<string> words = hankakuText.Split(',');
            // Empty comma pieces fail here, so "3,,5" or a trailing comma is rejected, as is a
            // piece made only of spaces.
            if (!words.All(word => this.isNumberWord1(word)))
            {
                return new ValidationResult(false, errorMessage);
            }
            // Tokens are the space-separated parts of every comma piece, so "1-10 12" yields
            // "1-10" and "12".
            if (!words.SelectMany(word => word.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries), (word, subWord) => subWord).All(word => this.isNumberWord2(word)))
            {
                return new ValidationResult(false, errorMessage);
            }
            return ValidationResult.ValidResult;
        }

        private bool isNumberWord1(string word)
        {
            if (string.IsNullOrEmpty(word))
                return false;
            return new Regex("^[\\dA-Za-z\\- ]*[\\dA-Za-z\\-]+[\\dA-Za-z\\- ]*$").IsMatch(word);
        }

        private bool isNumberWord2(string word)
        {
            if (string.IsNullOrEmpty(word))
                return false;
            // A bare hyphen must be excluded here because the pattern's optional groups would
            // otherwise match it.
            if (word.Equals("-"))
                return false;
            // Numbers run 1 to 9999 with an optional letter suffix, so "12a-15b" passes while "0"
            // and "10000" fail. Letter ranges keep one case, so "A-C" passes and "a-C" fails.
            return new Regex("^(([1-9]\\d{0,3}[A-Za-z]?)?(-([1-9]\\d{0,3}[A-Za-z]?)?)?|[A-Z]?(-[A-Z]?)?|[a-z]?(-[a-z]?)?)$").IsMatch(word);
        }
    }
}

/*
 * Checks a text input as a comma-separated list in which every piece must match InventoryPattern.
 * With no pattern set, or with a null or blank value, the input always passes.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Controls;

namespace Dorlania.CYTETEC.PrintCreator.Search
{
    internal class InventoryValidationRule : ValidationRule
    {
        public string InventoryPattern { get; set; }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            if (InventoryPattern == null)
            {
                return ValidationResult.ValidResult;
            }
            if (value == null || string.IsNullOrWhiteSpace(value.ToString()))
            {
                return ValidationResult.ValidResult;
            }
            // Pieces are not trimmed, so "1, 3" tests " 3" with its leading space. The pattern is
            // used as given, so unless it has its own anchors, a piece passes when any part of it
            // matches.
            var values = value.ToString().Split(new char[] { ',' });
            var regExp = new Regex(InventoryPattern);
            foreach (var item in values)
            {
                var match = regExp.Match(item);

                // The first piece without a match fails the whole value, with a message describing
                // the expected digit, comma and hyphen-range format.
                if (match == null || match == Match.Empty)
                {
                    return new ValidationResult(false, "問題番号は半角数字で入力してください。\n" +
                                                       "複数の番号を入力する場合は 1,3 のようにカンマで区切ります。\n" +
                                                       "範囲を指定する場合は 1-5 のようにハイフンでつなげます。");
                }
            }
            return ValidationResult.ValidResult;
        }
    }
}

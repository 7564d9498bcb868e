/*
 * Makes text that contains full-width spaces display with half-width spacing, and passes other
 * strings through unchanged.
 */
using System;
using System.Windows.Data;

namespace Dorlania.CYTETEC.PrintCreator.Search
{
    internal class ZenkakuSpaceConverter : IValueConverter
    {
        private const string hankakuSpace = " ";
        private const string doubleHankakuSpace = "  ";
        private const string zenkakuSpace = "　";

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var str = value as string;
            if (!string.IsNullOrEmpty(str) && str.IndexOf(zenkakuSpace) != -1)
            {
                // Full-width spaces count as white space, so text made only of spaces becomes a
                // single half-width space.
                if (string.IsNullOrWhiteSpace(str))
                {
                    return hankakuSpace;
                }

                return str.Replace(zenkakuSpace, doubleHankakuSpace).TrimEnd();
            }

            return str;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}

/*
 * Converts between strings and bools for bindings. Only the exact lowercase string false becomes
 * false, and any other value, such as False or true, becomes true. Converting back writes
 * lowercase true or false.
 */
using System;
using System.Windows.Data;

namespace Dorlania.CYTETEC.PrintCreator.Search
{
    internal class StringToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool result;
            if (value.Equals("false"))
                result = false;
            else
                result = true;

            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var val = (bool)value;
            string str;
            if (val)
                str = "true";
            else
                str = "false";

            return str;
        }
    }
}

/*
 * Multi-value WPF converter that turns a width (first value) and height (second value) into an
 * angle in degrees.
 */
using System;
using System.Windows.Data;
using System.Globalization;

namespace Dorlania.CYTETEC.PrintCreator.Search
{
    /// <summary>
    /// 縦 横 の長さを受け取って 角度 (Degree) を返す
    /// </summary>
    public class WidthAndHaightToAngleConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Any count other than two gives 0 degrees.
            if (values == null || values.Length != 2)
                return 0d;

            // Degree 単位に変換する
            double radian = Math.Atan2((double)values[1], (double)values[0]);
            // The angle is negated: width 100 and height 100 give Atan2 = π/4, which is returned
            // as -45. Both values must be boxed doubles, or the casts throw.
            return -radian * 180 / Math.PI;
        }
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}

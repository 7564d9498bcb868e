/*
 * Turns a ring's diameter and stroke thickness into a dash pattern that draws three quarters of
 * the ring and leaves one quarter open.
 */
using System;
using System.Windows.Data;

namespace Dorlania.CYTETEC.PrintCreator.Search
{
    public class DiameterAndThicknessToStrokeDashArrayConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double diameter, thickness;
            // If fewer than two values arrive, or either value does not parse as a number, a
            // one-element zero pattern is returned.
            if (values.Length < 2 || !double.TryParse(values[0].ToString(), out diameter) || !double.TryParse(values[1].ToString(), out thickness))
            {
                return new System.Windows.Media.DoubleCollection(new double[] { 0d });
            }

            // For example, diameter 20 and thickness 2 give π×18 ≈ 56.55 along the stroke's centre
            // line. That splits into 42.41 / 14.14, which as multiples of the thickness becomes
            // {21.21, 7.07}.
            double circumference = Math.PI * (diameter - thickness);

            double target = circumference * 0.75;
            double other = circumference - target;

            return new System.Windows.Media.DoubleCollection(new double[2] { target / thickness, other / thickness });
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}

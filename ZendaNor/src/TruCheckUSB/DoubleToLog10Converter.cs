using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media.Animation;

namespace TruCheckUSB
{
    /// <summary>
    /// A converter that maps a double value to the Log10 scaled value
    /// </summary>
    public class DoubleToLog10Converter : IValueConverter
    {
        /// <summary>
        /// Value must be a boxed double or the cast throws; zero gives negative infinity and
        /// negatives give NaN, for example 1000.0 gives 3.0.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double d = (double)value;

            return Math.Log10(d);
        }

        /// <summary>
        /// Inverse of Convert, for example 2.0 gives 100.0, so a log-scaled slider can write back a
        /// linear value.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double d = (double)value;

            return Math.Pow(10.0, d);
        }
    }
}

using System;
using System.Windows;
using System.Windows.Data;

namespace TruCheckUSB
{
    /// <summary>
    /// Value converter that reports whether the bound value equals the converter parameter.
    /// </summary>
    public class EqualityToBooleanConverter : IValueConverter
    {
        /// <summary>
        /// Converts a value. 
        /// </summary>
        /// <param name="value">The value produced by the binding source.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // object.Equals treats two nulls as equal and otherwise uses the value's own Equals,
            // so a boxed number and a string never match.
            return object.Equals(value, parameter);
        }

        /// <summary>
        /// Converts a value. 
        /// </summary>
        /// <param name="value">The value that is produced by the binding target.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A value that is not a boxed bool makes this cast throw.
            if ((bool)value)
            {
                // True writes the parameter back to the source.
                return parameter;
            }
            // False has no value to map back to, so it throws instead of returning one.
            throw new Exception("EqualityToBooleanConverter: It's false, I won't bind back.");
        }
    }
}

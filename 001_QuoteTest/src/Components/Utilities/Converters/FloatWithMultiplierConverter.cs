/*
 * Binding converter that scales a double by a factor given as the binding parameter string. It
 * multiplies on the way to the view and divides on the way back, so the two directions undo each
 * other.
 */
using Xamarin.Forms;
using System;
using System.Globalization;

namespace QuoteTest.Components.Utilities.Converters
{
    public class FloatWithMultiplierConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a boxed double; an int or float here fails the unboxing cast.
            double number = (double)value;
            float multiplyNumber = GetFloat((string)parameter, culture);
            return number * multiplyNumber;
        }
        private static float GetFloat(string value, CultureInfo cultureInfo)
        {
            // The culture argument is ignored and the parameter is parsed with invariant culture,
            // so "0.5" reads as one half on any device locale.
            return float.Parse(value, CultureInfo.InvariantCulture);
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double number = (double)value;
            float multiplyNumber = GetFloat((string)parameter, culture);
            return number / multiplyNumber;
        }
    }
}

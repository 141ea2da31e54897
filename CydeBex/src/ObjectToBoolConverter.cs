/*
 * Yields true when the bound object is non-null. The "invert" parameter reverses this.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace CydeBex
{
    public class ObjectToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var invert = false;
            // Any parameter other than "invert" (any case), including null, leaves the test
            // uninverted.
            if (parameter?.ToString()?.Equals("invert", StringComparison.OrdinalIgnoreCase) ?? false) invert = true;
            return invert ? value == null : value != null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}

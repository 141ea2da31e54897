/*
 * Maps a bound sanitizer value to its display name. It parses the value's text as a SanitizerType
 * and then finds the matching entry in the sanitizer type list.
 */
using System;
using Xamarin.Forms;
using System.Linq;
using System.Globalization;
using PoolMath;

namespace CydeBex
{
    public class SanitizerTypeToStringConverter : IValueConverter
    {
        public SanitizerTypeToStringConverter()
        {
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            SanitizerType type;
            // Text that does not parse, or an enum value with no matching entry, gives an empty
            // string.
            if (Enum.TryParse(value.ToString(), out type))
            {
                return PoolMath.ChemicalTypes.SanitizerTypes.FirstOrDefault(t => t.Value == type)?.Name ?? string.Empty;
            }
            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is bool)
            {
                return !((bool)value);
            }
            return false;
        }
    }
}

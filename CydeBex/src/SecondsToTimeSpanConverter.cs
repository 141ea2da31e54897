using System;
using System.Linq;
using System.Globalization;
using Xamarin.Forms;
using Humanizer;
using PoolMath;

namespace CydeBex
{
    public class SecondsToTimeSpanConverter : IValueConverter
    {
        public SecondsToTimeSpanConverter()
        {
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var sec = 0.0;

            if (value == null)
            {
                return string.Empty;
            }

            var str = value.ToString();
            var lastChar = str.LastOrDefault();
            // Text ending in a digit is returned unchanged, so text already shown as a number is
            // not converted; a numeric seconds value is.
            if (value is string && lastChar >= '0' && lastChar <= '9')
            {
                // Is a number so just return
                return str;
            }

            if (Double.TryParse(value.ToString(), out sec))
            {
                // Shows only the two largest units, so 3700 seconds becomes "1 hour, 1 minute".
                return TimeSpan.FromSeconds(sec).Humanize(2);
            }
            else
            {
                return string.Empty;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null) return null;
            var ts = TimeSpanDehumanizer.Dehumanize(value.ToString());
            // A zero duration counts as no value and clears the bound field.
            if (ts == TimeSpan.Zero)
            {
                return null;
            }
            else
            {
                // Fractional seconds are dropped by the cast to long.
                return (long)ts.TotalSeconds;
            }
        }
    }
}

/*
 * Shows a timestamp as human-readable text relative to now. A date on today's local calendar day
 * becomes "Today". Other dates are humanized and then title-cased, or fully upper-cased when the
 * parameter is "Upper". A static extension reuses one converter instance so that DateTimeOffset
 * values get the same wording.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using Humanizer;

namespace CydeBex
{
    public class TimestampToHumanConverter : IValueConverter
    {
        public TimestampToHumanConverter()
        {
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null) return null;

            var upper = parameter != null && parameter.ToString().Equals("Upper", StringComparison.OrdinalIgnoreCase);
            if (value is DateTime)
            {
                var dt = (DateTime)value;
                // A UTC or unspecified DateTime is shifted to local time. A DateTime already
                // marked local is left as it is.
                var local = dt.ToLocalTime();
                var now = DateTime.Now;
                // Today is decided by matching local year, month and day, not by whether the time
                // is within 24 hours.
                if (local.Year == now.Year && local.Month == now.Month && local.Day == now.Day)
                {
                    return upper ? "TODAY" : "Today";
                }
                else
                {
                    if (upper)
                    {
                        // Humanize(false) treats the date as local, which matches the conversion
                        // just done.
                        return dt.ToLocalTime().Humanize(false).ToUpperInvariant();
                    }
                    else
                    {
                        return ToTitlecase(dt.ToLocalTime().Humanize(false));
                    }
                }
            }
            return null;
        }

        private static string ToTitlecase(string text)
        {
            return CultureInfo.InvariantCulture.TextInfo.ToTitleCase(text);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public static class DateTimeOffsetHumanExtensions
    {
        /// <summary>
        /// Created lazily on first call and then shared by all later calls. UtcDateTime gives a
        /// UTC-kind DateTime, so the converter's ToLocalTime shifts it correctly.
        /// </summary>
        static TimestampToHumanConverter timestampToHumanConverter;
        public static string HumanizeWithConverter(this DateTimeOffset dto)
        {
            if (timestampToHumanConverter == null)
            {
                timestampToHumanConverter = new TimestampToHumanConverter();
            }
            return (string)timestampToHumanConverter.Convert(dto.UtcDateTime, typeof(string), null, System.Globalization.CultureInfo.CurrentUICulture);
        }
    }
}

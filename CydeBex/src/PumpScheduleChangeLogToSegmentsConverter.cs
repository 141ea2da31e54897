/*
 * Gives the pump schedule segments that a change log represents, as an array for list binding.
 */
using System;
using System.Globalization;
using PoolMath.Data;
using Xamarin.Forms;

namespace CydeBex
{
    class PumpScheduleChangeLogToSegmentsConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var log = value as PumpScheduleChangeLog;
            if (log == null)
            {
                return null;
            }
            // An override log contributes just its single override segment. Otherwise the log
            // contributes every segment of its daily schedule.
            if (log.IsOverride)
            {
                return new PumpScheduleSegment[] { log.OverrideSegment };
            }
            else
            {
                return log.DailySchedule.Segments.ToArray();
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}

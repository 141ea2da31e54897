/*
 * Decides whether a maintenance log has anything to show in one of two timeline sections, picked
 * by the converter parameter.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using PoolMath.Data;

namespace CydeBex
{
    public class MaintLogToTimelineVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var log = value as MaintenanceLog;
            if (log != null)
            {
                // "action" (any case) checks the four action flags. Any other parameter falls
                // through to the reading checks below.
                if (parameter.ToString().Equals("action", StringComparison.OrdinalIgnoreCase))
                {
                    return log.Vacuumed || log.CleanedFilter || log.Brushed || log.Backwashed;
                }
                {
                    // Shows the readings section when at least one of the five readings has a
                    // value.
                    return log.Pressure.HasValue || log.SWGCellPercent.HasValue || log.WaterTemp.HasValue || log.FlowRate.HasValue || log.PumpRunTime.HasValue;
                }
            }
            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}

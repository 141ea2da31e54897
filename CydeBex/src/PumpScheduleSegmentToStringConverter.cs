/*
 * Formats one pump schedule segment as multi-line text. The first line is the start and end times,
 * the next is the speed in rpm, and optional lines follow for heat, SWG and FC. Figures that
 * depend on the current pool come from a PumpScheduleSegmentViewModel.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using PoolMath;
using PoolMath.Data;

namespace CydeBex
{
    public class PumpScheduleSegmentToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var segment = value as PumpScheduleSegment;
            if (segment != null)
            {
                // The view model is built against the current pool so that heat temperature, its
                // unit text and FC ppm can be read from it below.
                var vm = new PumpScheduleSegmentViewModel(segment,
                    DataClient.Instance.CurrentPool);
                Color color = StyleHelper.GetColor("PrimaryTextColor");
                var formatted = FormattedTextBuilder.Create(
                    SpanBuilder.Create(GetTsText(segment.StartTime), color, true, NamedSize.Body),
                    SpanBuilder.Create(" • ", size: NamedSize.Body),
                    SpanBuilder.Create(GetTsText(segment.EndTime), color, true, NamedSize.Body),
                    SpanBuilder.Create("\r\n"),
                    SpanBuilder.Create($"{segment.Speed} rpm", size: NamedSize.Body)
                );
                // The heat temperature is added only when the segment heats and a temperature is
                // available. It is rounded with "0", so 84.6 shows as 85.
                if (segment.Heat && vm.HeatTemp.HasValue)
                {
                    formatted.Spans.Add(SpanBuilder.Create($"  🌡{vm.HeatTemp.Value.ToString("0")}{vm.HeatTempUnitText}"));
                };
                // The SWG line appears only for saltwater pools. The FC estimate is appended only
                // when the view model has one.
                if ( segment.SwgPercent.HasValue && DataClient.Instance.CurrentPool.ChemistryType == PoolChemistryType.Saltwater)
                {
                    formatted.Spans.Add(SpanBuilder.Create("\r\n"));
                    formatted.Spans.Add(SpanBuilder.Create($"SWG {segment.SwgPercent.Value.ToString("0")}%", size: NamedSize.Body));
                    if (vm.FcPpm.HasValue)
                    {
                        var fcColor = StyleHelper.GetColorForLevelType(PoolMath.ChemicalLevelType.FreeChlorine);
                        formatted.Spans.Add(SpanBuilder.Create($"   {vm.FcPpm.Value.ToString("0.0")} ppm FC", fcColor, size: NamedSize.Body));
                    }
                }
                return formatted;
            }
            return null;
        }

        private string GetTsText(TimeSpan ts)
        {
            // Hours come from TotalHours, so 13:05 gives hour 13 and "1:05 pm", while 12:30 stays
            // "12:30 pm". The "mm" format pads minutes to two digits.
            var hour = (int)Math.Floor(ts.TotalHours);
            if (hour >= 12)
            {
                return $"{(hour > 12 ? hour - 12 : hour)}:{ts.ToString(@"mm")} pm";
            }
            return $"{hour}:{ts.ToString(@"mm")} am";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new System.NotImplementedException();
        }
    }
}

/*
 * Turns a cost log entry into formatted text for a label: the amount in bold green, or "Expense"
 * when no amount is set, then " on ", then the cost type's name in bold. A bleach percentage or a
 * description may follow. The cost type is looked up by id in the data client's cost types. Each
 * span uses the platform's Body label size.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using PoolMath.Data;

namespace CydeBex
{
    public class CostLogToFormattedTextConverter : IValueConverter
    {
        /// <summary>
        /// Cached Body font size. It is read once, on first use, and then reused for every span of
        /// every conversion.
        /// </summary>
        double? fontSize;
        double ThisFontSize
        {
            get
            {
                if (!fontSize.HasValue)
                {
                    fontSize = Device.GetNamedSize(NamedSize.Body, typeof(Label));
                }
                return fontSize.Value;
            }
        }
        
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var fs = new FormattedString();
            var log = value as CostLog;
            if (log != null)
            {
                // A log with no type id is looked up with an empty id. A type that is not found
                // leaves the name span empty.
                var type = Costs.GetType(DataClient.Instance.CostTypes, log?.CostTypeId ?? string.Empty);
                var category = Costs.GetCategory(type?.Category ?? CostTypeCategory.OTHER);
                
                var extra = string.Empty;
                // Only "fc-bleach" entries with a percentage get the extra text. For example, 8.25
                // becomes " • 8.25%" and 10 becomes " • 10%", because "0.##" drops trailing zeros.
                if ((type?.Id ?? string.Empty) == "fc-bleach" && log.BleachPercent.HasValue)
                {
                    extra += $" • {log.BleachPercent.Value.ToString("0.##")}%";
                }

                // "C" formats with the current culture's currency settings, not with the
                // converter's culture argument.
                fs.Spans.Add(new Span()
                {
                    Text = log.Cost.HasValue ? log.Cost.Value.ToString("C") : "Expense",
                    FontAttributes = FontAttributes.Bold,
                    TextColor = StyleHelper.CostGreenColor,
                    FontSize = ThisFontSize,
                });
                fs.Spans.Add(new Span()
                {
                    Text = " on ",
                    FontSize = ThisFontSize
                });
                fs.Spans.Add(new Span()
                {
                    Text = type?.Name ?? string.Empty,
                    FontAttributes = FontAttributes.Bold,
                    FontSize = ThisFontSize
                });
                if (!string.IsNullOrEmpty(extra))
                {
                    fs.Spans.Add(new Span()
                    {
                        Text = extra,
                        FontSize = ThisFontSize
                    });                    
                }
                // Only the "misc" type shows its free-text description, and only when that
                // description is non-empty.
                if ((type?.Id ?? string.Empty) == "misc" && !string.IsNullOrEmpty(log.Description))
                {
                    fs.Spans.Add(new Span()
                    {
                        Text = $" • {log.Description}",
                        FontSize = ThisFontSize
                    });
                }
            }
            // Input that is not a CostLog yields an empty FormattedString rather than null.
            return fs;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}

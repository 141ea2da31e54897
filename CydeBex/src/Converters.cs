/*
 * Xamarin.Forms value converters that turn model values into layout sizes, opacity, colours and
 * display text for bindings. The values they handle include bools, nullable numbers, UTC
 * timestamps, maintenance logs and chemical logs. Each conversion depends only on its value and
 * parameter, except the temperature converter, which also reads the saved unit preference and
 * DataClient's current pool. The inverted-bool, nullable-bool, nullable-int and UTC converters can
 * write back; the others throw NotImplementedException from ConvertBack. The static Converters
 * class keeps one instance each of four converters for pages that bind in code.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using PoolMath;
using PoolMath.Data;
using Xamarin.Forms;

namespace CydeBex {
    /// <summary>
    /// Hides a grid row or column when its bound flag is false; otherwise the parameter chooses the
    /// size.
    /// </summary>
    public class BoolToGridLengthConverter : IValueConverter {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            // Only a real false collapses; null or a non-bool value falls through to the parameter
            // rules, the same as true.
            if (value is bool b && !b) {
                return new GridLength(0);
            }

            // The word "auto" matches in any case, so "Auto" and "AUTO" both give an auto-sized
            // row.
            if (parameter?.ToString()?.Equals("auto", StringComparison.OrdinalIgnoreCase) == true) {
                return GridLength.Auto;
            }

            double length = -1;

            // The parameter is parsed with the thread's current culture, not the binding culture,
            // so "40" gives 40 absolute units, and "12.5" parses only where "." is the decimal
            // separator.
            if (parameter != null && double.TryParse(parameter.ToString(), out length)) {
                return new GridLength(length, GridUnitType.Absolute);
            }

            // With no parameter, or one that is neither "auto" nor a number, the row takes one
            // star.
            return new GridLength(1, GridUnitType.Star);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Dims whatever the flag marks: false is fully opaque, while true, null or any non-bool value
    /// gives 0.3.
    /// </summary>
    public class BoolToOpacityConverter : IValueConverter {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            if (value is bool b && !b) {
                return 1d;
            } else {
                return 0.3;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Shared converter instances for pages that build their bindings in code.
    /// </summary>
    public static class Converters {
        public static readonly IValueConverter TimestampToHumanConverter = new CydeBex.TimestampToHumanConverter();
        public static readonly IValueConverter TimestampToActualConverter = new CydeBex.TimestampToActualConverter();
        public static readonly IValueConverter CostLogToFormattedTextConverter = new CydeBex.CostLogToFormattedTextConverter();
        public static readonly IValueConverter ChemicalLogToFormattedTextConverter = new CydeBex.ChemicalLogToFormattedTextConverter();
    }

    public class InvertedBoolConverter : IValueConverter {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            // Anything other than a true bool gives true, so null shows as true; ConvertBack uses
            // the same rule, so a round trip returns the original flag.
            return !(value is bool b && b);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            return !(value is bool b && b);
        }
    }

    public class NullableBoolToBoolConverter : IValueConverter {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            // A null reads as false.
            return value is bool b && b;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            // The control's value goes back unchanged, so a null source comes back as a real bool
            // once the control is toggled.
            return value;
        }
    }

    /// <summary>
    /// An int? shown in an entry: empty text is null, text that isn't a whole number is null too.
    /// </summary>
    public class NullableIntConverter : IValueConverter {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            // A null shows as an empty entry; 5 shows as "5".
            return value?.ToString() ?? string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            // NumberStyles.Integer allows surrounding spaces and a leading sign, so " -3 " gives
            // -3. Empty text, "1.5" and numbers too large for an int fail the parse and give null.
            if (int.TryParse(value?.ToString(), NumberStyles.Integer, culture, out int result)) {
                return result;
            }
            return null;
        }
    }

    /// <summary>
    /// Logs keep UTC; pickers show local time.
    /// </summary>
    public class UtcToLocalDateTimeConverter : IValueConverter {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            // Non-DateTime values pass through. A DateTime whose Kind is Unspecified is treated as
            // UTC by ToLocalTime, and as local by ToUniversalTime in ConvertBack.
            return value is DateTime dt ? dt.ToLocalTime() : value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            return value is DateTime dt ? dt.ToUniversalTime() : value;
        }
    }

    /// <summary>
    /// The local date and time of a UTC timestamp in the short culture format.
    /// </summary>
    public class TimestampToActualConverter : IValueConverter {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            // The "g" format is the binding culture's short date plus short time. Any value that
            // isn't a DateTime, null included, gives null.
            return value is DateTime dt ? dt.ToLocalTime().ToString("g", culture) : null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// The chores a maintenance log records, comma separated.
    /// </summary>
    public class MaintenanceLogToStringConverter : IValueConverter {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            if (!(value is MaintenanceLog log)) {
                return null;
            }

            var done = new List<string>();
            if (log.Backwashed) done.Add("Backwashed");
            if (log.Brushed) done.Add("Brushed");
            if (log.CleanedFilter) done.Add("Cleaned Filter");
            if (log.Vacuumed) done.Add("Vacuumed");
            if (log.Opened) done.Add("Opened");
            if (log.Closed) done.Add("Closed");
            // The chores always appear in this fixed order. A log marked Brushed and Vacuumed
            // gives "Brushed, Vacuumed"; a log with no chores gives an empty string.
            return string.Join(", ", done);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// A reading's background: the parameter colour (Accent without one) when there is a value,
    /// transparent when there is none.
    /// </summary>
    public class NullableDoubleToBgColorConverter : IValueConverter {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            if (value == null) {
                return Color.Transparent;
            }
            // Any non-null value, zero included, is coloured. The parameter counts only when it is
            // a Color object; a string parameter falls back to Accent.
            return parameter is Color color ? color : StyleHelper.Accent;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// A reading as a log shows it, in the parameter's format ("0.##" without one); "-" when
    /// there is no value.
    /// </summary>
    public class NullableDoubleToLogViewConverter : IValueConverter {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            if (!(value is double d)) {
                // Null, or any value that isn't a double, shows "-". With no format, 7.456 shows
                // "7.46" and 7.0 shows "7", using the binding culture's decimal separator.
                return "-";
            }
            return d.ToString(parameter as string ?? "0.##", culture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// A row or column collapses when there is no value, else takes one star.
    /// </summary>
    public class NullableDoubleToGridLengthConverter : IValueConverter {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            // Zero counts as a value, so a reading of 0 still gets its star-sized row.
            return value == null ? new GridLength(0) : new GridLength(1, GridUnitType.Star);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// A water temperature in the unit the user last chose, else the pool's: "78°F", "26°C".
    /// </summary>
    public class NullableDoubleToTemperatureConverter : IValueConverter {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            if (!(value is double d)) {
                return string.Empty;
            }
            var pool = DataClient.Instance?.CurrentPool;
            // The unit comes from the saved water-temperature preference first. After that it uses
            // the pool's water-temperature default, then the pool's general units, and finally US
            // when there is no pool.
            var units = SimplePreference.GetWaterTempUnit() ?? pool?.WaterTempUnitDefault ?? pool?.Units ?? Units.US;
            // The number itself isn't converted; only the suffix follows the unit. It is rounded
            // to whole degrees, so 78.6 shows "79°F", and every unit other than Metric gets °F.
            return d.ToString("0", culture) + (units == Units.Metric ? "°C" : "°F");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            throw new NotImplementedException();
        }
    }

    public class NullableIntToPercentConverter : IValueConverter {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            // The value's own ToString is used, so 45 gives "45%".
            return value == null ? string.Empty : value + "%";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// A number in the format the parameter gives ("0.##" without one).
    /// </summary>
    public class DoubleToStringFormatConverter : IValueConverter {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            // Non-double values use their own ToString, and null stays null.
            return value is double d ? d.ToString(parameter as string ?? "0.##", culture) : value?.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Renders a ChemicalLog as one line of spans: amount and unit, the chemical's name in its
    /// colour, then the product's strength where it has one.
    /// </summary>
    public class ChemicalLogToFormattedTextConverter : IValueConverter {
        /// <summary>
        /// A value that isn't a ChemicalLog gives an empty FormattedString, so the label shows
        /// nothing.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            var fs = new FormattedString();
            if (value is ChemicalLog log) {
                var fontSize = Device.GetNamedSize(NamedSize.Body, typeof(Label));
                // An SWG run is logged in gpd with its Amount in ppm FC.
                var unit = log.Unit == UnitOfMeasurement.gpd ? "ppm FC" : Array.Find(ChemicalTypes.UnitsOfMeasurement, u => u.Value == log.Unit)?.Abbreviation;
                var chemical = log.Chemical.HasValue ? ChemicalTypes.GetChemicalAdditionType(log.Chemical.Value) : null;

                // A missing amount shows "?". Amount 2.5 in gallons reads "2.5 gal". This format
                // uses the thread culture, not the binding culture.
                fs.Spans.Add(new Span {
                    Text = $"{log.Amount?.ToString("0.##") ?? "?"} {unit}",
                    FontAttributes = FontAttributes.Bold,
                    FontSize = fontSize
                });
                fs.Spans.Add(new Span {
                    Text = " of ",
                    FontSize = fontSize
                });
                var name = new Span {
                    Text = chemical?.Name ?? "Chemical",
                    FontAttributes = FontAttributes.Bold,
                    FontSize = fontSize
                };
                if (log.Chemical.HasValue) {
                    // The colour is bound by resource key rather than copied, so it follows later
                    // changes to the resource dictionary.
                    name.SetDynamicResource(Span.TextColorProperty, StyleHelper.ColorForChemicalType(log.Chemical.Value));
                }
                fs.Spans.Add(name);
                // A 12.5 percent product appends " • 12.5%"; products without a strength end at
                // their name.
                if (log.Percent.HasValue) {
                    fs.Spans.Add(new Span {
                        Text = $" • {log.Percent.Value.ToString("0.##")}%",
                        FontSize = fontSize
                    });
                }
            }
            return fs;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            throw new NotImplementedException();
        }
    }
}

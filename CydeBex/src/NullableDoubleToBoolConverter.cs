/*
 * Reports whether a numeric binding value is present, so dependent UI can be shown only when a
 * number exists.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using PoolMath;

namespace CydeBex
{
    public class NullableDoubleToBoolConverter : IValueConverter
    {
        public NullableDoubleToBoolConverter()
        {
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A bool parameter of false forces false whatever the value is. A true parameter, or
            // any non-bool parameter, has no effect.
            if (parameter != null && parameter is bool)
            {
                var check = (bool)parameter;
                System.Console.WriteLine($"NullableDoubleToBoolConverter: parameter is bool: {check}");
                if (!check)
                {
                    return false;
                }
            }
            // A null nullable boxes to null, and null fails every type test here. Such a value
            // therefore ends at the final false.
            if (value is double?)
            {
                return (value as double?).HasValue;
            }
            else if (value is Double)
            {
                return true;
            }
            else if (value is int?)
            {
                return (value as int?).HasValue;
            }
            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}

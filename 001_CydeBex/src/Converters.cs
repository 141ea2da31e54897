using System;
using System.Globalization;
using Xamarin.Forms;

namespace CydeBex {
    public class BoolToGridLengthConverter : IValueConverter {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            // Only an actual false collapses the column; true, null or non-bool values fall
            // through to the parameter.
            if (value is bool b && !b) {
                return new GridLength(0);
            }

            if (parameter?.ToString()?.Equals("auto", StringComparison.OrdinalIgnoreCase) == true) {
                return GridLength.Auto;
            }

            double percentage = -1;

            // The parameter is parsed with the thread's current culture, not the culture argument.
            if (parameter != null && double.TryParse(parameter.ToString(), out percentage)) {
                return new GridLength(percentage, GridUnitType.Absolute);
            }

            return new GridLength(1, GridUnitType.Star);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            throw new NotImplementedException();
        }
    }

    public class BoolToOpacityConverter : IValueConverter {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            // Only false gives full opacity; true, null and non-bool values dim to 0.3.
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
}

/*
 * Gives a pool the selected menu background when it is the data client's current pool, and
 * transparent otherwise.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using Microsoft.AppCenter.Analytics;
using PoolMath.Data;

namespace CydeBex
{
    public class PoolToSelectedColorConverter : IValueConverter
    {
        public PoolToSelectedColorConverter()
        {
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null) return Color.Transparent;
            var pool = value as Pool;
            if (value == null) return Color.Transparent;

            var currentPoolId = DataClient.Instance?.CurrentPool?.Id;
            // Ids are compared with ordinal, case-sensitive Equals. A missing pool id, a missing
            // current pool, or a non-Pool value all give transparent.
            if (string.IsNullOrEmpty(pool?.Id) || string.IsNullOrEmpty(currentPoolId) ||
                !pool.Id.Equals(currentPoolId))
                return Color.Transparent;
            return StyleHelper.SelectedMenuItemBgColor;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}

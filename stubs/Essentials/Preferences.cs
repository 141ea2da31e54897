// The stand-in device's Essentials: Preferences, kept in the device folder's preferences file
// (StandInDevice.Preferences), so they persist between app starts. Numbers are stored as
// invariant text; a stored value that does not read as the asked type gives the default.
using System.Globalization;
using AndroidHost;

namespace Xamarin.Essentials
{
    public static class Preferences
    {
        public static string Get(string key, string defaultValue)
        {
            return StandInDevice.Preferences.Get(key) ?? defaultValue;
        }

        public static int Get(string key, int defaultValue)
        {
            var text = StandInDevice.Preferences.Get(key);
            return text != null && int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out var value) ? value : defaultValue;
        }

        public static double Get(string key, double defaultValue)
        {
            var text = StandInDevice.Preferences.Get(key);
            return text != null && double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var value) ? value : defaultValue;
        }

        /// <summary>
        /// A null value removes the key, as on Android.
        /// </summary>
        public static void Set(string key, string value)
        {
            StandInDevice.Preferences.Set(key, value);
        }

        public static void Set(string key, int value)
        {
            StandInDevice.Preferences.Set(key, value.ToString(CultureInfo.InvariantCulture));
        }

        public static void Set(string key, double value)
        {
            StandInDevice.Preferences.Set(key, value.ToString("R", CultureInfo.InvariantCulture));
        }
    }
}

/*
 * Reads and writes string, double and int settings by key, passing each call straight to
 * Xamarin.Essentials Preferences; the assembly attribute registers it with the Xamarin.Forms
 * DependencyService.
 */
using Xamarin.Essentials;

[assembly: Xamarin.Forms.Dependency(typeof(CydeBex.Services.DefaultPreferenceProvider))]
namespace CydeBex.Services
{
    /// <summary>
    /// Thin wrapper over Xamarin.Essentials Preferences for string, double and int values.
    /// </summary>
    public class DefaultPreferenceProvider: IPreferenceProvider
    {
        public string Get(string key, string defaultValue)
        {
            // Preferences returns defaultValue when nothing is stored under key.
            return Preferences.Get(key, defaultValue);
        }

        public void Set(string key, string value)
        {
            Preferences.Set(key, value);
        }

        /// <summary>
        /// The overload is chosen by the type of defaultValue, so passing 0 rather than 0.0 calls
        /// the int version.
        /// </summary>
        public double Get(string key, double defaultValue)
        {
            return Preferences.Get(key, defaultValue);
        }

        public void Set(string key, double value)
        {
            Preferences.Set(key, value);
        }

        public int Get(string key, int defaultValue)
        {
            return Preferences.Get(key, defaultValue);
        }

        public void Set(string key, int value)
        {
            Preferences.Set(key, value);
        }
    }
}

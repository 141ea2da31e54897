/*
 * Fetches an app-wide resource by key and casts it to Color.
 */
using Xamarin.Forms;

namespace CydeBex
{
    public static class ResourceService
    {
        public static Color GetAppResourceColor(string key)
        {
            return (Color)Application.Current.Resources[key];
        }

    }
}

/*
 * Opens web pages in the Xamarin.Essentials in-app browser with white controls and a blue toolbar,
 * presented as a form sheet. The string overload parses the URL into a Uri, which throws on a
 * malformed string, then delegates to the Uri overload.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

[assembly: Dependency(typeof(CydeBex.Services.DefaultWebNavigationService))]
namespace CydeBex.Services
{
    public class DefaultWebNavigationService : IWebNavigationService
{
    public Task Navigate(Uri uri)
    {
        return Browser.OpenAsync(uri, new BrowserLaunchOptions() {
            PreferredControlColor = Color.White,
            PreferredToolbarColor = StyleHelper.TfpBlue,
            Flags = BrowserLaunchFlags.PresentAsFormSheet
        });
    }

    public Task Navigate(string url)
    {
        return this.Navigate(new Uri(url));
    }
}
}

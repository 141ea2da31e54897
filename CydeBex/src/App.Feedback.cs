/*
 * Provides the app's UI feedback helpers: recoloring a navigation bar from a style resource key,
 * with an optional 250 ms color animation; alert and confirm dialogs that run on the main thread
 * and fill in localized default button labels; a short shake animation of the current main page;
 * and device vibration. The dialog methods are instance methods and show on MainPage, so that page
 * must already be set when they are called.
 */
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CydeBex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Application
    {
        #region Theme Switching - Now in ResourceLoader

        public static void SetNavigationBarBackground(NavigationPage details, string accentColorResourceKey, bool animate)
        {
            // The color is looked up by resource key each call, so a theme change made before the
            // call is picked up.
            var color = StyleHelper.GetColor(accentColorResourceKey);
            Console.WriteLine($"SetNavigationBarBackground: {accentColorResourceKey} ({color.ToHex()}) ({animate}) from {details.BarBackgroundColor.ToHex()}");

            if (animate)
            {
                Console.WriteLine($"  Animating");
                // The task that ColorTo returns is not awaited, so the method returns at once; the
                // next line sets the target color directly so the property already holds it.
                details.ColorTo(details.BarBackgroundColor, color, c => details.BarBackgroundColor = c, 250);
                details.BarBackgroundColor = color;
            }
            else
            {
                Console.WriteLine($"  Not animating");
                details.BarBackgroundColor = color;
            }
        }

        #endregion Theme Switching

        #region Popup Dialogs - Now in ResourceLoader

        public Task ShowDialog(string title, string body, string button)
        {
            // DisplayAlert has to run on the UI thread, so this can be called from any thread. A
            // null button falls back to a localized default, but title and body are passed as given.
            return Device.InvokeOnMainThreadAsync(async () =>
            {
                await MainPage.DisplayAlert(title,
                        body, button ?? LocalizedStrings.Instance.Ok);
            });
        }

        /// <summary>
        /// result stays false until the dialog's answer is written inside the main-thread lambda;
        /// awaiting InvokeOnMainThreadAsync ensures it is set before being returned.
        /// </summary>
        public async Task<bool> ShowConfirm(string title, string body, string accept = null, string reject = null)
        {
            bool result = false;

            await Device.InvokeOnMainThreadAsync(async () =>
            {
                result = await MainPage.DisplayAlert(title, body, accept ?? LocalizedStrings.Instance.Yes,
                    reject ?? LocalizedStrings.Instance.Cancel);
            });

            return result;
        }

        #endregion Popup Dialogs

        #region Shaking, Vibration, and Visual Feedback

        /// <summary>
        /// Because this is async void, callers cannot await it. Each of the four steps runs 100 ms,
        /// about 400 ms in all: left 10 px at -1 degree, right 10 px at +1, left again, then back
        /// to origin.
        /// </summary>
        public static async void Shake()
        {
            var page = Application.Current.MainPage;

            await Task.WhenAll<bool>(new Task<bool>[]
                {
                    page.TranslateTo(-10, 0, 100),
                    page.RotateTo(-1, 100)
                });

            await Task.WhenAll<bool>(new Task<bool>[]
                {
                    page.TranslateTo(10, 0, 100),
                    page.RotateTo(1, 100)
                });

            await Task.WhenAll<bool>(new Task<bool>[]
                {
                    page.TranslateTo(-10, 0, 100),
                    page.RotateTo(-1, 100)
                });

            // This last step returns the page to its origin, so the page is not left offset or
            // tilted.
            await Task.WhenAll<bool>(new Task<bool>[]
                {
                    page.TranslateTo(0, 0, 100),
                    page.RotateTo(0, 100)
                });
        }

        /// <summary>
        /// The integer is taken as milliseconds, so Vibrate(500) requests a half-second vibration.
        /// </summary>
        public static void Vibrate(int milliseconds)
        {
            Vibration.Vibrate(TimeSpan.FromMilliseconds(milliseconds));
        }

        #endregion Shaking, Vibration, and Visual Feedback
    }
}

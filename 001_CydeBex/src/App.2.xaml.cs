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
    [XamlCompilation(XamlCompilationOptions.Skip)]
    public partial class App : Application
    {
        #region Startup Events

        public App()
        {
            // Start loading AppSettings
            AppSettings.Init();

            // The RoundGauge style read below comes from the XAML resources, so this call must run
            // before that lookup.
            InitializeComponent();

            ResourceLoader.SetDefaultResources(this.Resources);

            // The indexer throws if RoundGauge is missing, and the next line fails if the entry is
            // not a Style.
            var roundGauge = this.Resources["RoundGauge"] as Style;
            // These setters make every gauge that uses RoundGauge take the regular font for all of
            // its text parts.
            roundGauge.Setters.Add(new Setter { Property = Gauge.LabelFontFamilyProperty, Value = ResourceFont.Regular });
            roundGauge.Setters.Add(new Setter { Property = Gauge.ValueFontFamilyProperty, Value = ResourceFont.Regular });
            roundGauge.Setters.Add(new Setter { Property = Gauge.UnitsFontFamilyProperty, Value = ResourceFont.Regular });
            roundGauge.Setters.Add(new Setter { Property = Gauge.NumericOptionsFontFamilyProperty, Value = ResourceFont.Regular });
            roundGauge.Setters.Add(new Setter { Property = Gauge.RangeLabelFontFamilyProperty, Value = ResourceFont.Regular });
        }

        protected override void OnStart()
        {
            base.OnStart();

            EventService.Log("Main Start");

            // Calling WaitForChangeAppTheme is what gives us the dark/light/OS theme switcher in the app
            ResourceLoader.WaitForChangeAppTheme();

            // Handle when your app starts
            AppCenter
                .Start("APPCENTER_APP_SECRET", typeof(Microsoft.AppCenter.Analytics.Analytics), typeof(Microsoft.AppCenter.Crashes.Crashes));
        }

        protected override void OnResume()
        {
            base.OnResume();
            // The theme is checked again on resume, so a system theme change made while the app
            // was in the background is picked up.
            ResourceLoader.WaitForChangeAppTheme();
        }

        #endregion Startup Events

        #region Theme Switching - Now in ResourceLoader

        /// <summary>
        /// Only TabView and MenuPage main pages get their bar recoloured; any other main page keeps
        /// its current bar colours.
        /// </summary>
        public static void SetTheme(int appTheme)
        {
            var app = Application.Current;
            var presentationMode = StyleHelper.SetTheme(app, appTheme);

            if (app.MainPage is TabView)
                SetNavigationBarBackground(app.MainPage as TabView, presentationMode, false);
            
            if (app.MainPage is MenuPage)
                SetNavigationBarBackground((app.MainPage as MenuPage).Detail as NavigationPage, presentationMode, false);
        }

        /// <summary>
        /// mode is a key prefix; for example "Dark" reads "Dark.PageHighlight" and
        /// "Dark.BackgroundAlt".
        /// </summary>
        public static void SetNavigationBarBackground(TabView page, string mode, bool animate)
        {
            var currentColor = StyleHelper.GetColor($"{mode}.PageHighlight");
            var newColor = StyleHelper.GetColor($"{mode}.BackgroundAlt");

            if (animate)
            {
                // When animating, the title and bar start at the highlight colour and fade to
                // BackgroundAlt over 250 ms, while the icons and selected tab switch at once.
                page.TitleColor = currentColor;
                page.BarBackgroundColor = currentColor;
                page.BarIconColor = Xamarin.Forms.Color.White;
                page.BarTabIconColor = Xamarin.Forms.Color.White;
                page.SelectedTabIconColor = newColor;
                page.SelectedTabBackgroundColor = newColor;
                // The text colour is derived from the selected tab background, so that background
                // must be set first.
                page.SelectedTabTextColor = page.SelectedTabBackgroundColor.GetContrastFontColor();

                page.ColorTo(page.TitleColor, newColor, c => page.TitleColor = c, 250);
                page.ColorTo(page.BarBackgroundColor, newColor, c => page.BarBackgroundColor = c, 250);
            }
            else
            {
                page.TitleColor = newColor;
                page.BarBackgroundColor = newColor;
                page.BarIconColor = Xamarin.Forms.Color.White;
                page.BarTabIconColor = Xamarin.Forms.Color.White;
                page.SelectedTabIconColor = newColor;
                page.SelectedTabBackgroundColor = newColor;
                page.SelectedTabTextColor = page.SelectedTabBackgroundColor.GetContrastFontColor();
            }
        }

        public static void SetNavigationBarBackground(NavigationPage details, string accentColorResourceKey, bool animate)
        {
            var color = StyleHelper.GetColor(accentColorResourceKey);
            Console.WriteLine($"SetNavigationBarBackground: {accentColorResourceKey} ({color.ToHex()}) ({animate}) from {details.BarBackgroundColor.ToHex()}");

            if (animate)
            {
                Console.WriteLine($"  Animating");
                // The start colour is read before the next line assigns the target, so the fade
                // still begins at the old colour.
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
            // null title or button falls back to a localized default, but body is passed as given.
            return Device.InvokeOnMainThreadAsync(async () =>
            {
                await MainPage.DisplayAlert(title ?? ResourceLoader.GetResourceString("Dialog.Title.ActionNotAvailable"),
                        body, button ?? ResourceLoader.GetResourceString("Dialog.Button.Ok"));
            });
        }

        public async Task<bool> ShowConfirm(string title, string body, string accept = null, string reject = null)
        {
            bool result = false;

            // The marshalled call returns no value, so the answer is copied out through the
            // captured local, which stays false until the dialog closes.
            await Device.InvokeOnMainThreadAsync(async () =>
            {
                result = await MainPage.DisplayAlert(title, body, accept ?? ResourceLoader.GetResourceString("Dialog.Button.Accept"),
                    reject ?? ResourceLoader.GetResourceString("Dialog.Button.Cancel"));
            });

            return result;
        }

        #endregion Popup Dialogs

        #region Shaking, Vibration, and Visual Feedback

        /// <summary>
        /// Callers cannot await this or catch its exceptions, because it returns at the first
        /// await.
        /// </summary>
        public static async void Shake()
        {
            var mi = Application.Current.MainPage.Content;

            // Steps of 100 ms each go left, right, left and back to centre, about 400 ms in all.
            // Translation and rotation run together within each step.
            await Task.WhenAll<bool>(new Task<bool>[]
                {
                    mi.TranslateTo(-10, 0, 100),
                    mi.RotateTo(-1, 100)
                });

            await Task.WhenAll<bool>(new Task<bool>[]
                {
                    mi.TranslateTo(10, 0, 100),
                    mi.RotateTo(1, 100)
                });

            await Task.WhenAll<bool>(new Task<bool>[]
                {
                    mi.TranslateTo(-10, 0, 100),
                    mi.RotateTo(-1, 100)
                });

            // This last step returns the content to its origin, so the page is not left offset or
            // tilted.
            await Task.WhenAll<bool>(new Task<bool>[]
                {
                    mi.TranslateTo(0, 0, 100),
                    mi.RotateTo(0, 100)
                });
        }

        public static void Vibrate(int milliseconds)
        {
            Vibration.Vibrate(TimeSpan.FromMilliseconds(milliseconds));
        }

        public async Task ShowMessageBalloon()
        {
            // The balloon is shown only when the main page is a MenuPage; otherwise this completes
            // without doing anything.
            var mi = this.MainPage as MenuPage;

            if (mi != null)
            {
                await mi.ShowMenuItemMessageBalloon();
            }
        }

        #endregion Shaking, Vibration, and Visual Feedback
    }
}

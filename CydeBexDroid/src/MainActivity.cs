/*
 * Main Xamarin.Forms activity. OnCreate sets translucent window flags, initializes popups, Forms,
 * Essentials, the HUD and app settings, and only then builds and loads the App and applies its
 * theme. Each resume applies the theme again and passes a poolmathapp login link to
 * App.ExternalLogin. It then checks send and view intents for cydebex shortcut links to queue, and
 * clears the intent. WebAuthCallbackActivity receives poolmathapp links from the browser and
 * starts MainActivity with login links. Back presses reach open popups before the activity.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Permission = Android.Content.PM.Permission;
using System;
using AndroidX.Core.Content;
using Plugin.InAppBilling;
using Android;
using Java.Lang;
using System.Linq;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using PoolMath;
using CydeBex.Services;
using Xamarin.Essentials;
using XHUD;
using Rg.Plugins.Popup;

namespace CydeBex.Droid
{
    /// <summary>
    /// The listed configuration changes go to OnConfigurationChanged instead of recreating the
    /// activity, so the loaded App survives rotation and light/dark mode switches.
    /// </summary>
    [Activity(Label = "Pool Math",
        Theme = "@style/MyTheme",
        // make sure to handle the configuration changes necessary
        ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode,
        Name = "com.cydebex.poolmath.MainActivity",
        WindowSoftInputMode = Android.Views.SoftInput.AdjustPan,
        Exported = true)]
    public class MainActivity : Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        /// <summary>
        /// The App instance that OnCreate builds and loads.
        /// </summary>
        App solmevikApp;

        /// <summary>
        /// Because OnCreate is async void, Android treats creation as finished at the first await.
        /// The App is built and loaded only after AppSettings.Init completes.
        /// </summary>
        protected async override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            // Status and navigation bars are made translucent, so content can draw behind them.
            Window.SetFlags(WindowManagerFlags.TranslucentStatus, WindowManagerFlags.TranslucentStatus);
            Window.AddFlags(WindowManagerFlags.TranslucentNavigation);
            Window.SetSoftInputMode(Android.Views.SoftInput.AdjustPan);

            Popup.Init(this, bundle);

            // sometimes this prevents 0x0 bronze views...
            Forms.SetFlags("FastRenderers_Experimental");
            // Forms.Init runs inside a PerformanceTracker scope that ends when the using block
            // closes.
            using (PerformanceTracker.Track("Xamarin.Forms Init")) {
                Forms.Init(this, bundle);
            }

            // The default cache provider is pointed at the app's cache directory before the App is
            // created.
            DefaultCacheProvider.CacheDirectory = this.Application.ApplicationContext.CacheDir.AbsolutePath;

            Xamarin.Essentials.Platform.Init(this, bundle);

            HUD.MyActivity = this;
            // Settings finish loading before the App is constructed below.
            await AppSettings.Init();

            solmevikApp = new App();
            using (PerformanceTracker.Track("LoadApplication")) {
                LoadApplication(solmevikApp);
            }
            // The theme is applied after LoadApplication, so the Forms application exists when it
            // runs.
            App.SwitchTheme();
            // The Forms-level soft input mode matches the window's pan mode set above.
            Xamarin.Forms.Application.Current.On<Xamarin.Forms.PlatformConfiguration.Android>().UseWindowSoftInputModeAdjust(Xamarin.Forms.PlatformConfiguration.AndroidSpecific.WindowSoftInputModeAdjust.Pan);

        }

        protected override void OnResume()
        {
            base.OnResume();

            App.SwitchTheme();
            Xamarin.Essentials.Platform.OnResume();
            // Only links with the poolmathapp scheme and a host starting with login go to
            // ExternalLogin. Other links fall through to the shortcut check.
            if (Intent?.Data?.Scheme == "poolmathapp") {
                if (Intent?.Data?.Host?.StartsWith("login") == true) {
                    try {
                        var uri = new Uri(Intent.Data.ToString());
                        App.Instance.ExternalLogin(uri);
                    } catch (System.Exception ex) {
                        // Logged, and the link is kept so a later resume tries it again.
                        EventService.LogException(ex);
                        return;
                    }
                }
            }

            // This runs after a successful login too, and the intent's action decides whether the
            // URI is looked at.
            HandleImportsAndShortcuts(Intent);
            // The link or shortcut is handled once; a later resume must not repeat it.
            Intent = new Intent();
        }

        void HandleShortcuts(string data)
        {
            if (string.IsNullOrEmpty(data)) {
                return;
            }            
            QuickShortcut shortcut = QuickShortcut.None;
            if (data == "cydebex://shortcut/new-test-log") {
                shortcut = QuickShortcut.NewTestLog;
            }
            else if(data == "cydebex://shortcut/new-chemical-log") {
                shortcut = QuickShortcut.NewChemicalLog;
            }
            else if (data == "cydebex://shortcut/new-maintenance-log") {
                shortcut = QuickShortcut.NewMaintenanceLog;
            }
            else if (data == "cydebex://shortcut/new-note-log") {
                shortcut = QuickShortcut.NewNoteLog;
            }
            else if (data == "cydebex://shortcut/new-cost-log") {
                shortcut = QuickShortcut.NewCostLog;
            }
            if (shortcut != QuickShortcut.None) {
                // Queues the shortcut with a callback that finishes this activity when it is
                // invoked.
                QuickShortcutHelper.Instance.QueueQuickShortcut(shortcut, () => {
                    this.Finish();
                });
            }
        }

        void HandleImportsAndShortcuts(Android.Content.Intent intent)
        {
            // A null intent or an empty action returns at once; a plain launch from SplashActivity
            // has no action.
            if (string.IsNullOrEmpty(intent?.Action)) {
                return;
            }

            // anything that is returning due to text handling is inside a IF
            // as an else someone could be returning from OAUTH2
            if (intent.Action == Intent.ActionSend || intent.Action == Intent.ActionView) {
                Android.Net.Uri importUri = null;
                // The URI of the first ClipData item is used first, and Data only when that is
                // missing.
                importUri = intent.ClipData?.GetItemAt(0)?.Uri;
                if (importUri == null) {
                    importUri = intent.Data;
                }
                if (importUri == null) {
                    return;
                }
                // The prefix test ignores case; only URIs with this prefix are handed on, and
                // every other send or view URI is left alone.
                if (importUri.ToString().StartsWith("cydebex://shortcut", StringComparison.OrdinalIgnoreCase)) {
                    this.HandleShortcuts(importUri.ToString());
                    return;
                }
            }
        }

        /// <summary>
        /// Permission results are forwarded to Xamarin.Essentials, and any exception from that call
        /// is discarded.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            try {
                Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            } catch { }
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
        }

        public override void OnConfigurationChanged(Android.Content.Res.Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);
        }

        void NoOp()
        {
            string str = "signInAccount";
        }
        public override void OnBackPressed()
        {
            // Rg.Plugins.Popup gets the back press first and runs the activity's own back handling
            // through the callback when no popup takes it.
            Rg.Plugins.Popup.Popup.SendBackPressed(() =>      base.OnBackPressed());
        }
    }

    /// <summary>
    /// NoHistory keeps this activity off the back stack, and SingleTop reuses an instance already
    /// on top. The intent filter makes it the browsable target for poolmathapp links.
    /// </summary>
    [Activity(NoHistory = true, LaunchMode = Android.Content.PM.LaunchMode.SingleTop)]
    [IntentFilter(new[] { Intent.ActionView },
      Categories = new[] { Intent.CategoryDefault, Intent.CategoryBrowsable },
      DataScheme = "poolmathapp")]
    public class WebAuthCallbackActivity : Xamarin.Essentials.WebAuthenticatorCallbackActivity
    {
        // base.OnCreate hands the link to WebAuthenticator. Login links are also sent to a
        // MainActivity started with the link as its data, which MainActivity.OnResume checks.
        protected override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            if (this.Intent.Data?.Scheme?.StartsWith("poolmathapp") == true) {
                if (this.Intent.Data?.Host?.StartsWith("login") == true) {
                    var intent = new Android.Content.Intent(this, typeof(MainActivity));
                    intent.SetData(this.Intent.Data);
                    StartActivity(intent);
                }
            }
        }
    }
}

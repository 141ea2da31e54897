/*
 * Bootstraps the Xamarin.Forms app. The constructor loads settings, applies the theme, starts App
 * Center crash and analytics reporting, sets up the data client and shows a loading page. Init
 * then builds a flyout shell from a menu page and a navigation page around the pool tabs, and
 * either shows the login modal or loads pools. After that it completes the static task that other
 * code awaits. Login, logout and pool switching chain into each other: HideLogin reloads pools,
 * Logout ends on the login page, and pool loading finishes by switching to the remembered pool.
 * Navigation helpers push onto the detail stack or present modals wrapped in a bar-colored
 * navigation page, and most UI work is marshalled onto the main thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using PoolMath.Data;
using CydeBex.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

[assembly: XamlCompilation(XamlCompilationOptions.Compile)]
namespace CydeBex
{
    // Learn more about making custom code visible in the Xamarin.Forms previewer
    // by visiting https://aka.ms/xamarinforms-previewer
    public partial class App : Application
    {
        /// <summary>
        /// Created by Init. details wraps poolPage as the flyout's detail side, and its stack is
        /// where Navigation pushes pages while MainPage is the flyout page.
        /// </summary>
        private MenuPage menuPage;
        private PoolTabPage poolPage;
        private NavigationPage details;
        /// <summary>
        /// Replaced on each ShowLogin call. Its LoginComplete callback is what leads back into pool
        /// loading.
        /// </summary>
        private LoginPage loginPage;
        
        public const string GOOGLE_SERVER_CLIENT_ID_ANDROID = "YOUR_GOOGLE_SERVER_CLIENT_ID_ANDROID";
        public const string GOOGLE_CLIENT_ID_IOS = "YOUR_GOOGLE_CLIENT_ID_IOS";
        public const string GOOGLE_SERVER_CLIENT_ID_IOS = "YOUR_GOOGLE_SERVER_CLIENT_ID_IOS";
        public const string FACEBOOK_CLIENT_ID = "YOUR_FACEBOOK_CLIENT_ID";

        public static bool IsWASM { get; set; } = false;

        /// <summary>
        /// Created in the static constructor, so it exists before any App instance. Init completes
        /// it after the auth branch. TrySetResult means a repeated completion does not throw.
        /// </summary>
        public static TaskCompletionSource<bool> initializeTcs;
        
        // https://developers.google.com/identity/sign-in/android/additional-scopes
        // Note that setting scopes with a serverClientId still settings server auth access to those scopes
        public static readonly string[] GOOGLE_SCOPES = 
            {
                "https://www.googleapis.com/auth/userinfo.profile",
                "https://www.googleapis.com/auth/userinfo.email",
             };

        /// <summary>
        /// Null until Init runs. IsMenuGestureEnabled tolerates that, while HideDrawer expects Init
        /// to have run.
        /// </summary>
        private Xamarin.Forms.MasterDetailPage masterDetailPage { get; set; }

        static App()
        {
            initializeTcs = new TaskCompletionSource<bool>();
        }

        /// <summary>
        /// Each get builds a new DataClient from the current API_SER, so a changed server setting
        /// applies on the next access. This is unlike DataClient.Instance, which is used everywhere
        /// else in this class.
        /// </summary>
        public static DataClient ApiClient
        {
            get { return new DataClient(API_SER); }
        }

        /// <summary>
        /// Setting 2 forces dark, 0 follows the OS theme, and any other value gives light. For
        /// example, setting 0 with the device in dark mode makes isDark true. The style change and
        /// the AppThemeChanged message run on the main thread because they touch UI resources.
        /// </summary>
        public static void SwitchTheme()
        {
            var theme = AppSettings.Instance.AppTheme;
            var isDark = false;
            if (theme == 2 || (theme == 0 && Xamarin.Essentials.AppInfo.RequestedTheme == AppTheme.Dark))
            {
                isDark = true;
            }

            Device.BeginInvokeOnMainThread(() =>
            {
                StyleHelper.SetTheme(isDark);

                MessagingService.Send(MessageType.AppThemeChanged, Application.Current);
            });
        }

        /// <summary>
        /// Trailing slashes are trimmed from the configured URL, so a setting ending in "/api//"
        /// yields "/api" and callers can append paths that start with "/". A null or empty setting
        /// falls back to the built-in server.
        /// </summary>
        public static string API_SER
        {
            get
            {
                if (!String.IsNullOrEmpty(AppSettings.Instance.ServerUrl))
                {
                    return AppSettings.Instance.ServerUrl.TrimEnd('/');
                }
                else
                {
                    return "https://api.backend.example";
                }
            }
        }

        /// <summary>
        /// Null whenever Application.Current is not an App, such as before the constructor has run.
        /// </summary>
        public static App Instance
        {
            get
            {
                return Application.Current as App;
            }
        }

        public static Task<bool> InitializeTask
        {
            get
            {
                return initializeTcs.Task;
            }
        }

        /// <summary>
        /// Order matters here. Settings must be initialized before SwitchTheme and API_SER read
        /// them, and the theme is set before InitializeComponent loads the XAML.
        /// </summary>
        public App()
        {
            // Start loading AppSettings
            AppSettings.Init();

            SwitchTheme();
            InitializeComponent();
            
            // In the previewer, App Center, the data client and Init are all skipped, leaving only
            // the loading page.
            if (!DesignMode.IsDesignModeEnabled)
            {
                var types = new List<Type>
                {
                    typeof(Crashes),
                    typeof(Analytics)
                };

                // One call registers crash and analytics reporting, with a separate key for each
                // platform inside a single string.
                AppCenter.Start("uwp={APPCENTER_UWP_SECRET};" +
                                   "android={APPCENTER_ANDROID_SECRET};" +
                                   "ios={APPCENTER_IOS_SECRET}",
                    types.ToArray());

                // These ids are read when a crash report is made, so they follow a later sign-in
                // or pool switch; "?" stands for an unknown value.
                Crashes.GetErrorAttachments = (report) =>
                {
                    var userId = AppSettings.Instance?.AuthUserId ?? "?";
                    var poolId = DataClient.Instance?.CurrentPool?.Id ?? "?";
                    return new[]
                    {
                        ErrorAttachmentLog.AttachmentWithText("UserId: " + userId, string.Empty),
                        ErrorAttachmentLog.AttachmentWithText("CurrentPoolId: " + poolId, string.Empty)
                    };
                };
            }
            

            if (!DesignMode.IsDesignModeEnabled)
            {
                // Runs before Init, whose pool loading goes through DataClient.Instance.
                DataClient.Init(API_SER);
            }

            // Init is called next without an await and replaces this page with the flyout page
            // before its first await. In design mode this page stays.
            MainPage = new BlankLoadingPage();
            
            if (!DesignMode.IsDesignModeEnabled)
            {
                // Not awaited, so the constructor returns while the auth check and pool loading
                // continue. Code that needs them done waits on InitializeTask.
                Init();
            }

            // Purchase checking runs on the thread pool, independent of Init. A failure is logged
            // instead of being left unobserved.
            Task.Run(async () =>
            {
                try
                {
                    await SubscriptionHelper.CheckPurchases();
                }
                catch (Exception ex)
                {
                    EventService.LogException(ex, true);
                }
            });
        }

        private async Task Init()
        {
            var perf = PerformanceTracker.Track("App Init");

            poolPage = new PoolTabPage();
            menuPage = new MenuPage();
            // While MainPage is the flyout page, this is the stack that Navigation returns.
            details = new BarColorNavigationPage(poolPage) { IsRoot = true };
            // Use hamburger icon on iOS
            if (Device.RuntimePlatform == "iOS")
            {
                menuPage.IconImageSource = "navburger.png";
            }
            masterDetailPage = new MasterDetailPage
            {
                Master = menuPage,
                Detail = details
            };
            // The menu sits beside the detail only in landscape. Otherwise it is a drawer.
            masterDetailPage.MasterBehavior = MasterBehavior.SplitOnLandscape;

            MainPage = masterDetailPage;

            EventService.Log("Checking Auth status");
            // Only the signed-in branch loads pools here. On the other branch, the login page's
            // completion callback loads them later through HideLogin.
            if (!AppSettings.Instance.IsAuthenticated())
            {
                await ShowLogin();
            }
            else
            {
                try
                {
                    // Tags App Center reports with the signed-in user id. Any failure is swallowed
                    // so startup continues.
                    AppCenter.SetUserId(AppSettings.Instance.AuthUserId);
                }
                catch
                {
                    // Not sure why/if this may not be working.
                }
                await LoadPools();
            }

            // Completed on both branches. On the login branch this happens once the login modal is
            // shown, before the user has signed in.
            initializeTcs.TrySetResult(true);
            if (Device.RuntimePlatform == "Android")
            {
                // Shortcut dispatch waits until initialization has completed.
                await QuickShortcutHelper.Instance.DispatchQuickShortcut();
            }

            // The measured span runs from Track to here, including the Android shortcut dispatch.
            perf.Log();
        }

        /// <summary>
        /// Runs loadPools on the main thread while letting callers on other threads await it. The
        /// finally completes the task even if loadPools throws, so awaiting never hangs, but the
        /// exception does not reach the caller.
        /// </summary>
        private Task LoadPools()
        {
            var tcs = new TaskCompletionSource<object>();
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    await loadPools();
                }
                finally
                {
                    tcs.TrySetResult(null);
                }
            });
            return tcs.Task;
        }
        
        private async Task loadPools()
        {
            // Fills Pools from local data first. If any pools are cached, the UI continues at once
            // and a background sync refreshes them.
            await DataClient.Instance.QuickLoadPools();
            // With no cached pools, the UI waits on a blocking sync behind the HUD. The loop
            // repeats until a sync succeeds or the user is logged out.
            if (!DataClient.Instance.Pools.Any())
            {
                while (true)
                {
                    try
                    {
                        HudService.ShowHud("Syncing...");
                        await DataClient.Instance.SyncPools();
                        string poolId = DataClient.Instance.CurrentPool?.Id;
                        // After the first sync, if no current pool is set, the remembered pool id
                        // is preferred, with the first pool as fallback. This happens only when an
                        // id is remembered. For example, a remembered id missing from Pools
                        // switches to the first pool, while no remembered id switches nothing
                        // here.
                        if (string.IsNullOrEmpty(poolId))
                        {
                            string lastPoolId = AppSettings.Instance.LastPoolConfigId;
                            if (!string.IsNullOrEmpty(lastPoolId))
                            {
                                poolId = DataClient.Instance.Pools?.FirstOrDefault((PoolMath.Data.Pool p) => p.Id == lastPoolId)?.Id;
                                poolId = poolId ?? DataClient.Instance.Pools?.FirstOrDefault()?.Id;
                            }
                            if (!String.IsNullOrEmpty(poolId))
                            {
                                await DataClient.Instance.SwitchPool(poolId);
                            }
                        }
                        // The progress callback rewrites the HUD text with each value the timeline
                        // sync reports.
                        await DataClient.Instance.SyncTimeline(false, null, (pageOn) =>
                        {
                            HudService.ShowHud($"Syncing ({pageOn})...");
                        });
                        await DataClient.Instance.SyncDeletes();
                        // The loop is left only after pools, timeline and deletes have all synced.
                        // The finally still dismisses the HUD.
                        break;
                    }
                    catch (HttpRequestException ex) when (ex.Message.Contains("401") && ex.Message.Contains("status"))
                    {
                        // A 401 is detected from the exception message text. It logs the user out
                        // and ends loading, so no pool is set up over the login page.
                        await App.Instance.Logout();
                        return;
                    }
                    catch (Exception ex)
                    {
                        // Any other failure, a network or other HTTP error included, is logged and
                        // shown as a network error, then the loop retries the full sync.
                        EventService.Log(ex, true);
                        await DialogService.DisplayGenericNetworkErrorDialog();
                    }
                    finally
                    {
                        HudService.Dismiss();
                    }
                }
            }
            else
            {
                // Fire-and-forget and not awaited, so the pool switch below works from cached
                // data. Exceptions are logged inside the task.
                Task.Run(async () =>
                {
                    try
                    {
                        await DataClient.Instance.SyncPools();
                        await DataClient.Instance.SyncTimeline();
                        await DataClient.Instance.SyncDeletes();
                    }
                    catch (Exception ex)
                    {
                        EventService.Log(ex, true);
                    }
                });
            }

            // Do late because it causes fragment thrashing...
            await SwitchPool(null, true);

            // These need to happen after pools are loaded
            MessagingService.Send(MessageType.PoolSwitch, this);
            // Also reached when SwitchPool found no pool and only opened the add-pool page, which
            // sends no PoolSwitch of its own. Subscribers therefore get PoolSwitch either way.
            MessagingService.Send(MessageType.SubscriptionChanged, this);
        }

        public INavigation Navigation
        {
            get
            {
                // Sloppy because phone doesnt have details.  But Android tablet does...
                if (MainPage.GetType() == typeof(BarColorNavigationPage))
                {
                    return MainPage.Navigation;
                }
                // Null before Init creates details, which makes every navigation helper fail until
                // then.
                return details?.Navigation;
            }
        }

        /// <summary>
        /// Wraps the page in a bar-colored navigation page so the modal has its own stack and bar
        /// color. popToRootFirst clears the current stack before presenting. Unlike NavigateTo, no
        /// Cancel item is added here.
        /// </summary>
        public async Task NavigateToModal(Page page, bool animated = true, string colorResourceKey = null, bool popToRootFirst = false)
        {
            if (popToRootFirst)
            {
                await Navigation.PopToRootAsync();
            }
            var barColorNavigationPage = new BarColorNavigationPage(page, colorResourceKey);
            await Navigation.PushModalAsync(barColorNavigationPage, animated);
        }
                
        public Task NavigateTo(Page page, bool animated = true, bool modal = false, string colorResourceKey = null)
        {
            // Modals don't work on UWP?  ... hopefully is not a regression.
            if (Device.Idiom == TargetIdiom.Desktop)
            {
                modal = true;
            }
            
            // Every modal opened here gets a Cancel toolbar item bound to CloseModal, so it can
            // always be dismissed. The item is added to the page passed in, not to the wrapper.
            if (modal)
            {
                var barColorNavigationPage = new BarColorNavigationPage(page, colorResourceKey);
                page.ToolbarItems.Add(new Xamarin.Forms.ToolbarItem
                {
                    Name = "Cancel",
                    IconImageSource = "cancel.png",
                    Order = ToolbarItemOrder.Primary,
                    Priority = 0,
                    AutomationId = "buttonClose",
                    Command = new Command(CloseModal),
                });
                return Navigation.PushModalAsync(barColorNavigationPage, animated);
            }
            else
            {
                return Navigation.PushAsync(page, animated);
            }
        }

        /// <summary>
        /// Pops whichever modal is on top of Navigation, which is not necessarily the page whose
        /// Cancel item was tapped.
        /// </summary>
        private void CloseModal()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                await Navigation.PopModalAsync();
            });
        }
                
        /// <summary>
        /// The steps run in order: close the drawer, clear and save the credentials and
        /// subscription expiry, clear the cache, log out the data client, and then show the login
        /// modal with animation. Saving first means the stored sign-in is already gone if a later
        /// step fails.
        /// </summary>
        public async Task Logout()
        {
            HideDrawer();
            AppSettings.Instance.AuthToken = String.Empty;
            AppSettings.Instance.AuthUserId = String.Empty;
            AppSettings.Instance.AuthProvider = String.Empty;
            AppSettings.Instance.AuthDisplayName = String.Empty;
            AppSettings.Instance.SubscriptionExpires = null;
            await AppSettings.Save(AppSettings.Instance);
            await DependencyService.Get<ICacheProvider>().RemoveAllAsync();
            await DataClient.Instance.Logout();
            await ShowLogin(true);
        }

        public bool ExternalLogin(Uri url)
        {
            // Only links using the app's custom scheme, with a host starting with "login", are
            // handled here.
            if (url != null && url.Scheme == "poolmathapp" && url.Host.StartsWith("login", StringComparison.Ordinal))
            {
                var query = DataClient.Instance.ParseQueryString(url.Query);
                // Returns true as soon as both parameters are present, before the user confirms.
                // The sign-in itself runs later on the main thread. Any other URL, or a missing
                // parameter, returns false.
                if (query.ContainsKey("userId") && query.ContainsKey("authToken"))
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        var message = AppSettings.Instance.IsAuthenticated()
                            ? "A link is asking to sign you in with a different account. You will be signed out of your current account. Continue?"
                            : "A link is asking to sign you in to Pool Math. Continue?";
                        if (!await DialogService.DisplayAlert("Sign In", message, "Sign In", "Cancel"))
                        {
                            return;
                        }

                        HudService.ShowHud("");
                        try
                        {
                            // Signing out first pushes the login modal, through Logout. HideLogin
                            // below then pops it after authentication and loads pools.
                            if (AppSettings.Instance.IsAuthenticated())
                            {
                                await Instance.Logout();
                            }

                            var userId = query["userId"];
                            var authToken = query["authToken"];
                            await DataClient.Instance.AuthenticateAsync(userId, authToken);
                            await Instance.HideLogin();
                        }
                        catch
                        {
                            // Any failure while logging out, authenticating or hiding the login
                            // page ends in this one alert.
                            await DialogService.DisplayAlert("Authentication Error", "Failed to authenticate with User and Token", "OK");
                        }
                        finally
                        {
                            HudService.Dismiss();
                        }
                    });
                    return true;
                }
            }
            return false;
        }

        private async Task ShowLogin(bool animated = false)
        {
            // A new page on each call. Its completion pops the modal and loads pools through
            // HideLogin.
            loginPage = new LoginPage()
            {
                LoginComplete = async () =>
                {
                    await HideLogin();
                }
            };
            await NavigateToModal(loginPage, animated);
        }

        public async Task HideLogin(bool animated = false)
        {
            // Pops the top modal, which is the login page on the paths in this class, and then
            // reloads pools, which ends in SwitchPool.
            await Navigation.PopModalAsync();
            await LoadPools();
        }
        
        /// <summary>
        /// Used by Logout and at the end of SwitchPool, so picking a pool from the menu closes the
        /// drawer.
        /// </summary>
        public void HideDrawer()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                if (masterDetailPage.IsPresented)
                {
                    masterDetailPage.IsPresented = false;
                }
            });
        }

        /// <summary>
        /// Reads false before Init creates the flyout page. Setting it at that point is only
        /// logged.
        /// </summary>
        public bool IsMenuGestureEnabled
        {
            get
            {
                return masterDetailPage?.IsGestureEnabled ?? false;
            }
            set
            {
                EventService.Log("Flyout Gesture Enabled: {0}", value);
                if (masterDetailPage != null)
                {
                    masterDetailPage.IsGestureEnabled = value;
                }
            }
        }
                
        public async Task SwitchPool(PoolMath.Data.Pool pool = null, bool animated = true)
        {
            // With no pool given, the remembered pool is used, or else the first pool.
            if (pool == null)
            {
                string lastPoolId = AppSettings.Instance.LastPoolConfigId;
                if (!string.IsNullOrEmpty(lastPoolId))
                {
                    pool = DataClient.Instance.Pools?.FirstOrDefault(p => p.Id == lastPoolId);
                }
                pool = pool ?? DataClient.Instance.Pools?.FirstOrDefault();
            }

            if (pool == null)
            {
                // With no pools at all, the add-pool page opens modally. The wait ends once the
                // page has been presented, not when it closes.
                var tcsNewPool = new TaskCompletionSource<object>();
                EventService.Log("No pool configs found, showing add page");

                Device.BeginInvokeOnMainThread(async () =>
                {
                    await NavigateToModal(new PoolPage(true, true), false);
                    tcsNewPool.TrySetResult(null);
                });
                await tcsNewPool.Task;
                return;
            }
            EventService.Log("Switching Pool: {0}", pool.Name);

            // The data client switches first. Then the choice is remembered and saved, so the next
            // start restores it.
            await DataClient.Instance.SwitchPool(pool?.Id);
            AppSettings.Instance.LastPoolConfigId = pool.Id;
            await AppSettings.Save(AppSettings.Instance);

            // Updating the server-side default pool is fire-and-forget, and its result is not
            // observed.
            Task.Run(() =>
            {
                return DataClient.Instance.UpdateUserDefaultPool(pool.Id);  
            });

            MessagingService.Send(MessageType.PoolSwitch, this);

            // Background refresh after the switch. It passes true to SyncPools and SyncTimeline,
            // unlike the startup sync, and failures are logged.
            Task.Run(async () =>
            {
                try
                {
                    // Refresh updated names of shared pools
                    await DataClient.Instance.SyncPools(true);
                    // Sync after moves.
                    await DataClient.Instance.SyncTimeline(true);
                    await DataClient.Instance.SyncDeletes();
                }
                catch (Exception ex)
                {
                    EventService.Log(ex, true);
                }
            });

            // Weather logging that is on but has no location triggers a prompt. Declining turns
            // logging off and saves the pool. Both branches act on CurrentPool rather than on the
            // pool parameter.
            if (pool.LogWeather && string.IsNullOrWhiteSpace(pool.WeatherLocationId))
            {
                Task.Run(() =>
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        if (await DialogService.DisplayAlert("Enable Weather Tracking?", "Pool Math can keep track of weather conditions for you!  Would you like to configure this now?", "Yes", "No thanks"))
                        {
                            var locationPage = new LocationPickerPage(DataClient.Instance.CurrentPool, true);
                            await NavigateToModal(locationPage, true);
                        }
                        else
                        {
                            HudService.ShowHud(LocalizedStrings.Instance.Saving);
                            try
                            {
                                DataClient.Instance.CurrentPool.LogWeather = false;
                                await DataClient.Instance.SavePool(DataClient.Instance.CurrentPool);
                            }
                            finally
                            {
                                HudService.Dismiss();
                            }
                        }
                    });
                });
            }
            HideDrawer();
        }

        /// <summary>
        /// Looked up on the first SetAccentColors call and cached. It is looked up again on each
        /// call while it stays null, and while null the accent call is skipped.
        /// </summary>
        private static IAccentColorService accentColorService;

        public static void SetAccentColors(string accentColorResourceKey = null, bool animate = false, string defaultResourceKey = null)
        {
            // The key falls back to defaultResourceKey and then to BarBackgroundColor. For
            // example, (null, false, "X") uses "X", and (null, false, null) uses
            // BarBackgroundColor.
            if (string.IsNullOrEmpty(accentColorResourceKey))
            {
                accentColorResourceKey = defaultResourceKey ?? "BarBackgroundColor";
            }

            if (accentColorService == null)
            {
                accentColorService = DependencyService.Get<IAccentColorService>();
            }
            accentColorService?.SetAccentColor(accentColorResourceKey);

            // Truly changing the nav bar color causes issues on iOS. Bar changes are only supported on Android via this path...
            // https://github.com/xamarin/Xamarin.Forms/issues/11624
            if (Device.RuntimePlatform == "iOS")
            {
                return;
            }

            // This is the App instance's detail page. It is null before Init or without an App,
            // and then only the accent service is updated.
            var details = Instance?.details;
            if (details != null)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    var color = StyleHelper.GetColor(accentColorResourceKey);
                    Console.WriteLine($"SetNavigationBarBackground: {accentColorResourceKey} ({color.ToHex()}) ({animate}) from {details.BarBackgroundColor.ToHex()}");
                    if (animate)
                    {
                        Console.WriteLine("  Animating");
                        // Animates from the current bar color to the target with a length of 250.
                        details.ColorTo(details.BarBackgroundColor, color, c => details.BarBackgroundColor = c, 250);
                        details.BarBackgroundColor = color;
                    }
                    else
                    {
                        Console.WriteLine("  Not animating");
                        details.BarBackgroundColor = color;
                    }
                });
            }
        }
        
        public void ShowOverview()
        {
            // Has no effect before Init creates the pool page.
            poolPage?.ShowOverview();
        }
        
        protected override void OnStart()
        {
            base.OnStart();

            EventService.Log("Main Start");

            // Handle when your app starts
            AppCenter
                .Start("APPCENTER_APP_SECRET", typeof(Microsoft.AppCenter.Analytics.Analytics), typeof(Microsoft.AppCenter.Crashes.Crashes));
        }

        protected override void OnResume()
        {
            base.OnResume();

            // The background refresh runs only when the user is signed in and pools are loaded.
            // PoolOverviewChanged is sent after the user and pool syncs and before the timeline
            // and delete syncs. Exceptions in this task are not caught here.
            if (AppSettings.Instance.IsAuthenticated() && DataClient.Instance.Pools.Count > 0)
            {
                Task.Run(async() => 
                {
                    await DataClient.Instance.SyncUser();
                    await DataClient.Instance.SyncPools(true);
                    MessagingService.Send(MessageType.PoolOverviewChanged, this);
                    await DataClient.Instance.SyncTimeline(true);
                    await DataClient.Instance.SyncDeletes();
                });
            }                       
            
            // Re-checks the theme on every resume, so an OS theme change made while the app was
            // away gets applied.
            SwitchTheme();
        }

        public void UpdateSafeAreaInsets()
        {
            // Insets are zero except on iOS, where the platform service supplies them. Before
            // Init, the menu page is null and nothing is applied.
            SafeArea safeAreaInsets = new SafeArea { Top = 0, Bottom = 0 };
            if (Device.RuntimePlatform == "iOS")
            {
                safeAreaInsets = DependencyService.Get<ISafeAreaService>().Get();
            }
            menuPage?.UpdateSafeAreaInsets(safeAreaInsets);
        }
    }
}

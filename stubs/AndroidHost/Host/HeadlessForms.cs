// Stand-in device: the headless Xamarin.Forms platform that Forms.Init installs and
// FormsAppCompatActivity.LoadApplication starts. Nothing is drawn and no renderer is made: pages
// shown are marked platform-enabled and get Appearing/Disappearing as they come and go, and
// DisplayAlert / DisplayActionSheet / DisplayPromptAsync are held on the device screen.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace AndroidHost
{
    /// <summary>
    /// Stands in for the Android platform of Xamarin.Forms with no native views. Init sets Device's
    /// services, idiom and screen info. It loads the assemblies the app references so
    /// Registrar.RegisterAll can find the export attributes, and subscribes once to the page dialog
    /// messages, handing each one to StandInDevice. LoadApplication makes the app current and sends
    /// Start, and Shutdown lets go of the app and the subscriptions. Sweep, guarded against
    /// reentry, compares the pages now shown with the last list and sends Disappearing, then
    /// Appearing, for the pages that differ.
    /// </summary>
    static class HeadlessForms
    {
        static readonly object dialogSubscriber = new object();
        static bool resourcesRegistered;
        static bool subscribed;
        static Xamarin.Forms.Application loadedApp;
        static List<Page> visible = new List<Page>();
        static bool sweeping;

        public static IReadOnlyList<Page> VisiblePages => visible.ToList();

        /// <summary>
        /// Forms.Init: the headless platform for the app whose activity is context.
        /// </summary>
        public static void Init(global::Android.Content.Context context)
        {
            Device.PlatformServices = new StandInPlatformServices();
            // A ticker left from an earlier boot would wait for frames of a loop that is gone.
            Ticker.SetDefault(null);
            Device.SetIdiom(TargetIdiom.Phone);
            Device.Info = new StandInDeviceInfo();
            if (!resourcesRegistered)
            {
                DependencyService.Register<ISystemResourcesProvider, StandInSystemResources>();
                resourcesRegistered = true;
            }
            LoadAppAssemblies(context.GetType().Assembly);
            Registrar.RegisterAll(new[]
            {
                typeof(ExportRendererAttribute),
                typeof(ExportCellAttribute),
                typeof(ExportImageSourceHandlerAttribute),
            });
            if (!subscribed)
            {
                MessagingCenter.Subscribe<Page, AlertArguments>(dialogSubscriber, Page.AlertSignalName,
                    (page, args) => StandInDevice.OpenDialog(new DeviceDialog(page, args)));
                MessagingCenter.Subscribe<Page, ActionSheetArguments>(dialogSubscriber, Page.ActionSheetSignalName,
                    (page, args) => StandInDevice.OpenDialog(new DeviceDialog(page, args)));
                MessagingCenter.Subscribe<Page, PromptArguments>(dialogSubscriber, Page.PromptSignalName,
                    (page, args) => StandInDevice.OpenDialog(new DeviceDialog(page, args)));
                subscribed = true;
            }
        }

        /// <summary>
        /// FormsAppCompatActivity.LoadApplication: the app becomes current and starts.
        /// </summary>
        public static void LoadApplication(Xamarin.Forms.Application app)
        {
            if (app == null)
            {
                throw new ArgumentNullException(nameof(app));
            }
            Xamarin.Forms.Application.Current = app;
            loadedApp = app;
            visible = new List<Page>();
            app.SendStart();
        }

        /// <summary>
        /// A new boot: the previous device's app and dialogs are let go.
        /// </summary>
        public static void Shutdown()
        {
            if (subscribed)
            {
                MessagingCenter.Unsubscribe<Page, AlertArguments>(dialogSubscriber, Page.AlertSignalName);
                MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(dialogSubscriber, Page.ActionSheetSignalName);
                MessagingCenter.Unsubscribe<Page, PromptArguments>(dialogSubscriber, Page.PromptSignalName);
                subscribed = false;
            }
            loadedApp = null;
            visible = new List<Page>();
            Xamarin.Forms.Application.Current = null;
        }

        /// <summary>
        /// Brings the platform up to date with the app's pages: every page the app holds (main
        /// page, modal stack, navigation stacks, tabs, flyout) is marked platform-enabled, pages
        /// no longer on screen get Disappearing and pages newly on screen get Appearing.
        /// Returns whether anything changed. Runs on the main loop after each piece of work.
        /// </summary>
        public static bool Sweep()
        {
            var app = loadedApp;
            if (app == null || sweeping)
            {
                return false;
            }
            sweeping = true;
            try
            {
                bool changed = false;
                var main = app.MainPage;
                var modals = main?.Navigation.ModalStack ?? (IReadOnlyList<Page>)new Page[0];

                var held = new List<Page>();
                Collect(main, held);
                foreach (var modal in modals)
                {
                    Collect(modal, held);
                }
                foreach (var page in held)
                {
                    if (!page.IsPlatformEnabled)
                    {
                        page.IsPlatformEnabled = true;
                        changed = true;
                    }
                }

                // A popup lies over what is below it; any other modal page covers it.
                var popups = new List<Page>();
                // Walks the modal stack from the top. Popups above the topmost ordinary modal are
                // kept in stack order, and that modal becomes the root. With the stack [Settings,
                // P1, P2], root is Settings and the popups are P1 and P2; with only popups, root
                // stays the main page.
                Page root = main;
                for (int i = modals.Count - 1; i >= 0; i--)
                {
                    if (modals[i] is PopupPage)
                    {
                        popups.Insert(0, modals[i]);
                    }
                    else
                    {
                        root = modals[i];
                        break;
                    }
                }
                var now = new List<Page>();
                AddShown(root, now);
                foreach (var popup in popups)
                {
                    AddShown(popup, now);
                }

                var before = visible;
                visible = now;
                // Disappearing goes out for the dropped pages, last shown first, before any new
                // page gets Appearing.
                for (int i = before.Count - 1; i >= 0; i--)
                {
                    if (!now.Contains(before[i]))
                    {
                        before[i].SendDisappearing();
                        changed = true;
                    }
                }
                foreach (var page in now)
                {
                    if (!before.Contains(page))
                    {
                        page.SendAppearing();
                        changed = true;
                    }
                }
                return changed;
            }
            finally
            {
                sweeping = false;
            }
        }

        static void Collect(Page page, List<Page> pages)
        {
            if (page == null || pages.Contains(page))
            {
                return;
            }
            pages.Add(page);
            switch (page)
            {
                case NavigationPage navigation:
                    foreach (var child in navigation.Navigation.NavigationStack)
                    {
                        Collect(child, pages);
                    }
                    break;
                case FlyoutPage flyout:
                    Collect(flyout.Flyout, pages);
                    Collect(flyout.Detail, pages);
                    break;
                case TabbedPage tabbed:
                    foreach (var child in tabbed.Children)
                    {
                        Collect(child, pages);
                    }
                    break;
                case CarouselPage carousel:
                    foreach (var child in carousel.Children)
                    {
                        Collect(child, pages);
                    }
                    break;
            }
        }

        static void AddShown(Page page, List<Page> pages)
        {
            if (page == null || pages.Contains(page))
            {
                return;
            }
            pages.Add(page);
            switch (page)
            {
                case NavigationPage navigation:
                    AddShown(navigation.CurrentPage, pages);
                    break;
                case FlyoutPage flyout:
                    // The drawer's content is part of the window whether it is open or not.
                    AddShown(flyout.Flyout, pages);
                    AddShown(flyout.Detail, pages);
                    break;
                case TabbedPage tabbed:
                    AddShown(tabbed.CurrentPage, pages);
                    break;
                case CarouselPage carousel:
                    AddShown(carousel.CurrentPage, pages);
                    break;
            }
        }

        /// <summary>
        /// Loads the app's own assemblies (those its activity's assembly references, directly or
        /// not) so that DependencyService and the Registrar find their registrations.
        /// </summary>
        static void LoadAppAssemblies(Assembly start)
        {
            var seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            var pending = new Queue<Assembly>();
            pending.Enqueue(start);
            seen.Add(start.GetName().Name);
            while (pending.Count > 0)
            {
                var assembly = pending.Dequeue();
                foreach (var name in assembly.GetReferencedAssemblies())
                {
                    // Framework names are skipped without loading. The seen set ignores case, so
                    // each name is tried once, and a load that fails is not retried.
                    if (IsFramework(name.Name) || !seen.Add(name.Name))
                    {
                        continue;
                    }
                    try
                    {
                        pending.Enqueue(Assembly.Load(name));
                    }
                    catch (Exception)
                    {
                        // An assembly that cannot be loaded has no registrations to find.
                    }
                }
            }
        }

        static bool IsFramework(string name)
        {
            return name == "mscorlib" || name == "netstandard"
                || name.StartsWith("System", StringComparison.Ordinal)
                || name.StartsWith("Microsoft.", StringComparison.Ordinal);
        }

        /// <summary>
        /// The assemblies Forms searches for registrations: those that use Xamarin.Forms.
        /// </summary>
        internal static Assembly[] FormsAssemblies()
        {
            return AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => !a.IsDynamic && (a.GetName().Name == "Xamarin.Forms.Core"
                    || a.GetReferencedAssemblies().Any(r => r.Name == "Xamarin.Forms.Core")))
                .ToArray();
        }
    }

    sealed class StandInPlatformServices : IPlatformServices
    {
        static readonly HttpClient http = new HttpClient();

        public bool IsInvokeRequired => !StandInDevice.IsMainThread;

        public OSAppTheme RequestedTheme => StandInDevice.DarkTheme ? OSAppTheme.Dark : OSAppTheme.Light;

        public string RuntimePlatform => Device.Android;

        public void BeginInvokeOnMainThread(Action action)
        {
            StandInDevice.Post(action);
        }

        public Ticker CreateTicker()
        {
            return new LoopTicker();
        }

        public Assembly[] GetAssemblies()
        {
            return HeadlessForms.FormsAssemblies();
        }

        public string GetHash(string input)
        {
            return GetMD5Hash(input);
        }

        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
            {
                var hash = md5.ComputeHash(Encoding.UTF8.GetBytes(input ?? string.Empty));
                return string.Concat(hash.Select(b => b.ToString("x2")));
            }
        }

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro:
                    return 10;
                case NamedSize.Small:
                    return 12;
                case NamedSize.Medium:
                    return 16;
                case NamedSize.Large:
                    return 20;
                case NamedSize.Body:
                    return 16;
                case NamedSize.Header:
                    return 14;
                case NamedSize.Title:
                    return 24;
                case NamedSize.Subtitle:
                    return 16;
                case NamedSize.Caption:
                    return 12;
                default:
                    return 14;
            }
        }

        public Color GetNamedColor(string name)
        {
            return Color.Default;
        }

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            var response = await http.GetAsync(uri, cancellationToken).ConfigureAwait(false);
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadAsStreamAsync().ConfigureAwait(false);
        }

        public IIsolatedStorageFile GetUserStoreForApplication()
        {
            return new FolderStorage(StandInDevice.FilesDir);
        }

        /// <summary>
        /// Only records the address; Android would start an activity to open it.
        /// </summary>
        public void OpenUriAction(Uri uri)
        {
            StandInDevice.RecordOpenedUrl(uri.ToString());
        }

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            StandInDevice.StartTimer(interval, callback);
        }

        public void QuitApplication()
        {
            foreach (var activity in StandInDevice.Activities)
            {
                activity.Finish();
            }
        }

        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            // Every view measures as at most 100 by 40 units, whatever its content; Android would
            // measure the native view.
            return new SizeRequest(new Size(Math.Min(100, widthConstraint), Math.Min(40, heightConstraint)));
        }
    }

    /// <summary>
    /// A phone screen of 1080 x 1920 pixels at 3 pixels per unit.
    /// </summary>
    sealed class StandInDeviceInfo : Xamarin.Forms.Internals.DeviceInfo
    {
        public override Size PixelScreenSize => new Size(1080, 1920);

        public override Size ScaledScreenSize => new Size(360, 640);

        public override double ScalingFactor => 3;
    }

    sealed class StandInSystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            return new ResourceDictionary();
        }
    }

    /// <summary>
    /// Animation frames every 16 ms on the main loop while Forms has animations running.
    /// </summary>
    sealed class LoopTicker : Ticker
    {
        int generation;

        protected override void EnableTimer()
        {
            // Each enable or disable raises generation, so an earlier timer sees a newer number
            // and stops. Enable makes it 1 and disable makes it 2, so that timer's next tick
            // returns false; a disable during SendSignals also ends the timer on that tick.
            int current = Interlocked.Increment(ref generation);
            StandInDevice.StartTimer(TimeSpan.FromMilliseconds(16), () =>
            {
                if (Volatile.Read(ref generation) != current)
                {
                    return false;
                }
                SendSignals();
                return Volatile.Read(ref generation) == current;
            });
        }

        protected override void DisableTimer()
        {
            Interlocked.Increment(ref generation);
        }
    }

    /// <summary>
    /// Forms' application store: a folder of the device.
    /// </summary>
    sealed class FolderStorage : IIsolatedStorageFile
    {
        readonly string root;

        public FolderStorage(string root)
        {
            this.root = root;
        }

        string Full(string path)
        {
            return Path.Combine(root, path);
        }

        public Task CreateDirectoryAsync(string path)
        {
            Directory.CreateDirectory(Full(path));
            return Task.FromResult(true);
        }

        public Task<bool> GetDirectoryExistsAsync(string path)
        {
            return Task.FromResult(Directory.Exists(Full(path)));
        }

        public Task<bool> GetFileExistsAsync(string path)
        {
            return Task.FromResult(File.Exists(Full(path)));
        }

        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path)
        {
            return Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));
        }

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access)
        {
            return Task.FromResult<Stream>(new FileStream(Full(path), mode, access));
        }

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share)
        {
            return Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
        }
    }
}

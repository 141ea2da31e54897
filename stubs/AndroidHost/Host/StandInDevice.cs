// Stand-in device: the API a launcher or an xunit test uses to run the app in-process. It is
// the stand-in's own, not an Android API. It boots a device on a folder (files, cache,
// preferences, secure storage), plays Android's part (start activities, pause/resume, back),
// pumps the main loop (RunUntilIdle), and shows what the device screen holds: pages, dialogs,
// HUD and toasts, the file chooser, shares, clipboard and opened URLs.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.App;
using Android.Content;
using Xamarin.Forms;
using Activity = Android.App.Activity;
using Application = Android.App.Application;

namespace AndroidHost
{
    public static class StandInDevice
    {
        static readonly object gate = new object();
        static MainLoop loop;
        static readonly List<Activity> activities = new List<Activity>();
        static readonly List<DeviceDialog> dialogs = new List<DeviceDialog>();
        static readonly List<string> hudMessages = new List<string>();
        static readonly List<string> toasts = new List<string>();
        static readonly List<SharedItem> sharedItems = new List<SharedItem>();
        static readonly List<string> openedUrls = new List<string>();
        static readonly List<Exception> crashes = new List<Exception>();
        static readonly List<NetworkService> networkServices = new List<NetworkService>();
        static FileChooserRequest fileChooser;
        static string hud;
        static string clipboardText;

        // ---- Set-up -------------------------------------------------------------------------

        /// <summary>
        /// Starts a fresh device whose storage is folder (created if missing; what is already
        /// there stays, like a phone's storage between app starts). The calling thread becomes
        /// the device's main thread and gets the main loop's SynchronizationContext: drive the
        /// device from that thread. Forgets the screen, activities and store receipts of a
        /// previous boot and puts the device settings below back to their defaults (set them
        /// after Boot).
        /// </summary>
        public static void Boot(string folder)
        {
            if (string.IsNullOrEmpty(folder))
            {
                throw new ArgumentNullException(nameof(folder));
            }
            HeadlessForms.Shutdown();
            lock (gate)
            {
                Folder = Path.GetFullPath(folder);
                Directory.CreateDirectory(FilesDir);
                Directory.CreateDirectory(CacheDir);
                Preferences = new DeviceStore(Path.Combine(Folder, "shared_prefs", "preferences.txt"));
                SecureStorage = new DeviceStore(Path.Combine(Folder, "secure_storage", "secure_storage.txt"));
                loop = new MainLoop();
                activities.Clear();
                dialogs.Clear();
                hudMessages.Clear();
                toasts.Clear();
                sharedItems.Clear();
                openedUrls.Clear();
                crashes.Clear();
                networkServices.Clear();
                fileChooser = null;
                hud = null;
                clipboardText = null;
                KeepScreenOn = false;
                PackageName = "com.cydebex.poolmath";
                InstallerPackageName = "com.android.vending";
                Manufacturer = "Stand-in";
                Model = "Stand-in Phone";
                DeviceName = "Stand-in Phone";
                AndroidVersion = new Version(13, 0);
                AppVersion = "1.0";
                AppBuild = "1";
                DarkTheme = false;
                ApplicationContext = new Application();
            }
            Com.Amazon.Device.Iap.PurchasingService.Reset();
            SynchronizationContext.SetSynchronizationContext(loop.Context);
            NetworkWatch.Start();
        }

        public static bool IsBooted => loop != null;

        /// <summary>
        /// The device folder: files/ (app data), cache/, shared_prefs/, secure_storage/.
        /// </summary>
        public static string Folder { get; private set; }

        public static string FilesDir => Path.Combine(Folder, "files");

        public static string CacheDir => Path.Combine(Folder, "cache");

        /// <summary>
        /// The app's preferences (Xamarin.Essentials.Preferences), kept in a file.
        /// </summary>
        public static DeviceStore Preferences { get; private set; }

        /// <summary>
        /// The app's secure storage (Xamarin.Essentials.SecureStorage), kept in a file.
        /// </summary>
        public static DeviceStore SecureStorage { get; private set; }

        /// <summary>
        /// The installed app's package name (after Boot: "com.cydebex.poolmath").
        /// </summary>
        public static string PackageName { get; set; }

        /// <summary>
        /// The store the app was installed from, as PackageManager reports it
        /// ("com.android.vending" is Google Play; "com.amazon.venezia" the Amazon Appstore;
        /// null a side-loaded app). After Boot: Google Play.
        /// </summary>
        public static string InstallerPackageName { get; set; }

        /// <summary>
        /// The phone's maker, model and name (after Boot: "Stand-in", "Stand-in Phone",
        /// "Stand-in Phone") and its Android version (after Boot: 13.0).
        /// </summary>
        public static string Manufacturer { get; set; }

        public static string Model { get; set; }

        public static string DeviceName { get; set; }

        public static Version AndroidVersion { get; set; }

        /// <summary>
        /// The installed app's version name and build (after Boot: "1.0" and "1").
        /// </summary>
        public static string AppVersion { get; set; }

        public static string AppBuild { get; set; }

        /// <summary>
        /// The system's dark theme setting (after Boot: light).
        /// </summary>
        public static bool DarkTheme { get; set; }

        internal static Application ApplicationContext { get; private set; }

        // ---- Android's part -----------------------------------------------------------------

        /// <summary>
        /// Starts the activity the intent names (its Type), as Android would: on the main loop
        /// the current activity pauses, the new one gets the intent, OnCreate(null), OnResume().
        /// </summary>
        public static void StartActivity(Intent intent)
        {
            EnsureBooted();
            if (intent?.ComponentType == null)
            {
                throw new ArgumentException("The intent names no activity type.", nameof(intent));
            }
            loop.Post(() => LaunchActivity(intent));
        }

        /// <summary>
        /// Starts the app's MainLauncher activity (ActionMain), or with dataUri an ActionView
        /// intent carrying that data.
        /// </summary>
        public static void LaunchApp(Assembly appAssembly, string dataUri = null)
        {
            var type = ActivityTypes(appAssembly).FirstOrDefault(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            if (type == null)
            {
                throw new InvalidOperationException("The app has no activity with MainLauncher = true.");
            }
            var intent = new Intent(dataUri == null ? Intent.ActionMain : Intent.ActionView);
            intent.ComponentType = type;
            if (dataUri == null)
            {
                intent.AddCategory(Intent.CategoryLauncher);
            }
            else
            {
                intent.SetData(Android.Net.Uri.Parse(dataUri));
            }
            StartActivity(intent);
        }

        /// <summary>
        /// Opens a link, as the browser or a home-screen shortcut would: an ActionView intent
        /// for uri goes to the app's activity whose IntentFilter takes ActionView for the uri's
        /// scheme.
        /// </summary>
        public static void OpenUri(Assembly appAssembly, string uri)
        {
            var data = Android.Net.Uri.Parse(uri);
            var type = ActivityTypes(appAssembly).FirstOrDefault(t => t.GetCustomAttributes<IntentFilterAttribute>()
                .Any(f => f.Actions.Contains(Intent.ActionView) && f.DataScheme == data.Scheme));
            if (type == null)
            {
                throw new InvalidOperationException($"No activity of the app takes {data.Scheme}: links.");
            }
            var intent = new Intent(Intent.ActionView);
            intent.ComponentType = type;
            intent.AddCategory(Intent.CategoryBrowsable);
            intent.SetData(data);
            StartActivity(intent);
        }

        /// <summary>
        /// The topmost activity that has not finished.
        /// </summary>
        public static Activity CurrentActivity
        {
            get
            {
                lock (gate)
                {
                    return activities.LastOrDefault(a => !a.IsFinishing);
                }
            }
        }

        /// <summary>
        /// The activity back stack, bottom first.
        /// </summary>
        public static IReadOnlyList<Activity> Activities
        {
            get
            {
                lock (gate)
                {
                    return activities.ToList();
                }
            }
        }

        /// <summary>
        /// False once every activity has finished (the app has closed).
        /// </summary>
        public static bool IsAppRunning => CurrentActivity != null;

        /// <summary>
        /// The user leaves the app (home button): the current activity gets OnPause.
        /// </summary>
        public static void Pause()
        {
            OnMainThread(() => CurrentActivity?.PerformPause());
        }

        /// <summary>
        /// The user comes back to the app: the current activity gets OnResume.
        /// </summary>
        public static void Resume()
        {
            OnMainThread(() => CurrentActivity?.PerformResume());
        }

        /// <summary>
        /// The back button: closes an open dialog or file chooser, else the current activity's
        /// OnBackPressed.
        /// </summary>
        public static void Back()
        {
            OnMainThread(() =>
            {
                var dialog = Dialog;
                if (dialog != null)
                {
                    dialog.Dismiss();
                    return;
                }
                var chooser = FileChooser;
                if (chooser != null)
                {
                    chooser.Answer(null);
                    return;
                }
                CurrentActivity?.OnBackPressed();
            });
        }

        // ---- Main loop ----------------------------------------------------------------------

        public static bool IsMainThread => loop != null && loop.IsMainThread;

        /// <summary>
        /// Queues work for the main thread.
        /// </summary>
        public static void Post(Action action)
        {
            EnsureBooted();
            loop.Post(action);
        }

        /// <summary>
        /// How long nothing may happen before RunUntilIdle calls the device idle.
        /// </summary>
        public static TimeSpan QuietPeriod { get; set; } = TimeSpan.FromMilliseconds(100);

        /// <summary>
        /// How long RunUntilIdle waits in quiet while async void methods of the app are still
        /// running and the screen waits for no answer (they may be waiting for the user in a
        /// way the device cannot see).
        /// </summary>
        public static TimeSpan SettlePeriod { get; set; } = TimeSpan.FromSeconds(2);

        /// <summary>
        /// RunUntilIdle's default cap.
        /// </summary>
        public static TimeSpan IdleTimeout { get; set; } = TimeSpan.FromSeconds(30);

        /// <summary>
        /// Pumps the main loop on the calling (main) thread until the device is idle: no work
        /// queued, no timer due, no HTTP request in flight, no thread-pool work waiting, no
        /// progress HUD up (unless a dialog or chooser waits for the user), and all of that for
        /// QuietPeriod; while async void methods are still running it waits up to SettlePeriod
        /// of such quiet unless a dialog or chooser is open. Returns false if timeout (default
        /// IdleTimeout) passed first. Throws AppCrashException when work on the main thread threw.
        /// </summary>
        public static bool RunUntilIdle(TimeSpan? timeout = null)
        {
            EnsureBooted();
            if (!loop.IsMainThread)
            {
                throw new InvalidOperationException("RunUntilIdle must be called on the device's main thread (the thread that called Boot).");
            }
            var limit = timeout ?? IdleTimeout;
            var watch = Stopwatch.StartNew();
            loop.MarkActivity();
            while (true)
            {
                try
                {
                    if (loop.RunPending(() => HeadlessForms.Sweep()))
                    {
                        loop.MarkActivity();
                    }
                    if (HeadlessForms.Sweep())
                    {
                        loop.MarkActivity();
                    }
                }
                catch (Exception ex)
                {
                    lock (gate)
                    {
                        crashes.Add(ex);
                    }
                    throw new AppCrashException(ex);
                }

                bool waitingForUser = Dialog != null || FileChooser != null;
                bool busy = NetworkWatch.RequestsInFlight > 0
                    || ElapsedSince(NetworkWatch.LastChangeTicks) < QuietPeriod
                    || PendingThreadPoolWork() > 0
                    || (Hud != null && !waitingForUser);
                if (busy)
                {
                    loop.MarkActivity();
                }

                var quietFor = loop.Now - loop.LastActivity;
                if (quietFor >= QuietPeriod && !loop.HasQueuedWork && !loop.HasTimerDueWithin(QuietPeriod))
                {
                    if (loop.OutstandingOperations == 0 || waitingForUser || quietFor >= SettlePeriod)
                    {
                        return true;
                    }
                }
                if (watch.Elapsed >= limit)
                {
                    return false;
                }
                loop.WaitForWork(TimeSpan.FromMilliseconds(10));
            }
        }

        /// <summary>
        /// Exceptions that escaped work on the main thread, oldest first.
        /// </summary>
        public static IReadOnlyList<Exception> Crashes
        {
            get
            {
                lock (gate)
                {
                    return crashes.ToList();
                }
            }
        }

        // ---- The screen ---------------------------------------------------------------------

        /// <summary>
        /// The pages on screen now (after the last sweep of the main loop), outermost first:
        /// the main page or top modal page with its current children, then open popups.
        /// </summary>
        public static IReadOnlyList<Page> VisiblePages => HeadlessForms.VisiblePages;

        /// <summary>
        /// The progress HUD's message while one is up (HUD.Show), else null.
        /// </summary>
        public static string Hud
        {
            get
            {
                lock (gate)
                {
                    return hud;
                }
            }
        }

        /// <summary>
        /// Every HUD and toast message shown since boot, oldest first.
        /// </summary>
        public static IReadOnlyList<string> HudMessages
        {
            get
            {
                lock (gate)
                {
                    return hudMessages.ToList();
                }
            }
        }

        /// <summary>
        /// Every toast shown since boot, oldest first.
        /// </summary>
        public static IReadOnlyList<string> Toasts
        {
            get
            {
                lock (gate)
                {
                    return toasts.ToList();
                }
            }
        }

        /// <summary>
        /// The open dialog on top, or null.
        /// </summary>
        public static DeviceDialog Dialog
        {
            get
            {
                lock (gate)
                {
                    return dialogs.LastOrDefault();
                }
            }
        }

        /// <summary>
        /// The open dialogs, the one on top last.
        /// </summary>
        public static IReadOnlyList<DeviceDialog> Dialogs
        {
            get
            {
                lock (gate)
                {
                    return dialogs.ToList();
                }
            }
        }

        /// <summary>
        /// Taps a button of the dialog on top (see DeviceDialog.Answer).
        /// </summary>
        public static void AnswerDialog(string button)
        {
            var dialog = Dialog ?? throw new InvalidOperationException("No dialog is open.");
            dialog.Answer(button);
        }

        /// <summary>
        /// The open document chooser, or null.
        /// </summary>
        public static FileChooserRequest FileChooser
        {
            get
            {
                lock (gate)
                {
                    return fileChooser;
                }
            }
        }

        /// <summary>
        /// Picks a file in the open chooser; null cancels it.
        /// </summary>
        public static void AnswerFileChooser(string path)
        {
            var chooser = FileChooser ?? throw new InvalidOperationException("No file chooser is open.");
            chooser.Answer(path);
        }

        /// <summary>
        /// What the app shared, oldest first.
        /// </summary>
        public static IReadOnlyList<SharedItem> SharedItems
        {
            get
            {
                lock (gate)
                {
                    return sharedItems.ToList();
                }
            }
        }

        /// <summary>
        /// The clipboard's text.
        /// </summary>
        public static string ClipboardText
        {
            get
            {
                lock (gate)
                {
                    return clipboardText;
                }
            }
            set
            {
                lock (gate)
                {
                    clipboardText = value;
                }
            }
        }

        /// <summary>
        /// Every URL the app opened in a browser (Browser.OpenAsync, Device.OpenUri, the
        /// sign-in page of WebAuthenticator), oldest first.
        /// </summary>
        public static IReadOnlyList<string> OpenedUrls
        {
            get
            {
                lock (gate)
                {
                    return openedUrls.ToList();
                }
            }
        }

        /// <summary>
        /// Whether the app keeps the screen on (DeviceDisplay.KeepScreenOn).
        /// </summary>
        public static bool KeepScreenOn { get; set; }

        // ---- The world around the device -----------------------------------------------------

        /// <summary>
        /// A service on the local network that mDNS discovery (NsdManager) finds, e.g.
        /// ("_poolduino-http._tcp", "controller", "127.0.0.1").
        /// </summary>
        public static void AddNetworkService(string serviceType, string serviceName, string hostAddress)
        {
            lock (gate)
            {
                networkServices.Add(new NetworkService(serviceType, serviceName, hostAddress));
            }
        }

        internal sealed class NetworkService
        {
            public NetworkService(string serviceType, string serviceName, string hostAddress)
            {
                ServiceType = serviceType.TrimEnd('.');
                ServiceName = serviceName;
                HostAddress = hostAddress;
            }

            public string ServiceType { get; }

            public string ServiceName { get; }

            public string HostAddress { get; }
        }

        internal static IReadOnlyList<NetworkService> NetworkServices
        {
            get
            {
                lock (gate)
                {
                    return networkServices.ToList();
                }
            }
        }

        // ---- Used by the stand-ins ----------------------------------------------------------

        internal static void OnMainThread(Action action)
        {
            EnsureBooted();
            if (loop.IsMainThread)
            {
                action();
            }
            else
            {
                loop.Post(action);
            }
        }

        internal static void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            EnsureBooted();
            loop.StartTimer(interval, callback);
        }

        internal static SynchronizationContext MainContext => loop?.Context;

        internal static void ShowHud(string message)
        {
            lock (gate)
            {
                hud = message ?? string.Empty;
                hudMessages.Add(message);
            }
        }

        internal static void ShowToast(string message)
        {
            lock (gate)
            {
                hudMessages.Add(message);
                toasts.Add(message);
            }
        }

        internal static void DismissHud()
        {
            lock (gate)
            {
                hud = null;
            }
        }

        internal static void OpenDialog(DeviceDialog dialog)
        {
            lock (gate)
            {
                dialogs.Add(dialog);
            }
        }

        internal static void CloseDialog(DeviceDialog dialog)
        {
            lock (gate)
            {
                dialogs.Remove(dialog);
            }
        }

        internal static void OpenFileChooser(FileChooserRequest request)
        {
            lock (gate)
            {
                if (fileChooser != null)
                {
                    throw new InvalidOperationException("A file chooser is already open.");
                }
                fileChooser = request;
            }
        }

        internal static void CloseFileChooser(FileChooserRequest request)
        {
            lock (gate)
            {
                if (fileChooser == request)
                {
                    fileChooser = null;
                }
            }
        }

        internal static void RecordShare(SharedItem item)
        {
            lock (gate)
            {
                sharedItems.Add(item);
            }
        }

        internal static void RecordOpenedUrl(string url)
        {
            lock (gate)
            {
                openedUrls.Add(url);
            }
        }

        internal static void ActivityFinished(Activity activity)
        {
            loop.Post(() =>
            {
                Activity newTop;
                lock (gate)
                {
                    if (!activities.Contains(activity))
                    {
                        return;
                    }
                    activities.Remove(activity);
                    newTop = activities.LastOrDefault(a => !a.IsFinishing);
                }
                activity.PerformPause();
                newTop?.PerformResume();
            });
        }

        static void LaunchActivity(Intent intent)
        {
            var previous = CurrentActivity;
            previous?.PerformPause();

            var activity = (Activity)Activator.CreateInstance(intent.ComponentType);
            activity.Intent = intent;
            lock (gate)
            {
                activities.Add(activity);
            }
            activity.PerformCreate(null);
            if (!activity.IsFinishing)
            {
                activity.PerformResume();
            }

            // An activity with NoHistory is not kept once the user has left it.
            if (previous != null && !previous.IsFinishing
                && previous.GetType().GetCustomAttribute<ActivityAttribute>()?.NoHistory == true)
            {
                previous.Finish();
            }
        }

        static IEnumerable<Type> ActivityTypes(Assembly appAssembly)
        {
            return appAssembly.GetTypes().Where(t => typeof(Activity).IsAssignableFrom(t) && !t.IsAbstract);
        }

        // ThreadPool.PendingWorkItemCount exists on the runtimes the device runs on (.NET Core
        // 3.0 and later), not in netstandard2.0.
        static readonly PropertyInfo pendingWorkItemCount = typeof(ThreadPool).GetProperty("PendingWorkItemCount", BindingFlags.Public | BindingFlags.Static);

        static long PendingThreadPoolWork()
        {
            return pendingWorkItemCount == null ? 0 : Convert.ToInt64(pendingWorkItemCount.GetValue(null));
        }

        static TimeSpan ElapsedSince(long stopwatchTicks)
        {
            if (stopwatchTicks == 0)
            {
                return TimeSpan.MaxValue;
            }
            return TimeSpan.FromSeconds((Stopwatch.GetTimestamp() - stopwatchTicks) / (double)Stopwatch.Frequency);
        }

        static void EnsureBooted()
        {
            if (loop == null)
            {
                throw new InvalidOperationException("The device has not been booted (StandInDevice.Boot).");
            }
        }
    }
}

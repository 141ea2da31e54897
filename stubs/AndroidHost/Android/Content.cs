// Stand-in for Android.Content as CydeBexDroid uses it: Context (package, cache folder,
// system services, starting activities on the stand-in device), Intent with its action, data,
// clip data, categories and extras, ClipData and ContentResolver.
using System;
using System.Collections.Generic;
using System.IO;
using AndroidHost;
using Android.Content.PM;
using Android.Content.Res;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string WifiService = "wifi";
        public const string NsdService = "servicediscovery";

        public Context ApplicationContext => StandInDevice.ApplicationContext;

        public string PackageName => StandInDevice.PackageName;

        public PackageManager PackageManager => new PackageManager();

        public ContentResolver ContentResolver => new ContentResolver();

        public Resources Resources => new Resources();

        /// <summary>
        /// The device folder's cache/.
        /// </summary>
        public Java.IO.File CacheDir => new Java.IO.File(StandInDevice.CacheDir);

        /// <summary>
        /// Only the Wi-Fi and service discovery names give a service here and any other name gives
        /// null, while Android answers many more system service names.
        /// </summary>
        public Java.Lang.Object GetSystemService(string name)
        {
            switch (name)
            {
                case WifiService:
                    return new Android.Net.Wifi.WifiManager();
                case NsdService:
                    return new Android.Net.Nsd.NsdManager();
                default:
                    return null;
            }
        }

        public virtual void StartActivity(Intent intent)
        {
            StandInDevice.StartActivity(intent);
        }
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionGetContent = "android.intent.action.GET_CONTENT";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string CategoryDefault = "android.intent.category.DEFAULT";
        public const string CategoryBrowsable = "android.intent.category.BROWSABLE";
        public const string CategoryOpenable = "android.intent.category.OPENABLE";
        public const string CategoryLauncher = "android.intent.category.LAUNCHER";
        public const string ExtraIntent = "android.intent.extra.INTENT";
        public const string ExtraTitle = "android.intent.extra.TITLE";
        public const string ExtraMimeTypes = "android.intent.extra.MIME_TYPES";

        readonly Dictionary<string, object> extras = new Dictionary<string, object>();
        readonly List<string> categories = new List<string>();

        public Intent()
        {
        }

        public Intent(string action)
        {
            Action = action;
        }

        /// <summary>
        /// The context is ignored and only the activity type is kept, whereas Android also takes
        /// the component's package from it.
        /// </summary>
        public Intent(Context packageContext, System.Type type)
        {
            ComponentType = type;
        }

        public string Action { get; set; }

        public Android.Net.Uri Data { get; private set; }

        public ClipData ClipData { get; set; }

        /// <summary>
        /// The activity the intent names.
        /// </summary>
        internal System.Type ComponentType { get; set; }

        internal string MimeType { get; private set; }

        internal IReadOnlyList<string> Categories => categories;

        public Intent SetAction(string action)
        {
            Action = action;
            return this;
        }

        public Intent SetData(Android.Net.Uri data)
        {
            Data = data;
            return this;
        }

        public Intent SetType(string type)
        {
            MimeType = type;
            return this;
        }

        public Intent AddCategory(string category)
        {
            if (!categories.Contains(category))
            {
                categories.Add(category);
            }
            return this;
        }

        public Intent PutExtra(string name, string[] value)
        {
            extras[name] = value;
            return this;
        }

        public static Intent CreateChooser(Intent target, string title)
        {
            var chooser = new Intent(ActionChooser);
            chooser.extras[ExtraIntent] = target;
            chooser.extras[ExtraTitle] = title;
            return chooser;
        }

        internal object GetExtra(string name)
        {
            return extras.TryGetValue(name, out var value) ? value : null;
        }

        public override string ToString()
        {
            return $"Intent {{ act={Action} dat={Data} cmp={ComponentType?.FullName} }}";
        }
    }

    public class ClipData : Java.Lang.Object
    {
        readonly List<Item> items = new List<Item>();

        public ClipData(Item item)
        {
            items.Add(item);
        }

        public Item GetItemAt(int index)
        {
            return items[index];
        }

        public class Item : Java.Lang.Object
        {
            public Item(Android.Net.Uri uri)
            {
                Uri = uri;
            }

            public Android.Net.Uri Uri { get; }
        }
    }

    /// <summary>
    /// Opens what a Uri of the stand-in device points at: a file of the machine.
    /// </summary>
    public class ContentResolver : Java.Lang.Object
    {
        public const string SchemeContent = "content";

        /// <summary>
        /// The scheme is never looked at: the Uri's path is opened as a file of the machine, while
        /// Android reads content: Uris through their content provider.
        /// </summary>
        public Stream OpenInputStream(Android.Net.Uri uri)
        {
            if (string.IsNullOrEmpty(uri?.Path))
            {
                throw new FileNotFoundException("Nothing to open at " + uri);
            }
            return File.OpenRead(uri.Path);
        }
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        UiMode = 0x200,
        ScreenSize = 0x400,
    }

    public enum LaunchMode
    {
        Multiple = 0,
        SingleTop = 1,
        SingleTask = 2,
        SingleInstance = 3,
    }

    public enum Permission
    {
        Denied = -1,
        Granted = 0,
    }

    public class PackageManager : Java.Lang.Object
    {
        /// <summary>
        /// The store the app was installed from (StandInDevice.InstallerPackageName).
        /// </summary>
        public string GetInstallerPackageName(string packageName)
        {
            // Another package name gives null here, while Android throws IllegalArgumentException
            // for a package that is not installed.
            return packageName == StandInDevice.PackageName ? StandInDevice.InstallerPackageName : null;
        }
    }
}

namespace Android.Content.Res
{
    public class Configuration : Java.Lang.Object
    {
    }

    public class Resources : Java.Lang.Object
    {
        public Android.Util.DisplayMetrics DisplayMetrics => new Android.Util.DisplayMetrics();
    }
}

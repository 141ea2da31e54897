// Stand-in for Android.App as CydeBexDroid uses it: Activity with its lifecycle played
// plainly by the stand-in device (StandInDevice starts activities, calls OnCreate/OnResume/
// OnPause, keeps the back stack), Application with the static Context, the manifest attributes
// (read by the device to find the launcher activity and the link handlers) and Result.
using System;
using AndroidHost;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.App
{
    public enum Result
    {
        Canceled = 0,
        Ok = -1,
        FirstUser = 1,
    }

    public class Application : Context
    {
        internal Application()
        {
        }

        /// <summary>
        /// The application context of the app running on the stand-in device.
        /// </summary>
        public static Context Context => StandInDevice.ApplicationContext;
    }

    public class Activity : Context
    {
        public Activity()
        {
            Window = new Window();
        }

        public Intent Intent { get; set; }

        public Window Window { get; }

        public Application Application => StandInDevice.ApplicationContext;

        public bool IsFinishing { get; private set; }

        /// <summary>
        /// Between OnResume and OnPause.
        /// </summary>
        internal bool IsResumed { get; private set; }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnPause()
        {
        }

        protected virtual void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
        }

        public virtual void OnConfigurationChanged(Configuration newConfig)
        {
        }

        /// <summary>
        /// Not handled by the app: the activity finishes.
        /// </summary>
        public virtual void OnBackPressed()
        {
            Finish();
        }

        public virtual void Finish()
        {
            if (IsFinishing)
            {
                return;
            }
            IsFinishing = true;
            StandInDevice.ActivityFinished(this);
        }

        /// <summary>
        /// Starts an activity whose result comes back to OnActivityResult. A document chooser
        /// (ActionChooser around ActionGetContent, or ActionGetContent itself) opens on the
        /// device screen (StandInDevice.FileChooser); the picked path returns as a file: Uri.
        /// </summary>
        public virtual void StartActivityForResult(Intent intent, int requestCode)
        {
            var target = intent.Action == Intent.ActionChooser ? intent.GetExtra(Intent.ExtraIntent) as Intent : intent;
            if (target?.Action == Intent.ActionGetContent)
            {
                var title = intent.GetExtra(Intent.ExtraTitle) as string;
                var mimeTypes = target.GetExtra(Intent.ExtraMimeTypes) as string[] ?? new[] { target.MimeType ?? "*/*" };
                StandInDevice.OpenFileChooser(new FileChooserRequest(title, mimeTypes, path =>
                {
                    if (path == null)
                    {
                        OnActivityResult(requestCode, Result.Canceled, null);
                    }
                    else
                    {
                        var data = new Intent();
                        data.SetData(Android.Net.Uri.FromFile(new Java.IO.File(path)));
                        OnActivityResult(requestCode, Result.Ok, data);
                    }
                }));
                return;
            }
            if (intent.ComponentType != null)
            {
                StartActivity(intent);
                return;
            }
            throw new InvalidOperationException("No activity of the stand-in device handles " + intent.Action);
        }

        internal void PerformCreate(Bundle savedInstanceState)
        {
            OnCreate(savedInstanceState);
        }

        internal void PerformResume()
        {
            if (IsResumed || IsFinishing)
            {
                return;
            }
            IsResumed = true;
            OnResume();
        }

        internal void PerformPause()
        {
            if (!IsResumed)
            {
                return;
            }
            IsResumed = false;
            OnPause();
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }

        public string Theme { get; set; }

        public string Name { get; set; }

        public bool MainLauncher { get; set; }

        public bool NoHistory { get; set; }

        public bool Exported { get; set; }

        public ConfigChanges ConfigurationChanges { get; set; }

        public SoftInput WindowSoftInputMode { get; set; }

        public LaunchMode LaunchMode { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions)
        {
            Actions = actions ?? new string[0];
        }

        public string[] Actions { get; }

        public string[] Categories { get; set; }

        public string DataScheme { get; set; }
    }

    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public sealed class MetaDataAttribute : Attribute
    {
        public MetaDataAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public string Resource { get; set; }
    }
}

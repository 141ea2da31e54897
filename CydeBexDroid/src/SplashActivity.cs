/*
 * Launcher activity shown with the splash theme; it also declares the app shortcuts resource. It
 * starts MainActivity at once, passing on the action and data of a launching link or shortcut.
 * NoHistory drops it from the back stack.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using AndroidX.AppCompat.App;

namespace CydeBex.Droid
{
    [Preserve]
    [Activity(Label = "Pool Math", Theme = "@style/MyTheme.Splash2", MainLauncher = true, NoHistory = true, 
        ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    [MetaData("android.app.shortcuts", Resource = "@xml/shortcuts")]
    public class SplashActivity : AppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            var intent = new Intent(this, typeof(MainActivity));
            // The action is copied only when Data is present. A plain launcher start therefore
            // reaches MainActivity with no action, and HandleImportsAndShortcuts returns early.
            if (this.Intent.Data != null) {
                intent.SetAction(this.Intent.Action);
                intent.SetData(this.Intent.Data);
            }
            StartActivity(intent);
        }
    }
}

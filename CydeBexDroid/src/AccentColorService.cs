/*
 * Registers this class as the Android accent color service with the Xamarin.Forms dependency
 * service; its setter reads the current activity from Xamarin.Essentials and changes nothing else.
 */
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Util;
using AndroidX.AppCompat.App;
using AndroidX.Core.Content;

using AndroidTypedValue = Android.Util.TypedValue;
using Xamarin.Forms;
using CydeBex.Droid;
using Xamarin.Essentials;

[assembly: Dependency(typeof(AccentColorService))]
namespace CydeBex.Droid {
    public class AccentColorService : IAccentColorService {

        public void SetAccentColor(string colorResourceKey)
        {
            Android.App.Activity mainActivity = Platform.CurrentActivity;
        }
    }
}

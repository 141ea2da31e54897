// The stand-in device's Essentials: Platform, the Android side of Essentials that 003's
// activities call. The current activity is the stand-in device's; Init, OnResume and
// OnRequestPermissionsResult have nothing more to set up (every permission is granted).
using Android.App;
using Android.Content.PM;
using Android.OS;
using AndroidHost;

namespace Xamarin.Essentials
{
    public static class Platform
    {
        public static Activity CurrentActivity => StandInDevice.CurrentActivity;

        public static void Init(Activity activity, Bundle bundle)
        {
        }

        public static void OnResume()
        {
        }

        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
        }
    }
}

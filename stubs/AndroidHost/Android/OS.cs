// Stand-in for Android.OS as CydeBexDroid uses it: Bundle (saved state; the stand-in device
// always starts activities afresh, with null) and Build (the device's manufacturer).
using AndroidHost;

namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
    }

    public static class Build
    {
        public static string Manufacturer => StandInDevice.Manufacturer;
    }
}

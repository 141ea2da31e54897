/*
 * Wraps the device's keep-screen-on flag. When App.IsWASM is true, reads give false and writes do
 * nothing, so callers need no platform check.
 */
using Xamarin.Essentials;

namespace CydeBex
{
    public static class DisplayService
    {
        public static bool KeepScreenOn
        {
            get
            {
                if (App.IsWASM)
                {
                    return false;
                }

                return DeviceDisplay.KeepScreenOn;
            }
            set
            {
                if (App.IsWASM)
                {
                    return;
                }

                DeviceDisplay.KeepScreenOn = value;
            }
        }
    }
}

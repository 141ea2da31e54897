// The stand-in device's Essentials: Vibration. The stand-in device has no motor: nothing happens.
using System;

namespace Xamarin.Essentials
{
    public static class Vibration
    {
        public static void Vibrate(TimeSpan duration)
        {
        }
    }
}

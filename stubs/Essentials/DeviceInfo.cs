// The stand-in device's Essentials: DeviceInfo (an Android phone, with the name, maker, model and
// Android version StandInDevice gives), DevicePlatform, and DeviceDisplay.KeepScreenOn (shown
// on the device as StandInDevice.KeepScreenOn).
using System;
using AndroidHost;

namespace Xamarin.Essentials
{
    public static class DeviceInfo
    {
        public static string Model => StandInDevice.Model;

        public static string Manufacturer => StandInDevice.Manufacturer;

        public static string Name => StandInDevice.DeviceName;

        public static Version Version => StandInDevice.AndroidVersion;

        public static DevicePlatform Platform => DevicePlatform.Android;
    }

    public readonly struct DevicePlatform : IEquatable<DevicePlatform>
    {
        readonly string devicePlatform;

        DevicePlatform(string devicePlatform)
        {
            if (devicePlatform == null)
            {
                throw new ArgumentNullException(nameof(devicePlatform));
            }
            if (devicePlatform.Length == 0)
            {
                throw new ArgumentException("A platform needs a name.", nameof(devicePlatform));
            }
            this.devicePlatform = devicePlatform;
        }

        /// <summary>
        /// Only Android and iOS are defined in this stub, while Essentials' DevicePlatform also
        /// defines other platforms, such as Unknown and UWP.
        /// </summary>
        public static DevicePlatform Android { get; } = new DevicePlatform("Android");

        public static DevicePlatform iOS { get; } = new DevicePlatform("iOS");

        public static DevicePlatform Create(string devicePlatform)
        {
            return new DevicePlatform(devicePlatform);
        }

        public bool Equals(DevicePlatform other)
        {
            return string.Equals(devicePlatform, other.devicePlatform, StringComparison.Ordinal);
        }

        public override bool Equals(object obj)
        {
            return obj is DevicePlatform other && Equals(other);
        }

        public override int GetHashCode()
        {
            return devicePlatform == null ? 0 : devicePlatform.GetHashCode();
        }

        public override string ToString()
        {
            return devicePlatform ?? string.Empty;
        }

        public static bool operator ==(DevicePlatform left, DevicePlatform right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(DevicePlatform left, DevicePlatform right)
        {
            return !left.Equals(right);
        }
    }

    public static class DeviceDisplay
    {
        public static bool KeepScreenOn
        {
            get => StandInDevice.KeepScreenOn;
            set => StandInDevice.KeepScreenOn = value;
        }
    }
}

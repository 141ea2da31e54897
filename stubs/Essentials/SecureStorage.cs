// The stand-in device's Essentials: SecureStorage, kept in the device folder's secure storage
// file (StandInDevice.SecureStorage), so it persists between app starts.
using System;
using System.Threading.Tasks;
using AndroidHost;

namespace Xamarin.Essentials
{
    public static class SecureStorage
    {
        public static Task<string> GetAsync(string key)
        {
            if (string.IsNullOrWhiteSpace(key))
            {
                throw new ArgumentNullException(nameof(key));
            }
            return Task.FromResult(StandInDevice.SecureStorage.Get(key));
        }

        public static Task SetAsync(string key, string value)
        {
            if (string.IsNullOrWhiteSpace(key))
            {
                throw new ArgumentNullException(nameof(key));
            }
            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }
            StandInDevice.SecureStorage.Set(key, value);
            return Task.CompletedTask;
        }
    }
}

/*
 * Routes secure key-value reads and writes. On iOS, or when App.IsWASM is true, they go to the
 * registered ISecureStorageService; elsewhere they go to Xamarin.Essentials secure storage. The
 * full namespace avoids a clash with this class's own name.
 */
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace CydeBex
{
    public class SecureStorage
    {
        public static Task<string> PlatformGetAsync(string key)
        {
            if (App.IsWASM || Device.RuntimePlatform == Device.iOS)
            {
                return DependencyService.Get<ISecureStorageService>().PlatformGetAsync(key);
            }

            return Xamarin.Essentials.SecureStorage.GetAsync(key);
        }

        public static Task PlatformSetAsync(string key, string data)
        {
            if (App.IsWASM || Device.RuntimePlatform == Device.iOS)
            {
                return DependencyService.Get<ISecureStorageService>().PlatformSetAsync(key, data);
            }

            return Xamarin.Essentials.SecureStorage.SetAsync(key, data);
        }
    }
}

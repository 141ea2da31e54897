// The stand-in device's Essentials: FileSystem, the device folder's cache/ and files/.
using AndroidHost;

namespace Xamarin.Essentials
{
    public static class FileSystem
    {
        public static string CacheDirectory => StandInDevice.CacheDir;

        public static string AppDataDirectory => StandInDevice.FilesDir;
    }
}

// The stand-in device's Essentials: AppInfo (the installed app's version and build, and the
// system theme, from StandInDevice) and the AppTheme enum.
using AndroidHost;

namespace Xamarin.Essentials
{
    public enum AppTheme
    {
        Unspecified = 0,
        Light = 1,
        Dark = 2,
    }

    public static class AppInfo
    {
        public static string VersionString => StandInDevice.AppVersion;

        public static string BuildString => StandInDevice.AppBuild;

        public static AppTheme RequestedTheme => StandInDevice.DarkTheme ? AppTheme.Dark : AppTheme.Light;
    }
}

/*
 * Enumerations for appearance preference, sign-in button styling, weather, and quick shortcuts for
 * creating new log entries.
 */
namespace CydeBex
{
    public enum DarkModePreference
    {
        Default,
        AlwaysLight,
        AlwaysDark
    }

    public enum AppleSignInButtonStyle
    {
        Black,
        White,
        WhiteOutline
    }

    public enum WeatherType
    {
        Sunny,
        Cloudy,
        Rainy
    }

    public enum QuickShortcut
    {
        /// <summary>
        /// QuickShortcut values are numbered explicitly, so None is zero and is what an unset
        /// QuickShortcut field holds by default.
        /// </summary>
        None = 0,
        NewTestLog = 1,
        NewMaintenanceLog = 2,
        NewChemicalLog = 3,
        NewNoteLog = 4,
        NewCostLog = 5
    }
}

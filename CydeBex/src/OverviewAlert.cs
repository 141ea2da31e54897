/*
 * Holds one alert's formatted message, icon glyph string and icon color for display.
 */
namespace CydeBex
{
    public class OverviewAlert
    {
        public Xamarin.Forms.FormattedString Message { get; set; }
        public string IconGlyph { get; set; }
        public Xamarin.Forms.Color IconColor { get; set; }
    }
}

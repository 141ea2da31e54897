namespace CydeBex
{
    /// <summary>
    /// Code points of the weather icon font (WeatherFontFamily) for the backend's weather icon
    /// codes, which are WeatherType values.
    /// </summary>
    public static class WeatherGlyphs
    {
        public static string Get(long icon)
        {
            switch ((WeatherType)icon)
            {
                case WeatherType.Sunny:
                    return "\uf00d";
                case WeatherType.Rainy:
                    return "\uf019";
                default:
                    return "\uf013";
            }
        }
    }
}

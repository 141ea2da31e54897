using Newtonsoft.Json;

namespace PoolMath.Data
{
    /// <summary>
    /// Weather at the pool when a log was made, as the backend records it.
    /// </summary>
    public class WeatherSummary
    {
        /// <summary>
        /// Weather icon code (see WeatherGlyphs in the app).
        /// </summary>
        [JsonProperty("icon")]
        public long? Icon { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        /// <summary>
        /// Air temperature in °C.
        /// </summary>
        [JsonProperty("temperature")]
        public double? Temperature { get; set; }

        /// <summary>
        /// Wind speed in km/h.
        /// </summary>
        [JsonProperty("windSpeed")]
        public double? WindSpeed { get; set; }

        [JsonProperty("uvIndex")]
        public double? UvIndex { get; set; }

        /// <summary>
        /// UV index band on the WHO scale: Low (below 3), Moderate (3-5), High (6-7), Very High
        /// (8-10), Extreme (11 and up); null without an index.
        /// </summary>
        [JsonIgnore]
        public string UvIndexDescription
        {
            get
            {
                if (!UvIndex.HasValue)
                {
                    return null;
                }

                var uv = System.Math.Round(UvIndex.Value);
                if (uv < 3) return "Low";
                if (uv < 6) return "Moderate";
                if (uv < 8) return "High";
                if (uv < 11) return "Very High";
                return "Extreme";
            }
        }
    }
}

/*
 * Holds a weather location's identifier, zip code and name, serialized to JSON under short
 * lowercase property names.
 */
using Newtonsoft.Json;

namespace PoolMath.Data
{
    public class WeatherLocation
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        /// <summary>
        /// The zipcode
        /// </summary>
        [JsonProperty("zip")]
        public string Zip { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }
    }
}

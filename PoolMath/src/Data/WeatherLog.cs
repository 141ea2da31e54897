using Newtonsoft.Json;

namespace PoolMath.Data
{
    /// <summary>
    /// Weather recorded for the pool by the backend; it arrives with the timeline only. The app
    /// never saves one, so there is no route for it.
    /// </summary>
    public class WeatherLog : Log
    {
        public const string TYPE_NAME = "weatherlog";

        public override string Type => TYPE_NAME;

        [JsonIgnore]
        public override string ApiRoute => null;
    }
}

using Newtonsoft.Json;

namespace PoolMath.Data
{
    /// <summary>
    /// Reply to saving a log: the saved log and its pool, whose Overview now counts the log.
    /// </summary>
    public class LogResponse<T> where T : Log
    {
        [JsonProperty("pool")]
        public Pool Pool { get; set; }

        [JsonProperty("log")]
        public T Log { get; set; }
    }

    /// <summary>
    /// Reply to deleting a log: its pool, with the Overview recomputed without it.
    /// </summary>
    public class DeleteLogResponse
    {
        [JsonProperty("pool")]
        public Pool Pool { get; set; }
    }
}

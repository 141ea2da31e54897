using System;
using System.Linq;
using Newtonsoft.Json;

namespace PoolMath.Data
{
    /// <summary>
    /// Base of every timeline entry. Logs are always read through TimelineConverter, which picks
    /// the subclass from the "type" field.
    /// </summary>
    [JsonConverter(typeof(TimelineConverter))]
    public abstract class Log : BaseDocument
    {
        static readonly string[] LogTypes =
        {
            TestLog.TYPE_NAME,
            ChemicalLog.TYPE_NAME,
            MaintenanceLog.TYPE_NAME,
            NoteLog.TYPE_NAME,
            WeatherLog.TYPE_NAME,
            CostLog.TYPE_NAME,
            PumpScheduleChangeLog.TYPE_NAME
        };

        /// <summary>
        /// True for the "type" values of the log subclasses, e.g. for deletion records.
        /// </summary>
        public static bool IsLogType(string type) => type != null && LogTypes.Contains(type);

        /// <summary>
        /// Route under the backend's base address where logs of this kind are saved and deleted.
        /// </summary>
        [JsonIgnore]
        public abstract string ApiRoute { get; }

        [JsonProperty("poolId")]
        public string PoolId { get; set; }

        /// <summary>
        /// When the entry happened, in UTC; a new log starts at the current time.
        /// </summary>
        [JsonProperty("logTimestamp")]
        public DateTime LogTimestamp { get; set; } = DateTime.UtcNow;

        /// <summary>
        /// Weather at the pool when the entry was logged; null when the pool doesn't log weather.
        /// </summary>
        [JsonProperty("weather")]
        public WeatherSummary Weather { get; set; }

        [JsonIgnore]
        public override string[] DirtyStateTrackableProperties => new[] { nameof(LogTimestamp) };
    }
}

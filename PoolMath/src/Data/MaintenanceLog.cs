using Newtonsoft.Json;

namespace PoolMath.Data
{
    /// <summary>
    /// Chores done (backwash, brush, vacuum, filter clean), season opening or closing, and
    /// equipment readings.
    /// </summary>
    public class MaintenanceLog : Log
    {
        public const string API_ROUTE = "maintenancelogs";
        public const string TYPE_NAME = "maintlog";

        public override string Type => TYPE_NAME;

        public override string ApiRoute => API_ROUTE;

        [JsonProperty("backwashed")]
        public bool Backwashed { get; set; }

        [JsonProperty("brushed")]
        public bool Brushed { get; set; }

        [JsonProperty("cleanedFilter")]
        public bool CleanedFilter { get; set; }

        [JsonProperty("vacuumed")]
        public bool Vacuumed { get; set; }

        /// <summary>
        /// The pool was opened for the season.
        /// </summary>
        [JsonProperty("opened")]
        public bool Opened { get; set; }

        /// <summary>
        /// The pool was closed for the season.
        /// </summary>
        [JsonProperty("closed")]
        public bool Closed { get; set; }

        /// <summary>
        /// Filter pressure.
        /// </summary>
        [JsonProperty("pressure")]
        public double? Pressure { get; set; }

        [JsonProperty("flowRate")]
        public double? FlowRate { get; set; }

        [JsonProperty("swgCellPercent")]
        public int? SWGCellPercent { get; set; }

        /// <summary>
        /// Minutes the pump ran.
        /// </summary>
        [JsonProperty("pumpRunTime")]
        public int? PumpRunTime { get; set; }

        [JsonProperty("waterTemp")]
        public double? WaterTemp { get; set; }

        static readonly string[] trackable =
        {
            nameof(LogTimestamp), nameof(Backwashed), nameof(Brushed), nameof(CleanedFilter),
            nameof(Vacuumed), nameof(Opened), nameof(Closed), nameof(Pressure), nameof(FlowRate),
            nameof(SWGCellPercent)
        };

        [JsonIgnore]
        public override string[] DirtyStateTrackableProperties => trackable;
    }
}

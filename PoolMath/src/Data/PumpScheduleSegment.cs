using System;
using Newtonsoft.Json;

namespace PoolMath.Data
{
    /// <summary>
    /// One run of the pump within a day. An EndTime before StartTime runs past midnight.
    /// </summary>
    public class PumpScheduleSegment
    {
        /// <summary>
        /// Time of day the run starts.
        /// </summary>
        [JsonProperty("startTime")]
        public TimeSpan StartTime { get; set; }

        /// <summary>
        /// Time of day the run ends.
        /// </summary>
        [JsonProperty("endTime")]
        public TimeSpan EndTime { get; set; }

        /// <summary>
        /// Pump speed in rpm, for variable-speed pumps.
        /// </summary>
        [JsonProperty("speed")]
        public int? Speed { get; set; }

        /// <summary>
        /// Whether the heater runs during this segment.
        /// </summary>
        [JsonProperty("heat")]
        public bool Heat { get; set; }

        /// <summary>
        /// Heater set point, in the pool's temperature unit.
        /// </summary>
        [JsonProperty("heatTemp")]
        public double? HeatTemp { get; set; }

        /// <summary>
        /// SWG cell output percent during this segment (saltwater pools).
        /// </summary>
        [JsonProperty("swgPercent")]
        public double? SwgPercent { get; set; }
    }
}

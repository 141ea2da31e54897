/*
 * Plain JSON holder that Pool reads for its description strings. Most readings come as a value
 * plus a Last… time, and each pair is passed together to one of Pool's Describe helpers. The age
 * text is added only when that time is set. The chore and season fields (backwashed, brushed,
 * opened, closed and the rest) hold only a time.
 */
using System;
using Newtonsoft.Json;

namespace PoolMath.Data
{
    /// <summary>
    /// The pool's latest readings and chores, each with the time (UTC) of the log it came from.
    /// The backend keeps it up to date from the pool's logs; null means never logged.
    /// </summary>
    public class Overview
    {
        /// <summary>
        /// Pool formats this with "0.0" after the suggested FC range, e.g. "Target: 3.0 ↔ 7.0
        /// (4.5 • 2 days ago)"; if LastFC is null, the age part is dropped.
        /// </summary>
        [JsonProperty("freeChlorine")]
        public double? FreeChlorine { get; set; }

        [JsonProperty("lastFC")]
        public DateTime? LastFC { get; set; }

        [JsonProperty("combinedChlorine")]
        public double? CombinedChlorine { get; set; }

        [JsonProperty("lastCC")]
        public DateTime? LastCC { get; set; }

        [JsonProperty("ph")]
        public double? Ph { get; set; }

        [JsonProperty("lastPH")]
        public DateTime? LastPH { get; set; }

        [JsonProperty("totalAlkalinity")]
        public double? TotalAlkalinity { get; set; }

        [JsonProperty("lastTA")]
        public DateTime? LastTA { get; set; }

        [JsonProperty("calciumHardness")]
        public double? CalciumHardness { get; set; }

        [JsonProperty("lastCH")]
        public DateTime? LastCH { get; set; }

        /// <summary>
        /// Besides its description, this feeds Pool.SuggestionCya. Unless UseCyaEntered is set with
        /// a CyaEntered value, a reading here takes precedence over CyaEntered, so a CYA of 50
        /// gives the suggested ranges for 50.
        /// </summary>
        [JsonProperty("cya")]
        public double? Cya { get; set; }

        [JsonProperty("lastCYA")]
        public DateTime? LastCYA { get; set; }

        [JsonProperty("salt")]
        public double? Salt { get; set; }

        [JsonProperty("lastSalt")]
        public DateTime? LastSalt { get; set; }

        [JsonProperty("borates")]
        public double? Borates { get; set; }

        [JsonProperty("lastBorates")]
        public DateTime? LastBorates { get; set; }

        /// <summary>
        /// Shown rounded with format "0" and a degree sign, so 81.6 reads "Last: 82°".
        /// </summary>
        [JsonProperty("waterTemp")]
        public double? WaterTemp { get; set; }

        [JsonProperty("lastWaterTemp")]
        public DateTime? LastWaterTemp { get; set; }

        [JsonProperty("csi")]
        public double? CSI { get; set; }

        [JsonProperty("lastCSI")]
        public DateTime? LastCSI { get; set; }

        /// <summary>
        /// Id of the test log the CSI came from.
        /// </summary>
        [JsonProperty("lastLogIdCSI")]
        public string LastLogIdCSI { get; set; }

        /// <summary>
        /// Filter pressure, from maintenance logs.
        /// </summary>
        [JsonProperty("pressure")]
        public double? Pressure { get; set; }

        [JsonProperty("lastPressure")]
        public DateTime? LastPressure { get; set; }

        [JsonProperty("flowRate")]
        public double? FlowRate { get; set; }

        [JsonProperty("lastFlowRate")]
        public DateTime? LastFlowRate { get; set; }

        /// <summary>
        /// Shown as the number followed by "%", e.g. "Last: 60%".
        /// </summary>
        [JsonProperty("swgCellPercent")]
        public int? SWGCellPercent { get; set; }

        [JsonProperty("lastSWGCellPercent")]
        public DateTime? LastSWGCellPercent { get; set; }

        /// <summary>
        /// Minutes, as in MaintenanceLog.PumpRunTime.
        /// </summary>
        [JsonProperty("pumpRunTime")]
        public int? PumpRunTime { get; set; }

        /// <summary>
        /// Pool.FormatMinutes renders PumpRunTime: 95 minutes gives "1h 35m", 45 gives "45m".
        /// </summary>
        [JsonProperty("lastPumpRunTime")]
        public DateTime? LastPumpRunTime { get; set; }

        /// <summary>
        /// Pool.DescribeWhen turns this into "Last: …" with Ago; 45 days back gives "one month
        /// ago", since the days are divided by 30.
        /// </summary>
        [JsonProperty("lastBackwashed")]
        public DateTime? LastBackwashed { get; set; }

        [JsonProperty("lastBrushed")]
        public DateTime? LastBrushed { get; set; }

        [JsonProperty("lastCleanedFilter")]
        public DateTime? LastCleanedFilter { get; set; }

        [JsonProperty("lastVacuumed")]
        public DateTime? LastVacuumed { get; set; }

        /// <summary>
        /// Last season opening and closing (maintenance logs).
        /// </summary>
        [JsonProperty("lastOpened")]
        public DateTime? LastOpened { get; set; }

        [JsonProperty("lastClosed")]
        public DateTime? LastClosed { get; set; }
    }
}

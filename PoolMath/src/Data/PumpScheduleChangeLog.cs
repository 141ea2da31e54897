/*
 * Records a pump schedule change as a log entry whose type name and API route are fixed constants.
 * It carries an IsOverride flag, an optional override segment, and a daily schedule that starts as
 * an empty schedule, all mapped to JSON by Newtonsoft.Json.
 */
using System;
using Newtonsoft.Json;

namespace PoolMath.Data
{
    public class PumpScheduleChangeLog : Log
    {
        public const string API_ROUTE = "pumpschedules";
        public const string TYPE_NAME = "pumpschedule";

        public override string Type => TYPE_NAME;

        public override string ApiRoute => API_ROUTE;

        [JsonProperty("isOverride")]
        public bool IsOverride { get; set; }

        [JsonProperty("overrideSegment")]
        public PumpScheduleSegment OverrideSegment { get; set; }

        [JsonProperty("dailySchedule")]
        public PumpDailySchedule DailySchedule { get; set; } = new PumpDailySchedule();

        /// <summary>
        /// Excluded from JSON. A new array of names is built on every read, and it includes the
        /// inherited LogTimestamp.
        /// </summary>
        [JsonIgnore]
        public override string[] DirtyStateTrackableProperties =>
            new[] { nameof(LogTimestamp), nameof(IsOverride), nameof(OverrideSegment), nameof(DailySchedule) };
    }
}

/*
 * Holds a pump schedule as an ordered list of segments, written under the JSON key "segments"; the
 * list starts empty, not null.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace PoolMath.Data
{
    public class PumpDailySchedule
    {
        [JsonProperty("segments")]
        public List<PumpScheduleSegment> Segments { get; set; } = new List<PumpScheduleSegment>();
    }
}

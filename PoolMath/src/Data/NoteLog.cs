/*
 * A log entry that holds only free-text notes, with its own type name and API route; only its
 * timestamp and Notes are listed for dirty-state tracking.
 */
using Newtonsoft.Json;

namespace PoolMath.Data
{
    public class NoteLog : Log
    {
        public const string API_ROUTE = "notelogs";
        public const string TYPE_NAME = "notelog";

        public override string Type => TYPE_NAME;

        public override string ApiRoute => API_ROUTE;

        [JsonProperty("notes")]
        public string Notes { get; set; }

        static readonly string[] trackable = { nameof(LogTimestamp), nameof(Notes) };

        [JsonIgnore]
        public override string[] DirtyStateTrackableProperties => trackable;
    }
}

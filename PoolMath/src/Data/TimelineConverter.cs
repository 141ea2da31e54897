using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System;

namespace PoolMath.Data
{
    /// <summary>
    /// A JsonConverter for converting pool logs into the proper type
    /// </summary>
    public class TimelineConverter : JsonConverter
    {
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // Buffering the whole object lets "type" be read before the concrete class is chosen,
            // whatever the key order.
            JToken jt = JToken.ReadFrom(reader);
            Log log;

            // Populate the object properties
            switch (jt["type"].ToObject<string>())
            {
                case "testlog":
                    log = new TestLog();
                    break;
                case "chemlog":
                    log = new ChemicalLog();
                    break;
                case "maintlog":
                    log = new MaintenanceLog();
                    break;
                case "notelog":
                    log = new NoteLog();
                    break;
                case "weatherlog":
                    log = new WeatherLog();
                    break;
                case "costlog":
                    log = new CostLog();
                    break;
                case "pumpschedule":
                    log = new PumpScheduleChangeLog();
                    break;
                // An unrecognised "type" value aborts deserialization of the whole payload, not
                // just this entry.
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // Replays the buffered token into the chosen subclass using the caller's serializer,
            // so its settings and other converters still apply.
            serializer.Populate(jt.CreateReader(), log);

            // Return the object itself
            return log;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Matches only the exact Log type. Populating a subclass in ReadJson therefore never re-enters
        /// this converter.
        /// </summary>
        public override bool CanConvert(Type objectType) => objectType == typeof(Log);

        /// <summary>
        /// With writing disabled, the serializer writes logs with default serialization and never
        /// calls WriteJson.
        /// </summary>
        public override bool CanWrite => false;
    }
}

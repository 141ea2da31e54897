/*
 * Maps DateTime values to and from whole seconds since the UTC epoch, accepting only integer JSON
 * tokens on read.
 */
using System;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace PoolMath.Data
{
    /// <summary>
    /// Converts date times to and from Unix epoch seconds.
    /// </summary>
    public class UnixEpochDateTimeConverter : DateTimeConverterBase
    {
        private static readonly DateTime epochDate = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType != JsonToken.Integer)
            {
                throw new Exception("Invalid Token");
            }

            long epochSeconds = (long)reader.Value;

            // The result keeps the Utc kind of the epoch constant.
            return epochDate + TimeSpan.FromSeconds(epochSeconds);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            TimeSpan t = (DateTime)value - epochDate;
            // The cast truncates fractions, so 1.9 seconds past the epoch writes 1; the
            // subtraction ignores Kind, so local times are treated as UTC.
            writer.WriteValue((long)t.TotalSeconds);
        }
    }
}

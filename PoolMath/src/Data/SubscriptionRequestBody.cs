using Newtonsoft.Json;

namespace PoolMath.Data
{
    /// <summary>
    /// JSON keys here are the wire format. Renaming a key means a sender still using the old name
    /// leaves that property at its default.
    /// </summary>
    public class SubscriptionRequestBody
    {
        /// <summary>
        /// int for platform linked to IAPStore platforms
        /// </summary>
        [JsonProperty("type")]
        public int Type { get; set; }

        /// <summary>
        /// Plain count, with no range check; zero or negative values are accepted as sent.
        /// </summary>
        [JsonProperty("days")]
        public int Days { get; set; }
        /// <summary>
        /// The subscription token returned to the app after purchase. For Apple,
        /// this is the ReceiptData
        /// </summary>
        [JsonProperty("token")]
        public string Token { get; set; }

        /// <summary>
        /// My "nonce" that ensures I know I am sot seeing the same request data twice.
        /// It is essentially this object's hashcode with a time factor thrown in to the
        /// mix
        /// </summary>
        [JsonProperty("nonce")]
        public int Nonce { get; set; }
    }
}

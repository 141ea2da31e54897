using Newtonsoft.Json;

namespace PoolMath.Data
{
    /// <summary>
    /// Used for the table of users to assign pushnotification tokens
    /// </summary>
    public class UserDevice : BaseDocument
    {
        /// <summary>
        /// Expected DevicePlatform values. That property is a plain string, so other values are not
        /// rejected.
        /// </summary>
        public const string PLATFORM_IOS = "ios";
        public const string PLATFORM_ANDROID = "android";
        public const string PLATFORM_UWP = "uwp";

        /// <summary>
        /// Shares the "type" field with User, whose value is "user"; this value is what tells a
        /// device apart.
        /// </summary>
        public const string TYPE_NAME = "device";

        /// <summary>
        /// The document type
        /// </summary>
        [JsonProperty("type")]
        public override string Type => TYPE_NAME;

        /// <summary>
        /// The Unique device ID
        /// </summary>
        [JsonProperty("deviceId")]
        public string DeviceId { get; set; }

        /// <summary>
        /// The device platform (ios, android, uwp...)
        /// </summary>
        [JsonProperty("devicePlatform")]
        public string DevicePlatform { get; set; }
    }
}

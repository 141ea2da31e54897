using Newtonsoft.Json;

namespace PoolMath.Data
{
    /// <summary>
    /// One sign-in of a user. Token is the secret the app then sends as the password of HTTP
    /// Basic auth, with the user id as the user name.
    /// </summary>
    public class UserAuth
    {
        [JsonProperty("token")]
        public string Token { get; set; }
    }
}

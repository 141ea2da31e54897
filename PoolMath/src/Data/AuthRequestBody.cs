/*
 * Carries the JSON body of an authentication request, giving provider, token, user, pwd and device
 * description their lowercase JSON keys.
 */
using Newtonsoft.Json;

namespace PoolMath.Data
{
	public class AuthRequestBody
	{
		[JsonProperty("provider")]
		public string Provider { get; set; }
		[JsonProperty("token")]
		public string Token { get; set; }

		[JsonProperty("user")]
		public string User { get; set; }

		[JsonProperty("pwd")]
		public string Pwd { get; set; }

		[JsonProperty("device")]
		public string DeviceDescription { get; set; }
	}
}

/*
 * Old app settings record; each new instance gets a fresh GUID id, and its timestamp and
 * subscription expiry both start at the current UTC time.
 */
using System;
using Newtonsoft.Json;

namespace PoolMath.OldModels
{
	[Serializable]
	public class AppConfig
	{
		[JsonProperty("id")]
		public string Id { get; set; }

		public AppConfig()
		{
			this.Id = Guid.NewGuid().ToString();
			this.Timestamp = new DateTimeOffset(DateTime.UtcNow);
			this.SubscriptionExpiryDate = new DateTimeOffset(DateTime.UtcNow);
		}

		public DateTimeOffset Timestamp { get; set; }

		public DateTimeOffset SubscriptionExpiryDate { get; set; }
	}
}

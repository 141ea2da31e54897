/*
 * Adds type, userId and origin JSON fields to the base model; each subclass must supply its own
 * type value.
 */
using System;
using Newtonsoft.Json;

namespace PoolMath.Data
{
	public abstract class BaseDocument : BaseModel
	{
		[JsonProperty("type")]
		public abstract string Type { get; }

		[JsonProperty("userId")]
		public string UserId { get; set; }

		[JsonProperty("origin")]
		public string Origin { get; set; }
	}
}

/*
 * Reads a bulk delete reply: a deleted count and a continuation flag.
 */
using Newtonsoft.Json;

namespace PoolMath.Data
{
	public class BulkDeleteResponse
	{
		[JsonProperty("deleted")]
		public int Deleted { get; set; }

		[JsonProperty("continuation")]
		public bool Continuation { get; set; }
	}
}

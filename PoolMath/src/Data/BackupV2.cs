/*
 * Holds a format-2 backup of pools and logs; new instances default to format 2, the current UTC
 * time and empty lists.
 */
using System;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace PoolMath.Data
{
	public class BackupV2
	{
		public int BackupFormatVersion { get; set; } = 2;
		[JsonConverter(typeof(UnixEpochDateTimeConverter))]
		public DateTime BackupDate { get; set; } = DateTime.UtcNow;

		public List<Pool> Pools { get; set; } = new List<Pool>();
		public List<Log> Logs { get; set; } = new List<Log>();
	}
}

/*
 * Distinguishes the two JSON backup layouts and deserializes each into its own type.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PoolMath.Data {
	public static class BackupLoader
	{
		public static BackupVersion DetermineVersion(string data)
		{
			JObject jo = JObject.Parse(data);
			// A top-level Configurations or TestLogs key marks V1; any other object, even an empty
			// one, counts as V2.
			if (jo != null && (jo["Configurations"] != null || jo["TestLogs"] != null))
			{
				return BackupVersion.V1;
			}          
			return BackupVersion.V2;
		}

		public static BackupV2 ParseV2(string data)
		{
			return JsonConvert.DeserializeObject<BackupV2>(data);
		}

		public static DataBackup ParseV1(string data)
		{
			return JsonConvert.DeserializeObject<DataBackup>(data);
		}
	}
}

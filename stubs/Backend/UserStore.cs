// Backend stand-in: the users it is started with (the users file) and each user's stored data
// (issued tokens, preferences, pools, logs, deletion records, subscription calls received), kept
// in memory and written to one JSON file per user under the data folder, so it survives a restart.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PoolMath.Data;

namespace Backend
{
    /// <summary>
    /// One entry of the users file.
    /// </summary>
    public class UserAccount
    {
        [JsonProperty("userName")]
        public string UserName { get; set; }

        [JsonProperty("password")]
        public string Password { get; set; }

        [JsonProperty("userId")]
        public string UserId { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("email")]
        public string Email { get; set; }

        [JsonProperty("hasAutomation")]
        public bool HasAutomation { get; set; }
    }

    /// <summary>
    /// Everything stored for one user.
    /// </summary>
    public class UserData
    {
        [JsonProperty("tokens")]
        public List<string> Tokens { get; set; } = new List<string>();

        [JsonProperty("subscriptionExpiryDate")]
        public DateTime? SubscriptionExpiryDate { get; set; }

        [JsonProperty("defPoolId")]
        public string DefaultPoolId { get; set; }

        [JsonProperty("pools")]
        public List<Pool> Pools { get; set; } = new List<Pool>();

        [JsonProperty("logs")]
        public List<Log> Logs { get; set; } = new List<Log>();

        [JsonProperty("deletes")]
        public List<DeletedDocument> Deletes { get; set; } = new List<DeletedDocument>();

        /// <summary>
        /// What subscription, subscription/log and subscription/verify/google received.
        /// </summary>
        [JsonProperty("subscriptionCalls")]
        public List<JObject> SubscriptionCalls { get; set; } = new List<JObject>();
    }

    /// <summary>
    /// Not thread-safe: the server locks around every use.
    /// </summary>
    public class UserStore
    {
        readonly List<UserAccount> accounts;
        readonly Dictionary<string, UserData> loaded = new Dictionary<string, UserData>();
        readonly string folder;

        public UserStore(string usersFile, string dataFolder)
        {
            accounts = JsonConvert.DeserializeObject<List<UserAccount>>(File.ReadAllText(usersFile)) ?? new List<UserAccount>();
            if (accounts.Any(a => string.IsNullOrEmpty(a.UserId) || string.IsNullOrEmpty(a.UserName)))
            {
                throw new InvalidDataException("Every user in " + usersFile + " needs a userName and a userId.");
            }

            folder = dataFolder;
            Directory.CreateDirectory(folder);
        }

        /// <summary>
        /// The account with this user name (case-insensitive), or null.
        /// </summary>
        public UserAccount FindByUserName(string userName) =>
            accounts.FirstOrDefault(a => string.Equals(a.UserName, userName?.Trim(), StringComparison.OrdinalIgnoreCase));

        public UserAccount FindById(string userId) => accounts.FirstOrDefault(a => a.UserId == userId);

        /// <summary>
        /// The user's data, read from its file the first time (empty when there is none).
        /// </summary>
        public UserData Get(string userId)
        {
            if (!loaded.TryGetValue(userId, out var data))
            {
                var path = PathOf(userId);
                data = File.Exists(path) ? JsonConvert.DeserializeObject<UserData>(File.ReadAllText(path)) : null;
                loaded[userId] = data ??= new UserData();
            }

            return data;
        }

        /// <summary>
        /// Writes the user's data to its file (through a temporary file, so a crash leaves the old one).
        /// </summary>
        public void Save(string userId)
        {
            var path = PathOf(userId);
            File.WriteAllText(path + ".tmp", JsonConvert.SerializeObject(Get(userId), Formatting.Indented));
            File.Move(path + ".tmp", path, true);
        }

        string PathOf(string userId) => Path.Combine(folder, Uri.EscapeDataString(userId) + ".json");
    }
}

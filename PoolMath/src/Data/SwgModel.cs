using System.Collections.Generic;
using Newtonsoft.Json;

namespace PoolMath.Data
{
    /// <summary>
    /// A salt water chlorine generator model and its rated output.
    /// </summary>
    public class SwgModel : BaseDocument
    {
        public const string TYPE_NAME = "swgmodel";

        public override string Type => TYPE_NAME;

        [JsonProperty("manufacturer")]
        public string Manufacturer { get; set; }

        [JsonProperty("model")]
        public string Model { get; set; }

        /// <summary>
        /// Pounds of chlorine made per day at 100% for 24 hours.
        /// </summary>
        [JsonProperty("lbsPerDay")]
        public double LbsPerDay { get; set; }

        /// <summary>
        /// The local default list, used until the list is fetched from datatypes/swgtypes.
        /// </summary>
        public static readonly List<SwgModel> Types = new List<SwgModel>
        {
            Create("hayward-t9", "Hayward", "AquaRite T-CELL-9", 0.98),
            Create("hayward-t15", "Hayward", "AquaRite T-CELL-15", 1.47),
            Create("pentair-ic20", "Pentair", "IntelliChlor IC20", 0.70),
            Create("pentair-ic40", "Pentair", "IntelliChlor IC40", 1.40),
            Create("pentair-ic60", "Pentair", "IntelliChlor IC60", 2.00),
        };

        static SwgModel Create(string id, string manufacturer, string model, double lbsPerDay) =>
            new SwgModel { Id = id, Manufacturer = manufacturer, Model = model, LbsPerDay = lbsPerDay };
    }
}

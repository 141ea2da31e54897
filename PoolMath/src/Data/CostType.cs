using System.Collections.Generic;
using Newtonsoft.Json;

namespace PoolMath.Data
{
    /// <summary>
    /// Groups of expense kinds; the numbers are what the backend stores.
    /// </summary>
    public enum CostTypeCategory
    {
        CHEMICALS,
        EQUIPMENT,
        SERVICE,
        UTILITIES,
        OTHER
    }

    /// <summary>
    /// A kind of expense. The app starts from the list in Costs.Types and may refresh it from
    /// datatypes/costtypes.
    /// </summary>
    public class CostType : BaseDocument
    {
        public const string TYPE_NAME = "costtype";

        public override string Type => TYPE_NAME;

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("category")]
        public CostTypeCategory Category { get; set; }

        /// <summary>
        /// Whether a cost of this kind also records the quantity bought.
        /// </summary>
        [JsonProperty("trackAmount")]
        public bool TrackAmount { get; set; }

        /// <summary>
        /// Units offered for the quantity, first one the default.
        /// </summary>
        [JsonProperty("measurementUnits")]
        public List<string> MeasurementUnits { get; set; } = new List<string>();
    }
}

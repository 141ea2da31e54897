using Newtonsoft.Json;

namespace PoolMath.Data
{
    /// <summary>
    /// A chemical added to the water, or chlorine made by an SWG run (Unit gpd, Amount in ppm FC).
    /// </summary>
    public class ChemicalLog : Log
    {
        public const string API_ROUTE = "chemlogs";
        public const string TYPE_NAME = "chemlog";

        public override string Type => TYPE_NAME;

        public override string ApiRoute => API_ROUTE;

        /// <summary>
        /// Null until a chemical is chosen.
        /// </summary>
        [JsonProperty("chemical")]
        public ChemicalAdditionType? Chemical { get; set; }

        [JsonProperty("amount")]
        public double? Amount { get; set; }

        [JsonProperty("unit")]
        public UnitOfMeasurement Unit { get; set; }

        /// <summary>
        /// Product strength for percentage products (bleach, polyquat), or the cell percent of an
        /// SWG run.
        /// </summary>
        [JsonProperty("percent")]
        public double? Percent { get; set; }

        /// <summary>
        /// Hours an SWG ran.
        /// </summary>
        [JsonProperty("runTime")]
        public double? RunTime { get; set; }

        /// <summary>
        /// Amount in the smallest unit of its kind (grams or millilitres), set by NormalizeAmount.
        /// </summary>
        [JsonProperty("normalizedAmount")]
        public double? NormalizedAmount { get; set; }

        static readonly string[] trackable =
        {
            nameof(LogTimestamp), nameof(Chemical), nameof(Amount), nameof(Unit), nameof(Percent),
            nameof(RunTime)
        };

        [JsonIgnore]
        public override string[] DirtyStateTrackableProperties => trackable;

        /// <summary>
        /// Sets NormalizedAmount from Amount and Unit through Calculator.NormalizeAmountToSmallest,
        /// e.g. 1 gallon gives 3785.41 ml; units with nothing smaller (ppm, gpd) keep the amount.
        /// No amount gives null.
        /// </summary>
        public void NormalizeAmount()
        {
            NormalizedAmount = Amount.HasValue
                ? Calculator.NormalizeAmountToSmallest(Unit, Amount.Value)
                : (double?)null;
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace PoolMath.Data
{
    /// <summary>
    /// An expense, of one of the CostType kinds (see Costs).
    /// </summary>
    public class CostLog : Log
    {
        public const string API_ROUTE = "costlogs";
        public const string TYPE_NAME = "costlog";

        public override string Type => TYPE_NAME;

        public override string ApiRoute => API_ROUTE;

        /// <summary>
        /// Id of the CostType, e.g. "fc-bleach" or "misc".
        /// </summary>
        [JsonProperty("costTypeId")]
        public string CostTypeId { get; set; }

        /// <summary>
        /// The money spent.
        /// </summary>
        [JsonProperty("cost")]
        public double? Cost { get; set; }

        /// <summary>
        /// Quantity bought, in MeasurementUnit; only for types that track an amount.
        /// </summary>
        [JsonProperty("amount")]
        public double? Amount { get; set; }

        /// <summary>
        /// One of the type's MeasurementUnits.
        /// </summary>
        [JsonProperty("measurementUnit")]
        public string MeasurementUnit { get; set; }

        /// <summary>
        /// Amount in the smallest unit of its kind (grams or millilitres) where MeasurementUnit is
        /// a chemical unit; set by NormalizeAmount.
        /// </summary>
        [JsonProperty("normalizedAmount")]
        public double? NormalizedAmount { get; set; }

        /// <summary>
        /// Strength of the bleach bought ("fc-bleach" only).
        /// </summary>
        [JsonProperty("bleachPercent")]
        public double? BleachPercent { get; set; }

        /// <summary>
        /// Free text ("misc" only).
        /// </summary>
        [JsonProperty("description")]
        public string Description { get; set; }

        /// <summary>
        /// BleachPercent is left out: the editor fills it from the pool as soon as it shows.
        /// </summary>
        static readonly string[] trackable =
        {
            nameof(LogTimestamp), nameof(CostTypeId), nameof(Cost), nameof(Amount),
            nameof(MeasurementUnit), nameof(Description)
        };

        [JsonIgnore]
        public override string[] DirtyStateTrackableProperties => trackable;

        /// <summary>
        /// Sets NormalizedAmount: null when there is no amount or the type (looked up in costTypes)
        /// tracks none; grams or millilitres when MeasurementUnit is a key of
        /// ChemicalTypes.UnitsOfMeasurement in any case ("gal", "L", "lbs" ...); otherwise the
        /// amount as it is (e.g. kWh).
        /// </summary>
        public void NormalizeAmount(IEnumerable<CostType> costTypes)
        {
            var type = Costs.GetType(costTypes, CostTypeId);
            if (!Amount.HasValue || type == null || !type.TrackAmount)
            {
                NormalizedAmount = null;
                return;
            }

            var unit = ChemicalTypes.UnitsOfMeasurement.FirstOrDefault(u => string.Equals(u.Key, MeasurementUnit, StringComparison.OrdinalIgnoreCase));
            NormalizedAmount = unit != null
                ? Calculator.NormalizeAmountToSmallest(unit.Value, Amount.Value)
                : Amount.Value;
        }
    }
}

using Newtonsoft.Json;

namespace PoolMath.Data
{
    /// <summary>
    /// A water test. Readings are nullable, so a reading left blank stays apart from a real zero.
    /// </summary>
    public class TestLog : Log
    {
        public const string API_ROUTE = "testlogs";
        public const string TYPE_NAME = "testlog";

        public override string Type => TYPE_NAME;

        public override string ApiRoute => API_ROUTE;

        [JsonProperty("freeChlorine")]
        public double? FreeChlorine { get; set; }

        [JsonProperty("combinedChlorine")]
        public double? CombinedChlorine { get; set; }

        [JsonProperty("ph")]
        public double? Ph { get; set; }

        [JsonProperty("totalAlkalinity")]
        public double? TotalAlkalinity { get; set; }

        [JsonProperty("calciumHardness")]
        public double? CalciumHardness { get; set; }

        [JsonProperty("cya")]
        public double? Cya { get; set; }

        [JsonProperty("salt")]
        public double? Salt { get; set; }

        [JsonProperty("borates")]
        public double? Borates { get; set; }

        [JsonProperty("waterTemp")]
        public double? WaterTemp { get; set; }

        /// <summary>
        /// Scale of WaterTemp: Metric is °C, anything else °F. Null when not chosen.
        /// </summary>
        [JsonProperty("waterTempUnits")]
        public Units? WaterTempUnits { get; set; }

        /// <summary>
        /// Calcite saturation index, as calculated when the log was saved.
        /// </summary>
        [JsonProperty("csi")]
        public double? CSI { get; set; }

        /// <summary>
        /// WaterTempUnits is left out: the editor's unit picker writes it back as soon as it shows.
        /// </summary>
        static readonly string[] trackable =
        {
            nameof(LogTimestamp), nameof(FreeChlorine), nameof(CombinedChlorine), nameof(Ph),
            nameof(TotalAlkalinity), nameof(CalciumHardness), nameof(Cya), nameof(Salt),
            nameof(Borates), nameof(WaterTemp)
        };

        [JsonIgnore]
        public override string[] DirtyStateTrackableProperties => trackable;

        /// <summary>
        /// CSI through Calculator.CalculateCSI, with WaterTemp read in temperatureUnits. A reading
        /// missing here is taken from the pool's latest one (Overview), except the temperature,
        /// whose scale there is unknown. Null when pH, TA, CH or the temperature is still missing.
        /// Missing CYA and borates count as 0 and missing salt as 1000 ppm, as on the CSI advice page.
        /// </summary>
        public double? CalculateCSI(Pool pool, Units temperatureUnits)
        {
            var overview = pool?.Overview;
            var ph = Ph ?? overview?.Ph;
            var ta = TotalAlkalinity ?? overview?.TotalAlkalinity;
            var ch = CalciumHardness ?? overview?.CalciumHardness;

            if (!ph.HasValue || !ta.HasValue || !ch.HasValue || !WaterTemp.HasValue)
            {
                return null;
            }

            return Calculator.CalculateCSI(
                ph.Value,
                (int)ta.Value,
                (int)ch.Value,
                (int)(Cya ?? overview?.Cya ?? 0),
                Salt ?? overview?.Salt ?? 1000,
                Borates ?? overview?.Borates ?? 0,
                (int)WaterTemp.Value,
                temperatureUnits);
        }
    }
}

using System;
using System.Security.Cryptography;
using Newtonsoft.Json;

namespace PoolMath.Data
{
    /// <summary>
    /// A pool's settings (size, products, targets, what to track and remind) and its Overview of
    /// latest readings. Ranges to test against come from SuggestedValues.
    /// </summary>
    public class Pool : BaseDocument
    {
        public const string TYPE_NAME = "pool";

        /// <summary>
        /// Address a share code is appended to by GetShareUrl.
        /// </summary>
        public const string SHARE_URL_BASE = "https://www.cydebex.example/share/";

        public override string Type => TYPE_NAME;

        [JsonProperty("name")]
        public string Name { get; set; }

        #region Size and units

        /// <summary>
        /// Unit system for amounts and temperatures shown for this pool.
        /// </summary>
        [JsonProperty("units")]
        public Units Units { get; set; }

        /// <summary>
        /// Unit of Volume: gallons (US), liters (Metric) or imperial gallons.
        /// </summary>
        [JsonProperty("poolVolumeUnit")]
        public Units PoolVolumeUnit { get; set; }

        [JsonProperty("volume")]
        public long Volume { get; set; }

        /// <summary>
        /// Temperature scale last chosen for water tests; null until one is chosen.
        /// </summary>
        [JsonProperty("waterTempUnitDefault")]
        public Units? WaterTempUnitDefault { get; set; }

        [JsonProperty("alwaysShowPoolVolume")]
        public bool AlwaysShowPoolVolume { get; set; }

        #endregion

        #region Build, chemistry and products

        [JsonProperty("buildType")]
        public PoolBuildType BuildType { get; set; } = PoolBuildType.Plaster;

        [JsonProperty("chemistryType")]
        public PoolChemistryType ChemistryType { get; set; }

        [JsonProperty("sanitizerType")]
        public SanitizerType SanitizerType { get; set; }

        [JsonProperty("bleachPercent")]
        public double BleachPercent { get; set; } = 6;

        [JsonProperty("bleachJugSize")]
        public BleachJugSize BleachJugSize { get; set; } = BleachJugSize.Oz121;

        /// <summary>
        /// Rated output of the pool's SWG, pounds of chlorine per day.
        /// </summary>
        [JsonProperty("swgLbsPerDay")]
        public double? SwgLbsPerDay { get; set; }

        [JsonProperty("phUpType")]
        public PhUpType PhUpType { get; set; }

        [JsonProperty("phDownType")]
        public PhDownType PhDownType { get; set; } = PhDownType.Baume31;

        [JsonProperty("cyaType")]
        public CyaType CyaType { get; set; }

        [JsonProperty("calciumHardnessType")]
        public CalciumHardnessType CalciumHardnessType { get; set; }

        [JsonProperty("boratesType")]
        public BoratesType BoratesType { get; set; }

        #endregion

        #region Targets and ranges

        /// <summary>
        /// Targets the user set on the advice pages; UpdateSuggestedTargets fills the unset ones.
        /// </summary>
        [JsonProperty("freeChlorineTarget")]
        public double? FreeChlorineTarget { get; set; }

        [JsonProperty("freeChlorineSLAMTarget")]
        public double? FreeChlorineSLAMTarget { get; set; }

        [JsonProperty("phTarget")]
        public double? PhTarget { get; set; }

        [JsonProperty("totalAlkalinityTarget")]
        public double? TotalAlkalinityTarget { get; set; }

        [JsonProperty("calciumHardnessTarget")]
        public double? CalciumHardnessTarget { get; set; }

        [JsonProperty("cyaTarget")]
        public double? CyaTarget { get; set; }

        [JsonProperty("saltTarget")]
        public double? SaltTarget { get; set; }

        [JsonProperty("boratesTarget")]
        public double? BoratesTarget { get; set; }

        /// <summary>
        /// Salt, borate and CSI ranges have no suggestion table, so they are kept per pool.
        /// </summary>
        [JsonProperty("saltMin")]
        public double? SaltMin { get; set; }

        [JsonProperty("saltMax")]
        public double? SaltMax { get; set; }

        [JsonProperty("boratesMin")]
        public double? BoratesMin { get; set; }

        [JsonProperty("boratesMax")]
        public double? BoratesMax { get; set; }

        [JsonProperty("csiMin")]
        public double? CsiMin { get; set; } = -0.6;

        [JsonProperty("csiMax")]
        public double? CsiMax { get; set; } = 0.6;

        /// <summary>
        /// CYA typed on the free chlorine advice page, for suggestions when there is no CYA test.
        /// </summary>
        [JsonProperty("cyaEntered")]
        public double? CyaEntered { get; set; }

        /// <summary>
        /// While set, suggestions use CyaEntered even when a CYA test exists. Not saved.
        /// </summary>
        [JsonIgnore]
        public bool UseCyaEntered { get; set; }

        [JsonProperty("hideIdealRangeAlerts")]
        public bool HideIdealRangeAlerts { get; set; }

        [JsonProperty("hideRecommendedRangeAlerts")]
        public bool HideRecommendedRangeAlerts { get; set; }

        #endregion

        #region Tracking and reminders

        [JsonProperty("trackCombinedChlorine")]
        public bool TrackCombinedChlorine { get; set; }

        [JsonProperty("trackSalt")]
        public bool TrackSalt { get; set; }

        [JsonProperty("trackBorates")]
        public bool TrackBorates { get; set; }

        [JsonProperty("trackWaterTemp")]
        public bool TrackWaterTemp { get; set; } = true;

        [JsonProperty("trackCSI")]
        public bool TrackCSI { get; set; }

        [JsonProperty("trackPressure")]
        public bool TrackPressure { get; set; }

        [JsonProperty("trackFlowRate")]
        public bool TrackFlowRate { get; set; }

        [JsonProperty("trackSWGCellPercent")]
        public bool TrackSWGCellPercent { get; set; }

        [JsonProperty("trackBackwashed")]
        public bool TrackBackwashed { get; set; } = true;

        [JsonProperty("trackBrushed")]
        public bool TrackBrushed { get; set; } = true;

        [JsonProperty("trackCleanedFilter")]
        public bool TrackCleanedFilter { get; set; } = true;

        [JsonProperty("trackVacuumed")]
        public bool TrackVacuumed { get; set; } = true;

        /// <summary>
        /// A chore is overdue RemindXDays after it was last logged (7 when unset).
        /// </summary>
        [JsonProperty("remindBackwashed")]
        public bool RemindBackwashed { get; set; }

        [JsonProperty("remindBackwashedDays")]
        public int? RemindBackwashedDays { get; set; }

        [JsonProperty("remindBrushed")]
        public bool RemindBrushed { get; set; }

        [JsonProperty("remindBrushedDays")]
        public int? RemindBrushedDays { get; set; }

        [JsonProperty("remindCleanedFilter")]
        public bool RemindCleanedFilter { get; set; }

        [JsonProperty("remindCleanedFilterDays")]
        public int? RemindCleanedFilterDays { get; set; }

        [JsonProperty("remindVacuumed")]
        public bool RemindVacuumed { get; set; }

        [JsonProperty("remindVacuumedDays")]
        public int? RemindVacuumedDays { get; set; }

        #endregion

        #region Weather and sharing

        /// <summary>
        /// Whether the backend adds the weather at WeatherLocationId to this pool's logs.
        /// </summary>
        [JsonProperty("logWeather")]
        public bool LogWeather { get; set; }

        [JsonProperty("weatherLocationId")]
        public string WeatherLocationId { get; set; }

        [JsonProperty("zip")]
        public string Zip { get; set; }

        [JsonProperty("latitude")]
        public double? Latitude { get; set; }

        [JsonProperty("longitude")]
        public double? Longitude { get; set; }

        /// <summary>
        /// Whether the pool can be viewed through its share link.
        /// </summary>
        [JsonProperty("shareWithCode")]
        public bool ShareWithCode { get; set; }

        [JsonProperty("shareCode")]
        public string ShareCode { get; set; }

        /// <summary>
        /// The owner declined to share the pool's data for research.
        /// </summary>
        [JsonProperty("shareDataOptOut")]
        public bool ShareDataOptOut { get; set; }

        const string shareCodeChars = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";

        /// <summary>
        /// Gives the pool a new random 8-character ShareCode (letters and digits that can't be
        /// mistaken for one another); an old link stops working once the pool is saved.
        /// </summary>
        public void GenerateShareCode()
        {
            var bytes = new byte[8];
            using (var rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(bytes);
            }

            var code = new char[bytes.Length];
            for (int i = 0; i < bytes.Length; i++)
            {
                code[i] = shareCodeChars[bytes[i] % shareCodeChars.Length];
            }

            ShareCode = new string(code);
        }

        /// <summary>
        /// Link to the shared pool, or null while sharing is off or there is no code.
        /// </summary>
        public string GetShareUrl()
        {
            if (!ShareWithCode || string.IsNullOrEmpty(ShareCode))
            {
                return null;
            }

            return SHARE_URL_BASE + Uri.EscapeDataString(ShareCode);
        }

        #endregion

        #region Overview and suggestions

        /// <summary>
        /// Latest readings, kept by the backend; never null for a new pool.
        /// </summary>
        [JsonProperty("overview")]
        public Overview Overview { get; set; } = new Overview();

        ChemicalTypes.SuggestedValues suggestedValues;

        /// <summary>
        /// Ranges and targets from ChemicalTypes.GetSuggestedValues for this build type, chemistry
        /// and CYA (see UpdateSuggestedTargets); computed on first use.
        /// </summary>
        [JsonIgnore]
        public ChemicalTypes.SuggestedValues SuggestedValues => suggestedValues ?? (suggestedValues = CalculateSuggestedValues());

        /// <summary>
        /// CYA the suggestions are based on: CyaEntered while UseCyaEntered is set, else the last
        /// CYA test, else CyaEntered, else 0.
        /// </summary>
        double SuggestionCya()
        {
            if (UseCyaEntered && CyaEntered.HasValue)
            {
                return CyaEntered.Value;
            }

            return Overview?.Cya ?? CyaEntered ?? 0;
        }

        ChemicalTypes.SuggestedValues CalculateSuggestedValues() =>
            ChemicalTypes.GetSuggestedValues(BuildType, ChemistryType, SuggestionCya());

        /// <summary>
        /// Recomputes SuggestedValues from the current build type, chemistry and CYA. With
        /// fillMissingTargets, each target not set yet (FC, SLAM, pH, TA, CH, CYA) takes its
        /// suggested value; targets already set are left alone.
        /// </summary>
        public void UpdateSuggestedTargets(bool fillMissingTargets)
        {
            var values = suggestedValues = CalculateSuggestedValues();

            if (!fillMissingTargets)
            {
                return;
            }

            FreeChlorineTarget = FreeChlorineTarget ?? values.FreeChlorineTarget;
            FreeChlorineSLAMTarget = FreeChlorineSLAMTarget ?? values.FreeChlorineShock;
            PhTarget = PhTarget ?? values.PhTarget;
            TotalAlkalinityTarget = TotalAlkalinityTarget ?? values.TotalAlkalinityTarget;
            CalciumHardnessTarget = CalciumHardnessTarget ?? values.CalciumHardnessTarget;
            CyaTarget = CyaTarget ?? values.CyaTarget;
        }

        #endregion

        #region Descriptions

        /// <summary>
        /// "Target: 3.0 ↔ 7.0", with the last reading after it when includeLast, e.g.
        /// "Target: 3.0 ↔ 7.0   (4.5 • 2 days ago)". Null when there is nothing to say.
        /// </summary>
        public string GetFreeChlorineTargetDescription(bool includeLast) =>
            Describe(SuggestedValues?.FreeChlorineMin, SuggestedValues?.FreeChlorineMax, "0.0", includeLast, Overview?.FreeChlorine, Overview?.LastFC);

        public string GetCombinedChlorineTargetDescription(bool includeLast) =>
            Describe(null, SuggestedValues?.CombinedChlorineMax, "0.0", includeLast, Overview?.CombinedChlorine, Overview?.LastCC);

        public string GetPhTargetDescription(bool includeLast) =>
            Describe(SuggestedValues?.PhMin, SuggestedValues?.PhMax, "0.0", includeLast, Overview?.Ph, Overview?.LastPH);

        public string GetTotalAlkalinityTargetDescription(bool includeLast) =>
            Describe(SuggestedValues?.TotalAlkalinityMin, SuggestedValues?.TotalAlkalinityMax, "0", includeLast, Overview?.TotalAlkalinity, Overview?.LastTA);

        public string GetCalciumHardnessTargetDescription(bool includeLast) =>
            Describe(SuggestedValues?.CalciumHardnessMin, SuggestedValues?.CalciumHardnessMax, "0", includeLast, Overview?.CalciumHardness, Overview?.LastCH);

        public string GetCyaTargetDescription(bool includeLast) =>
            Describe(SuggestedValues?.CyaMin, SuggestedValues?.CyaMax, "0", includeLast, Overview?.Cya, Overview?.LastCYA);

        public string GetSaltTargetDescription(bool includeLast) =>
            Describe(SaltMin, SaltMax, "0", includeLast, Overview?.Salt, Overview?.LastSalt);

        public string GetBoratesTargetDescription(bool includeLast) =>
            Describe(BoratesMin, BoratesMax, "0", includeLast, Overview?.Borates, Overview?.LastBorates);

        /// <summary>
        /// "Last: 82° • 2 days ago"; null without a reading. Likewise for the other readings that
        /// have no target.
        /// </summary>
        public string GetWaterTempTargetDescription() =>
            DescribeLast(Overview?.WaterTemp?.ToString("0") + "°", Overview?.LastWaterTemp, Overview?.WaterTemp.HasValue);

        public string GetPressureTargetDescription() =>
            DescribeLast(Overview?.Pressure?.ToString("0.#"), Overview?.LastPressure, Overview?.Pressure.HasValue);

        public string GetFlowRateTargetDescription() =>
            DescribeLast(Overview?.FlowRate?.ToString("0.#"), Overview?.LastFlowRate, Overview?.FlowRate.HasValue);

        public string GetPumpRunTimeTargetDescription() =>
            DescribeLast(FormatMinutes(Overview?.PumpRunTime), Overview?.LastPumpRunTime, Overview?.PumpRunTime.HasValue);

        public string GetSWGCellPercentTargetDescription() =>
            DescribeLast(Overview?.SWGCellPercent + "%", Overview?.LastSWGCellPercent, Overview?.SWGCellPercent.HasValue);

        /// <summary>
        /// "Last: 3 days ago" for the chore; null when it was never logged.
        /// </summary>
        public string GetLastBackwashedDescription() => DescribeWhen(Overview?.LastBackwashed);

        public string GetLastBrushedDescription() => DescribeWhen(Overview?.LastBrushed);

        public string GetLastCleanedFilterDescription() => DescribeWhen(Overview?.LastCleanedFilter);

        public string GetLastVacuumedDescription() => DescribeWhen(Overview?.LastVacuumed);

        public string GetLastOpenedDescription() => DescribeWhen(Overview?.LastOpened);

        public string GetLastClosedDescription() => DescribeWhen(Overview?.LastClosed);

        static string Describe(double? min, double? max, string format, bool includeLast, double? last, DateTime? lastTime)
        {
            string text = null;
            if (min.HasValue && max.HasValue)
            {
                text = $"Target: {min.Value.ToString(format)} ↔ {max.Value.ToString(format)}";
            }
            else if (max.HasValue)
            {
                text = $"Target: {max.Value.ToString(format)}";
            }

            if (includeLast && last.HasValue)
            {
                var reading = last.Value.ToString(format) + (lastTime.HasValue ? " • " + Ago(lastTime.Value) : string.Empty);
                text = text == null ? $"Last: {reading}" : $"{text}   ({reading})";
            }

            return text;
        }

        static string DescribeLast(string reading, DateTime? lastTime, bool? hasReading)
        {
            if (hasReading != true)
            {
                return null;
            }

            return "Last: " + reading + (lastTime.HasValue ? " • " + Ago(lastTime.Value) : string.Empty);
        }

        static string DescribeWhen(DateTime? when) => when.HasValue ? "Last: " + Ago(when.Value) : null;

        static string FormatMinutes(int? minutes)
        {
            if (!minutes.HasValue)
            {
                return null;
            }

            var time = TimeSpan.FromMinutes(minutes.Value);
            return time.TotalHours >= 1 ? $"{(int)time.TotalHours}h {time.Minutes:00}m" : $"{time.Minutes}m";
        }

        /// <summary>
        /// How long ago a UTC time was, e.g. "just now", "5 minutes ago", "yesterday", "3 days
        /// ago", "2 months ago".
        /// </summary>
        static string Ago(DateTime utc)
        {
            if (utc.Kind == DateTimeKind.Local)
            {
                utc = utc.ToUniversalTime();
            }

            var span = DateTime.UtcNow - utc;
            if (span.TotalMinutes < 1) return "just now";
            if (span.TotalHours < 1) return Plural((int)span.TotalMinutes, "minute") + " ago";
            if (span.TotalDays < 1) return Plural((int)span.TotalHours, "hour") + " ago";
            if (span.TotalDays < 2) return "yesterday";
            if (span.TotalDays < 30) return Plural((int)span.TotalDays, "day") + " ago";
            if (span.TotalDays < 365) return Plural((int)(span.TotalDays / 30), "month") + " ago";
            return Plural((int)(span.TotalDays / 365), "year") + " ago";
        }

        static string Plural(int count, string unit) => count == 1 ? $"one {unit}" : $"{count} {unit}s";

        #endregion
    }
}

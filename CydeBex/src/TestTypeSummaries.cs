/*
 * Builds per-test-type summaries for a pool. Each concrete subclass picks one TestLog reading, one
 * ChemicalLevelType and the addition types that count toward it, and the abstract base does the
 * rest in its constructor. The base keeps the logs that have that reading and records their high,
 * low and average. It then normalizes the chemical logs, groups the matched additions by display
 * name, and turns each group into a TestTypeAdditionSummary with a friendly total and a ppm
 * effect. The ppm effect is computed against DataClient.Instance.CurrentPool, so that pool must be
 * set when a summary is constructed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PoolMath;
using PoolMath.Data;

namespace CydeBex
{
    /// <summary>
    /// Summarizes cyanuric acid readings. Trichlor and Dichlor count alongside plain stabilizer
    /// products, and each one's ppm comes only from the CyA effect that EffectsOf reports for it.
    /// </summary>
    public class CyaTypeSummary : TestTypeSummary
    {
        public CyaTypeSummary(Units units, IEnumerable<TestLog> testLogs, IEnumerable<ChemicalLog> chemicalLogs) : base(units, testLogs, chemicalLogs, null)
        {
        }
        public override string TestResultFormat => "0";

        public override double? GetTestResult(TestLog log)
        {
            return log.Cya;
        }

        public override ChemicalLevelType ChemicalType => ChemicalLevelType.CyA;

        public override bool MatchesChemicalAdditionType(ChemicalAdditionType additionType)
        {
            switch (additionType)
            {
                case ChemicalAdditionType.Trichlor:
                case ChemicalAdditionType.Dichlor:
                case ChemicalAdditionType.Cya:
                case ChemicalAdditionType.LiquidCyaAdjustment:
                case ChemicalAdditionType.DryStabilizer:
                case ChemicalAdditionType.LiquidStabilizer:
                    return true;
                default:
                    return false;
            }
        }
    }

    public class SaltTypeSummary : TestTypeSummary
    {
        public SaltTypeSummary(Units units, IEnumerable<TestLog> testLogs, IEnumerable<ChemicalLog> chemicalLogs) : base(units, testLogs, chemicalLogs, null)
        {
        }
        public override string TestResultFormat => "0";

        public override double? GetTestResult(TestLog log)
        {
            return log.Salt;
        }

        public override ChemicalLevelType ChemicalType => ChemicalLevelType.Salt;

        /// <summary>
        /// Matches many chlorine products besides salt itself. A matched addition adds only the
        /// Salt-typed part of its calculated effects to the ppm figure.
        /// </summary>
        public override bool MatchesChemicalAdditionType(ChemicalAdditionType additionType)
        {
            switch (additionType)
            {
                case ChemicalAdditionType.BleachLiquid:
                case ChemicalAdditionType.Trichlor:
                case ChemicalAdditionType.Dichlor:
                case ChemicalAdditionType.CalciumHypoChlorite:
                case ChemicalAdditionType.Salt:
                case ChemicalAdditionType.TruChlor:
                case ChemicalAdditionType.NaturesChoiceGreen:
                case ChemicalAdditionType.TriShockShock:
                case ChemicalAdditionType.TriShockChlor:
                case ChemicalAdditionType.TabChloro:
                case ChemicalAdditionType.Bleach:
                case ChemicalAdditionType.CalHypo48:
                case ChemicalAdditionType.CalHypo53:
                case ChemicalAdditionType.CalHypo65:
                case ChemicalAdditionType.CalHypo73:
                case ChemicalAdditionType.LithiumHypo:
                case ChemicalAdditionType.ChlorineGas:
                    return true;
                default:
                    return false;
            }
        }
    }

    public class BorTypeSummary : TestTypeSummary
    {
        public BorTypeSummary(Units units, IEnumerable<TestLog> testLogs, IEnumerable<ChemicalLog> chemicalLogs) : base(units, testLogs, chemicalLogs, null)
        {
        }
        public override string TestResultFormat => "0";

        public override double? GetTestResult(TestLog log)
        {
            return log.Borates;
        }

        public override ChemicalLevelType ChemicalType => ChemicalLevelType.Borates;

        public override bool MatchesChemicalAdditionType(ChemicalAdditionType additionType)
        {
            switch (additionType)
            {
                case ChemicalAdditionType.Borates:
                case ChemicalAdditionType.LiquidBorateAdjustment:
                case ChemicalAdditionType.BorateAdjustment:
                case ChemicalAdditionType.Borax:
                case ChemicalAdditionType.BoricAcid:
                case ChemicalAdditionType.TetraboratePentahydrate:
                    return true;
                default:
                    return false;
            }
        }
    }

    /// <summary>
    /// Keeps the base "0.0" result format. It matches no additions, so its Additions list holds
    /// only entries from ProvideMoreAdditions.
    /// </summary>
    public class TempTypeSummary : TestTypeSummary
    {
        public TempTypeSummary(Units units, IEnumerable<TestLog> testLogs, IEnumerable<ChemicalLog> chemicalLogs) : base(units, testLogs, chemicalLogs, null)
        {
        }

        public override double? GetTestResult(TestLog log)
        {
            return log.WaterTemp;
        }

        public override ChemicalLevelType ChemicalType => ChemicalLevelType.WaterTemp;

        public override bool MatchesChemicalAdditionType(ChemicalAdditionType additionType)
        {
            return false;
        }
    }

    public class CSITypeSummary : TestTypeSummary
    {
        public CSITypeSummary(Units units, IEnumerable<TestLog> testLogs, IEnumerable<ChemicalLog> chemicalLogs) : base(units, testLogs, chemicalLogs, null)
        {
        }
        public override string TestResultFormat => "0.00";

        public override double? GetTestResult(TestLog log)
        {
            return log.CSI;
        }

        /// <summary>
        /// Reporting WaterTemp here makes ShowPpm false for CSI summaries, and FormatPpm appends "
        /// ppm" rather than treating the value as an index.
        /// </summary>
        public override ChemicalLevelType ChemicalType => ChemicalLevelType.WaterTemp;

        public override bool MatchesChemicalAdditionType(ChemicalAdditionType additionType)
        {
            return false;
        }
    }

    /// <summary>
    /// The constructor calls the abstract members GetTestResult, MatchesChemicalAdditionType,
    /// ChemicalType and ProvideMoreAdditions before any subclass constructor body runs. Overrides
    /// must therefore depend only on their arguments, not on subclass state.
    /// </summary>
    public abstract class TestTypeSummary
    {
        public TestTypeSummary(Units units, IEnumerable<TestLog> testLogs, IEnumerable<ChemicalLog> chemicalLogs, IEnumerable<ScheduleDayCalculation> scheduleDayCalculations)
        {
            Units = units;
            // A null argument (which every subclass shown passes) leaves the initializer's empty
            // list in place, so the later Any() check stays safe.
            if (scheduleDayCalculations != null)
            {
                ScheduleDayCalculations = scheduleDayCalculations.ToList();
            }

            // Logs without this test's reading are dropped. When none remain, High, Low and
            // Average stay 0 and format as zeros.
            TestLogs = testLogs.Where(t => GetTestResult(t) != null).ToList();
            if (TestLogs.Any())
            {
                // The query is lazy, so Max, Min and Average each re-run GetTestResult over the
                // list.
                var values = TestLogs.Select(l => GetTestResult(l).GetValueOrDefault());
                High = values.Max();
                Low = values.Min();
                Average = values.Average();
            }

            // Additions are rebuilt when there are chemical logs or schedule calculations. With
            // only schedule calculations, the grouping yields nothing and only
            // ProvideMoreAdditions entries are added.
            if (chemicalLogs.Any() || ScheduleDayCalculations.Any())
            {
                foreach (var chemicalLog in chemicalLogs)
                {
                    // Runs on every chemical log, matched or not, and mutates the caller's
                    // objects. It must precede the grouping, which sums NormalizedAmount.
                    chemicalLog.NormalizeAmount();
                }

                // Groups are keyed by display text. For example, three Bleach logs at 8.25%, 8.25%
                // and 6% form two groups, "<name> • 8.25%" and "<name> • 6%". Unit, percent and
                // addition type come from each group's first log, so the amounts summed in a group
                // are assumed to share that unit.
                var results = chemicalLogs.Where(l => l.Chemical != null && MatchesChemicalAdditionType(l.Chemical.Value))
                                                .GroupBy(l =>
                                                {
                                                    var name = GetChemName(l.Chemical.Value);

                                                    // A null or non-positive percent adds no suffix, so
                                                    // such bleach logs merge into one unsuffixed group.
                                                    var bleachText = (l.Chemical.Value == ChemicalAdditionType.Bleach || l.Chemical.Value == ChemicalAdditionType.BleachLiquid)
                                                        && l.Percent != null && l.Percent.Value > 0
                                                            ? $" • {l.Percent.Value}%"
                                                            : string.Empty;

                                                    return $"{name}{bleachText}";
                                                })
                                                .Select(g => new TestTypeAdditionSummary
                                                {
                                                    Name = g.Key,
                                                    Type = ChemicalType,
                                                    AdditionType = g.First().Chemical.Value,
                                                    UnitOfMeasurement = g.First().Unit,
                                                    NormalizedTotal = g.Sum(i => i.NormalizedAmount.GetValueOrDefault()),
                                                    BleachPercent = g.First().Percent.GetValueOrDefault(),
                                                    Total = FriendlyNormalizedAmount(g.Sum(i=>i.NormalizedAmount.GetValueOrDefault()), g.First().Unit, g.First().Chemical.Value),
                                                    Ppm = Ppm(g.Sum(i=>i.NormalizedAmount).GetValueOrDefault(), g.First().Percent ?? -1, g.First().Chemical.Value)
                                                });

                Additions.Clear();

                // Extra entries from the hook go ahead of the grouped results. This also forces
                // the lazy query, including each Ppm call, to run now, inside the constructor.
                var addMore = ProvideMoreAdditions();
                if (addMore != null && addMore.Any())
                {
                    Additions.AddRange(addMore);
                }

                Additions.AddRange(results);
            }
        }

        /// <summary>
        /// Hook for subclasses to prepend additions. Null or an empty array adds nothing.
        /// </summary>
        protected virtual TestTypeAdditionSummary[] ProvideMoreAdditions() => null;

        public string Name { get; set; }
        public string AccentColorResourceKey { get; set; } = "FreeChlorineAccentColor";
        public virtual string TestResultFormat => "0.0";
        public abstract double? GetTestResult(TestLog log);
        public string HighFormatted => High.ToString(TestResultFormat);
        public string LowFormatted => Low.ToString(TestResultFormat);
        public string AverageFormatted => Average.ToString(TestResultFormat);
        public abstract ChemicalLevelType ChemicalType { get; }
        public double High { get; set; }
        public double Low { get; set; }
        public double Average { get; set; }
        /// <summary>
        /// Null TestLogs gives "No Test Logs". Because the constructor always assigns a list, an
        /// empty result normally reads "0 Test Logs".
        /// </summary>
        public string TestsButtonText => $"{(TestLogs?.Count().ToString() ?? "No")} Test Logs";
        public bool HasLogs => TestLogs?.Any() ?? false;
        public IEnumerable<TestLog> TestLogs { get; set; }
        public List<TestTypeAdditionSummary> Additions { get; set; } = new List<TestTypeAdditionSummary>();
        public List<ScheduleDayCalculation> ScheduleDayCalculations { get; set; } = new List<ScheduleDayCalculation>();
        public Units Units { get; set; }

        /// <summary>
        /// Sums the signed ppm of every addition, including hook-supplied ones.
        /// </summary>
        public double TotalPpm => Additions.Sum(a => a.Ppm);

        /// <summary>
        /// Hidden for water temperature and for totals that IsNearlyEqual treats as zero at a
        /// tolerance of 0.01.
        /// </summary>
        public bool ShowPpm => ChemicalType != ChemicalLevelType.WaterTemp &&
                               !TotalPpm.IsNearlyEqual(0, .01);
        public string FormattedPpm => FormatPpm(TotalPpm, ChemicalType);
        public abstract bool MatchesChemicalAdditionType(ChemicalAdditionType additionType);
        public bool HasAdditions => Additions?.Any() ?? false;
        public bool HasData => HasAdditions || HasLogs;

        /// <summary>
        /// One display row per group of matching chemical logs. Total is the formatted amount, and
        /// NormalizedTotal is the raw sum it was formatted from.
        /// </summary>
        public class TestTypeAdditionSummary
        {
            public string Name { get; set; }
            public string Total { get; set; }
            public double NormalizedTotal { get; set; }
            public ChemicalAdditionType AdditionType { get; set; }
            public UnitOfMeasurement UnitOfMeasurement { get; set; }
            public double BleachPercent { get; set; }
            public ChemicalLevelType Type { get; set; }
            public double Ppm { get; set; }
            public bool ShowPpm => Type != ChemicalLevelType.WaterTemp && !Ppm.IsNearlyEqual(0, .01);
            public string FormattedPpm => FormatPpm(Ppm, Type);
        }

        /// <summary>
        /// Swg is labelled "SWG" here rather than looked up in ChemicalTypes.
        /// </summary>
        private static string GetChemName(ChemicalAdditionType additionType)
        {
            if (additionType == ChemicalAdditionType.Swg){ return "SWG"; }

            return ChemicalTypes.GetChemicalAdditionType(additionType).Name;
        }

        /// <summary>
        /// For Swg, the summed amount is returned unchanged as ppm. For other types, the dry or
        /// liquid state selects grams or milliliters as the unit for the normalized amount. The
        /// effects of that amount on the current pool are then computed, and those of this
        /// summary's ChemicalType are summed with raises positive and lowers negative. For example,
        /// CyA effects of 3 raise and 0.5 lower give 2.5. A missing bleach percent arrives here as
        /// -1.
        /// </summary>
        private double Ppm(double normalizedAmount, double bleachPercent, ChemicalAdditionType additionType)
        {
            if (additionType == ChemicalAdditionType.Swg)
            {
                return normalizedAmount;
            }

            var chemType = ChemicalTypes.GetChemicalAdditionType(additionType);
            UnitOfMeasurement unit;

            if (chemType.State == ChemicalTypes.ChemicalState.Dry)
            {
                unit = UnitOfMeasurement.Grams;
            }
            else
            {
                unit = UnitOfMeasurement.Milliliter;
            }

            var effects = EffectsOf.Calculate(DataClient.Instance.CurrentPool.Volume, DataClient.Instance.CurrentPool.PoolVolumeUnit, additionType, unit, normalizedAmount, bleachPercent);

            // Effects with non-positive Amount are skipped entirely, so the sign comes only from
            // Raise.
            return effects.Where(e => e.Type.Value == ChemicalType && e.Amount > 0).Sum(e => e.Amount * (e.Raise ? 1 : -1));
        }

        /// <summary>
        /// Turns a summed normalized amount into display text in the user's units. Any Units value
        /// other than Australian is rendered as American.
        /// </summary>
        private string FriendlyNormalizedAmount(double normalizedAmount, UnitOfMeasurement unit, ChemicalAdditionType additionType)
        {
            // Amounts already in ppm are printed raw with default number formatting, e.g. "3.5
            // ppm".
            if (unit == UnitOfMeasurement.PartsPerMillion)
            {
                return normalizedAmount + " ppm";
            }

            var chemType = ChemicalTypes.GetChemicalAdditionType(additionType);
            Calculator.GetUnits(unit);

            // Dry amounts are treated as grams. Australian output keeps grams, and other units
            // convert to ounces first.
            if (chemType.State == ChemicalTypes.ChemicalState.Dry)
            {
                if (Units == Units.Australian)
                {
                    return FriendlyUnits.FriendlyWeight(normalizedAmount, Units.Australian, "0.0");
                }
                return FriendlyUnits.FriendlyWeight(Calculator.GramsToOz(normalizedAmount), Units.American, "0.0");
            }

            // Liquid amounts are treated as milliliters. Australian output keeps them, and other
            // units convert to fluid ounces.
            if (Units == Units.Australian)
            {
                return FriendlyUnits.FriendlyVolume(normalizedAmount, Units.Australian);
            }
            return FriendlyUnits.FriendlyVolume(Calculator.MillilitersToFluidOz(normalizedAmount), Units.American);
        }

        /// <summary>
        /// Compacts a signed ppm value for display. 12345 gives "+12k ppm", 1500 gives "+1.5k ppm",
        /// 150.4 gives "+150 ppm" and 2.34 gives "+2.3 ppm". Exactly 10000 falls to the second
        /// branch as "10.0k". Every negative value uses the last branch, so -1500 gives "-1500.0
        /// ppm".
        /// </summary>
        private static string FormatPpm(double ppm, ChemicalLevelType chemicalLevelType)
        {
            var result = string.Empty;
            if(ppm > 10000)
            {
                result = (ppm / 1000).ToString("0") + "k";
            }
            else if(ppm > 1000)
            {
                result = (ppm / 1000).ToString("0.0") + "k";
            }
            else if (ppm > 100)
            {
                result = ppm.ToString("0");
            }
            else
            {
                result = ppm.ToString("0.0");
            }

            // Langelier index values get no unit suffix.
            if (chemicalLevelType != ChemicalLevelType.LangelierSaturationIndex)
            {
                result += " ppm";
            }

            // Only strictly positive values get "+". Zero prints as "0.0 ppm", and negatives keep
            // their own minus sign.
            if (ppm > 0)
            {
                result = "+" + result;
            }
            return result;
        }
    }
}

/*
 * Works out how much calcium hardness product to add, or what share of water to replace, to move
 * the current reading to the pool's target. The calculation takes the hardness of the fill water
 * into account. The target is also compared with the pool's recommended and ideal ranges to yield
 * a warning text and colour, with the recommended range taking precedence. Every advice property
 * calls Calculate again with truncated integers. Editing the product type or target writes to the
 * current pool and flags PoolWasChanged.
 */
using System;
using System.Collections.Generic;
using static PoolMath.Calculator;
using Xamarin.Forms;
using PoolMath;
using static PoolMath.ChemicalTypes;
using PoolMath.Data;
using Humanizer;

namespace CydeBex
{
    public sealed class ChAdviceViewModel : BaseAdviceViewModel
    {
        double fillCh;
        public ChAdviceViewModel(double? lastValue, DateTime? lastTime)
            : base(lastValue, lastTime)
        {
            // CurrentValue is given 0 when there is no last reading, because Calculate reads
            // CurrentValue.Value and would throw on null.
            FillCH = 40;
            CurrentValue = lastValue ?? 0;
            LoadLastTestLogValues();
        }

        #region Public Properties
        public double FillCH 
        { 
            get => fillCh; 
            set
            {
                fillCh = value;
                // Only the amount texts and CantLower are refreshed here. Raise and the other derived
                // properties keep their old values until another input changes.
                NotifyPropertiesChanged(nameof(Volume), nameof(Weight), nameof(CantLower));
            }
        }
        public bool CantLower
        {
            get
            {
                // True when the calculator asks for replacement yet gives a percentage of 0 or
                // less, e.g. 0 yields true and 25 yields false.
                var rsp = Calculate();
                return rsp.ReplaceWater && rsp.ReplaceWaterPercentage <= 0;
            }
        }
        public System.Collections.Generic.IEnumerable<EnumItem<CalciumHardnessType>> ChChemicalTypes => ChemicalTypes.CalciumHardnessTypes;

        public CalciumHardnessType CalciumHardnessType 
        { 
            get => Pool.CalciumHardnessType; 
            set
            {
                // Flags PoolWasChanged only on a real change; the pool is written and all derived
                // properties refreshed regardless.
                if (Pool.CalciumHardnessType != value) 
                { 
                    PoolWasChanged = true;
                }
                Pool.CalciumHardnessType = value;
                NotifyAllPropertiesChanged();
            } 
        }
        #endregion
        private CalciumHardnessCalculationResult Calculate()
        {
            // FillCH, reading and target are truncated to int, e.g. 40.8, 212.5 and 350.0 become
            // 40, 212 and 350.
            return PoolMath.Calculator.CalculateCH((int)FillCH, Pool.CalciumHardnessType, (int)CurrentValue.Value, (int)Target(), PoolVolume, PoolVolumeUnit.Value, Pool.Units);
        }
        public FormattedString Volume
        {
            get
            {
                var rsp = Calculate();
                // Replacement advice takes the place of the volume advice; Weight is built either
                // way.
                if (rsp.ReplaceWater)
                {
                    var replace = Calculator.FormatPercentVolume(rsp.ReplaceWaterPercentage);
                    return FormatAdvice("Replace", replace, "by volume of your pool's water to reach target.");
                }
                else
                {
                    return FormatAdvice(
                        Tuple.Create("Add", PoolMath.Calculator.FormatVolume(rsp.Volume, Pool.Units), Environment.NewLine),
                        Tuple.Create("or", FriendlyUnits.FriendlyVolume(rsp.Volume, Pool.Units), Environment.NewLine),
                        Tuple.Create<string, string, string>("by volume to reach your target.", null, null));
                }
            }
        }

        public FormattedString Weight
        {
            get
            {
                var rsp = Calculate();
                return FormatAdvice(
                    Tuple.Create("Add", PoolMath.Calculator.FormatWeight(rsp.Weight, Pool.Units), Environment.NewLine),
                    Tuple.Create("or", FriendlyUnits.FriendlyWeight(rsp.Weight, Pool.Units), Environment.NewLine),
                    Tuple.Create<string, string, string>("by weight to reach your target.", null, null));
            }
        }
        public override Func<double> Target
        {
            get
            {
                // Reads TargetLevel at each call, so target edits apply at once.
                return () => { return TargetLevel ?? default(double); };
            }
        }
        public double? TargetLevel
        {
            // Never returns null: no pool or no stored target reads as 0.
            get => Pool?.CalciumHardnessTarget ?? default(double);
            set
            {
                if (Pool != null)
                {
                    // Differences that IsNearlyEqual accepts at 0.01 don't flag a change, but the
                    // value is still stored.
                    if (!Pool.CalciumHardnessTarget.IsNearlyEqual(value, 0.01))
                    {
                        // Only set it if it's different from where we were
                        PoolWasChanged = true;
                    }
                    Pool.CalciumHardnessTarget = value;
                }
                NotifyAllPropertiesChanged();
            }
        }

        private bool OutsideRecommendedRange
        {
            get
            {
                // A missing pool or missing suggested values count as outside the range. The
                // TargetLevel test never fails, because its getter never returns null.
                if (Pool != null && Pool.SuggestedValues != null && TargetLevel != null)
                {
                    // Bounds are inclusive: a target equal to the min or max counts as inside,
                    // e.g. 200 with a recommended min of 200.
                    return TargetLevel < Pool.SuggestedValues.CalciumHardnessMin || TargetLevel > Pool.SuggestedValues.CalciumHardnessMax;
                }
                return true;
            }
        }
        private bool OutsideIdealRange
        {
            get
            {
                if (Pool != null && Pool.SuggestedValues != null && TargetLevel != null)
                {
                    return TargetLevel < Pool.SuggestedValues.CalciumHardnessIdealMin || TargetLevel > Pool.SuggestedValues.CalciumHardnessIdealMax;
                }
                return true;
            }
        }
        public bool OutsideSuggestedRange => OutsideIdealRange || OutsideRecommendedRange;
        public string SuggestedRangeWarningText
        {
            get
            {
                // The recommended check wins. With recommended 200 to 650 and ideal 250 to 450, a
                // target of 500 gives the ideal warning and 700 gives the recommended one.
                if (OutsideRecommendedRange)
                {
                    return TEXT_OUTSIDE_RECOMMENDED;
                }
                if (OutsideIdealRange)
                {
                    return TEXT_OUTSIDE_IDEAL;
                }
                return string.Empty;
            }
        }

        public Color SuggestedRangeWarningColor
        {
            get
            {
                if (OutsideRecommendedRange)
                {
                    return StyleHelper.AlertRecommendedColor;
                }
                if (OutsideIdealRange)
                {
                    return StyleHelper.AlertIdealColor;
                }
                // Inside both ranges the text is empty and the colour is transparent.
                return Color.Transparent;
            }
        }

        /// <summary>
        /// Re-announced after any change to the reading, target, volume or product, so bindings
        /// re-read the derived values.
        /// </summary>
        protected override string[] AllPropertiesToNotify => new[] { nameof(Pool), nameof(Raise), nameof(Lower), nameof(NoChange),
                    nameof(Volume), nameof(Weight), nameof(RecommendedText), nameof(IdealText), nameof(OutsideSuggestedRange), nameof(SuggestedRangeWarningText),
                    nameof(SuggestedRangeWarningColor), nameof(OutsideSuggestedRange), nameof(CalciumHardnessType), nameof(CantLower) };

        public void LoadLastTestLogValues()
        {
            if (Pool == null)
            {
                return;
            }

            if (LastValue != null && LastTime != null)
            {
                LastCalciumHardness = $"{LastValue.Value:0} • {LastTime.Value.Humanize()}";
            }

            // Without suggested values, RecommendedText and IdealText stay null.
            if (Pool.SuggestedValues != null)
            {
                // The "0" format rounds each bound, e.g. 199.6 shows as 200.
                RecommendedText = $"{Pool.SuggestedValues.CalciumHardnessMin:0} ↔ {Pool.SuggestedValues.CalciumHardnessMax:0}";
                IdealText = $"{Pool.SuggestedValues.CalciumHardnessIdealMin:0} ↔ {Pool.SuggestedValues.CalciumHardnessIdealMax:0}";
            }
        }

        public string LastCalciumHardness { get; set; }
        public string RecommendedText { get; set; }
        public string IdealText { get; set; }
        /// <summary>
        /// Records the calculated weight with the pool's current hardness product, in grams for
        /// metric results and ounces otherwise.
        /// </summary>
        protected override PoolMath.Data.ChemicalLog GetChemicalLog()
        {
            var rsp = Calculate();
            var log = new ChemicalLog 
            {
                LogTimestamp = DateTime.UtcNow,
                PoolId = Pool.Id,
                Amount = rsp.Weight,
                Unit = rsp.Unit == Units.Metric ? UnitOfMeasurement.Grams : UnitOfMeasurement.Ounces,
                Chemical = ChemicalTypes.GetAdditionType(this.CalciumHardnessType)
            };
            return log;
        }
    }
}

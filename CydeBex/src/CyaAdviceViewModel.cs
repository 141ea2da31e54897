/*
 * Works out how much CYA product to add to bring the current reading up to the pool's CYA target,
 * shown by volume for liquid and by weight for powder. CyaType and TargetLevel write straight into
 * the current pool, set PoolWasChanged when the value really differs, and announce every name in
 * AllPropertiesToNotify so the bound advice is recomputed. Volume, Weight and GetChemicalLog each
 * call Calculate afresh with the current reading, target and pool volume. The constructor sets the
 * current reading and loads the last reading and the recommended and ideal ranges as display text.
 */
using Humanizer;
using PoolMath;
using PoolMath.Data;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using static PoolMath.ChemicalTypes;

namespace CydeBex
{
    public sealed class CyaAdviceViewModel : BaseAdviceViewModel
    {
        public CyaAdviceViewModel(double? lastValue, DateTime? lastTime) : base(lastValue, lastTime)
        {
            // A missing last reading is treated as 0.
            CurrentValue = lastValue ?? 0;

            LoadLastTestLogValues();
        }
        #region Properties

        public IEnumerable<EnumItem<CyaType>> CyaChemicalTypes => ChemicalTypes.CyaTypes;
        public CyaType CyaType
        {
            get => Pool.CyaType;
            set
            {
                // Only a real change marks the pool as changed; the value is assigned and notices
                // raised in either case.
                if (Pool.CyaType != value)
                {
                    PoolWasChanged = true;
                }
                Pool.CyaType = value;
                NotifyAllPropertiesChanged();
            }
        }
        /// <summary>
        /// Both visibility flags are false unless raising, so IsAdditionVisible is false when
        /// lowering or when no change is needed.
        /// </summary>
        public bool IsRaiseWeightVisible => Raise && Pool.CyaType == CyaType.Powder;
        public bool IsRaiseVolumeVisible => Raise && Pool.CyaType == CyaType.Liquid;
        public bool IsAdditionVisible => IsRaiseVolumeVisible || IsRaiseWeightVisible;
        #endregion

        #region Calculator
        /// <summary>
        /// Reading and target are truncated to whole numbers, so 45.8 is passed as 45.
        /// </summary>
        private PoolMath.Calculator.CyaCalculationResult Calculate() =>
            PoolMath.Calculator.CalculateCya(Pool.CyaType, (int)CurrentValue.Value, (int)Target(), PoolVolume, PoolVolumeUnit.Value, Pool.Units);
        #endregion

        #region Recommended Values

        public FormattedString Volume
        {
            get
            {
                var values = Calculate();
                // Each tuple holds label text, value and trailing separator; the last part has no
                // value or separator.
                return FormatAdvice(new[]
                {
                    Tuple.Create("Add", PoolMath.Calculator.FormatVolume(values.Volume, Pool.Units), Environment.NewLine),
                    Tuple.Create("or", values.Volume.FriendlyVolume(Pool.Units), Environment.NewLine),
                    Tuple.Create("by volume to reach your target.", (string)null, (string)null)
                });
            }
        }
        public FormattedString Weight
        {
            get
            {
                var values = Calculate();
                return FormatAdvice(new[]
                {
                    Tuple.Create("Add", PoolMath.Calculator.FormatWeight(values.Weight, Pool.Units), Environment.NewLine),
                    Tuple.Create("or", values.Weight.FriendlyWeight(Pool.Units, "0.0"), Environment.NewLine),
                    Tuple.Create("by weight to reach your target.", (string)null, (string)null)
                });
            }
        }
        /// <summary>
        /// The delegate reads TargetLevel when called, so it always uses the current target, or 0
        /// when there is none.
        /// </summary>
        public override Func<double> Target => () => TargetLevel ?? 0;
        public double? TargetLevel
        {
            // Returns 0 when there is no pool or no target set.
            get => (Pool?.CyaTarget ?? 0);
            set
            {
                if (Pool != null)
                {
                    // A tolerance of 0.01 keeps tiny differences from marking the pool as changed.
                    if (!Pool.CyaTarget.IsNearlyEqual(value, 0.01))
                    {
                        PoolWasChanged = true;
                    }
                    Pool.CyaTarget = value;
                }
                // Notices are raised even when there is no pool, so the view still refreshes.
                NotifyAllPropertiesChanged();
            }
        }
        #endregion
        #region Recommended and Ideal Ranges
        /// <summary>
        /// With a range of 30 to 50, a target of 60 counts as outside; a missing pool or suggested
        /// values also counts as outside.
        /// </summary>
        private bool OutsideRecommendedRange => Pool is null || Pool.SuggestedValues is null || !TargetLevel.HasValue ||
            TargetLevel.Value < Pool.SuggestedValues.CyaMin || TargetLevel > Pool.SuggestedValues.CyaMax;
        private bool OutsideIdealRange => Pool is null || Pool.SuggestedValues is null || !TargetLevel.HasValue ||
            TargetLevel.Value < Pool.SuggestedValues.CyaIdealMin || TargetLevel > Pool.SuggestedValues.CyaIdealMax;

        public bool OutsideSuggestedRange => OutsideIdealRange || OutsideRecommendedRange;

        /// <summary>
        /// The recommended range is checked first, so its warning text and colour take precedence
        /// over the ideal ones.
        /// </summary>
        public string SuggestedRangeWarningText => OutsideRecommendedRange ? TEXT_OUTSIDE_RECOMMENDED :
            OutsideIdealRange ? TEXT_OUTSIDE_IDEAL :
            string.Empty;
        public Color SuggestedRangeWarningColor => OutsideRecommendedRange ? StyleHelper.AlertRecommendedColor :
            OutsideIdealRange ? StyleHelper.AlertIdealColor :
            Color.Transparent;
        protected override string[] AllPropertiesToNotify => new[]
        {
            nameof(Pool), nameof(Raise), nameof(Lower), nameof(NoChange), nameof(Volume), nameof(Weight),
            nameof(IsRaiseWeightVisible), nameof(IsRaiseVolumeVisible), nameof(IsAdditionVisible), nameof(CyaType),
            nameof(RecommendedText), nameof(IdealText), nameof(OutsideSuggestedRange), nameof(SuggestedRangeWarningText),
            nameof(SuggestedRangeWarningColor), nameof(OutsideSuggestedRange)
        };
        #endregion
        #region Data
        public void LoadLastTestLogValues()
        {
            if (Pool is null)
                return;

            // LastCya stays null unless the overview holds both the reading and its time.
            if (Pool.Overview?.Cya.HasValue == true && Pool.Overview.LastCYA.HasValue)
                LastCya = $"{Pool.Overview.Cya.Value:0} • {Pool.Overview.LastCYA.Humanize()}";

            if (Pool.SuggestedValues is object)
            {
                // Values are shown without decimals, for example "30 ↔ 50".
                RecommendedText = $"{Pool.SuggestedValues.CyaMin:0} ↔ {Pool.SuggestedValues.CyaMax:0}";
                IdealText = $"{Pool.SuggestedValues.CyaIdealMin:0} ↔ {Pool.SuggestedValues.CyaIdealMax:0}";
            }
        }

        public string LastCya { get; set; }
        public string RecommendedText { get; set; }
        public string IdealText { get; set; }
        #endregion

        /// <summary>
        /// Builds a log entry from a fresh calculation, stamped with the current UTC time and the
        /// pool's id.
        /// </summary>
        protected override ChemicalLog GetChemicalLog()
        {
            var values = Calculate();
            var log = new ChemicalLog
            {
                LogTimestamp = DateTime.UtcNow,
                PoolId = Pool.Id
            };

            // Any case where the volume addition is not visible, including no addition at all,
            // records the weight.
            if (IsRaiseVolumeVisible)
            {
                log.Amount = values.Volume;
                // The log unit follows the unit system of the result: millilitres or fluid ounces
                // for liquid, grams or ounces for powder.
                log.Unit = values.Unit == Units.Metric ? UnitOfMeasurement.Milliliters : UnitOfMeasurement.FluidOunces;
            }
            else
            {
                log.Amount = values.Weight;
                log.Unit = values.Unit == Units.Metric ? UnitOfMeasurement.Grams : UnitOfMeasurement.Ounces;
            }
            // The chemical recorded depends on the selected product form.
            log.Chemical = ChemicalTypes.GetAdditionType(CyaType);
            return log;
        }
    }
}

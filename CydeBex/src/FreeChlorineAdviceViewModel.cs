/*
 * Drives a free chlorine dosing screen. It reads the pool's sanitizer settings and targets and
 * asks Calculator for the bleach volume or product weight needed to move from the current reading
 * to the target. For SWG pools it turns the ppm shortfall into a pump run time and cell percentage
 * instead. Several setters write straight through to Pool, set PoolWasChanged and raise change
 * notifications, and the advice getters recompute on every read, so nothing is cached. The
 * constructor seeds CurrentValue before LoadLastTestLogValues fills the last-test summaries and
 * the CYA copy. GetChemicalLog turns the same calculation into a ChemicalLog, or null for an SWG
 * pool with no computable schedule.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Humanizer;
using PoolMath;
using PoolMath.Data;
using Xamarin.Forms;

namespace CydeBex
{
    public sealed class FreeChlorineAdviceViewModel : BaseAdviceViewModel
    {
        /// <summary>
        /// Selects whether TargetLevel reads and writes the pool's SLAM target or its normal
        /// target.
        /// </summary>
        private bool isSlam = false;
        /// <summary>
        /// Local copy of the CYA shown on screen. It is seeded from the last test log, or from
        /// Pool.CyaEntered for unsubscribed users, without running the Cya setter's side effects.
        /// </summary>
        private double cya = 0;
        /// <summary>
        /// Holds cell percent or pump hours, depending on SelectedSwgCalculateFor.
        /// </summary>
        private double? swgVar;
        private ICommand pickSwgCommand;
        private SwgCalculateFor selectedSwgCalculateFor;

        /// <summary>
        /// Value names the quantity that gets computed, and Name is what the user enters. With
        /// "time", SwgVar is the cell percent and the run time is calculated; with "percent",
        /// SwgVar is hours and the cell percent is calculated.
        /// </summary>
        public SwgCalculateFor[] CalculateFors { get; set; } = new SwgCalculateFor[]
        {
            new SwgCalculateFor { Name = "SWG Cell %", Value = "time" },
            new SwgCalculateFor { Name = "Pump Hours", Value = "percent" },
        };

        public FreeChlorineAdviceViewModel(double? lastValue, DateTime? lastTime)
            : base(lastValue, lastTime)
        {
            // A missing last reading is shown as 0 rather than left empty.
            CurrentValue = lastValue ?? 0;
            // Dereferences Pool without a null check, so it relies on Pool being set once the base
            // constructor returns.
            LoadLastTestLogValues();
        }

        /// <summary>
        /// Falls back to 3 ppm when the pool has no target for the current mode. For example, with
        /// IsSLAM on and FreeChlorineSLAMTarget null, the target is 3.
        /// </summary>
        public override Func<double> Target => () => TargetLevel ?? 3;

        public IEnumerable<ChemicalTypes.EnumItem<BleachJugSize>> BleachJugSizes
        {
            get
            {
                var unitType = Pool.Units;
                // Keeps only jug sizes matching the pool's unit system and builds a new list on
                // each read.
                return ChemicalTypes.BleachJugSizes.Where(i => i.Unit == unitType).ToList();
            }
        }

        /// <summary>
        /// A missing current reading is treated as 0 ppm. PoolVolumeUnit must have a value, or
        /// reading .Value throws.
        /// </summary>
        private Calculator.FreeChlorineCalculationResult Calculate() =>
            Calculator.CalculateFreeChlorine(
                Pool.SanitizerType,
                Pool.BleachPercent,
                CurrentValue.GetValueOrDefault(),
                Target(),
                PoolVolume,
                PoolVolumeUnit.Value,
                Pool.Units);

        public bool IsSLAM
        {
            get => isSlam;
            set
            {
                // The early return avoids marking the pool changed when the value is re-set to
                // what it already is.
                if (isSlam == value)
                {
                    return;
                }
                PoolWasChanged = true;
                isSlam = value;
                NotifyAllPropertiesChanged();
                // TargetLevel is not in AllPropertiesToNotify, so it is raised here on its own,
                // because flipping the mode switches which pool target it reads.
                NotifyPropertyChanged(nameof(TargetLevel));
            }
        }

        public bool IsBleachVisible => Pool.SanitizerType == SanitizerType.Liquid;

        public bool IsSWG => Pool.SanitizerType == SanitizerType.Swg;

        public bool IsWeightVisible => Pool.SanitizerType != SanitizerType.Liquid;

        public bool IsVolumeVisible => false;

        public double? TargetLevel
        {
            get => IsSLAM ? Pool?.FreeChlorineSLAMTarget : Pool?.FreeChlorineTarget;
            set
            {
                if (Pool != null)
                {
                    if (IsSLAM)
                    {
                        // The comparison is skipped when either side is null, so clearing or first
                        // setting a target always writes and marks the pool changed.
                        if (Pool.FreeChlorineSLAMTarget != null && value != null && Pool.FreeChlorineSLAMTarget.Value.IsNearlyEqual(value.Value))
                        {
                            return;
                        }
                        Pool.FreeChlorineSLAMTarget = value;
                    }
                    else
                    {
                        if (Pool.FreeChlorineTarget != null && value != null && Pool.FreeChlorineTarget.Value.IsNearlyEqual(value.Value))
                        {
                            return;
                        }
                        Pool.FreeChlorineTarget = value;
                    }
                    PoolWasChanged = true;
                }
                // Both notifications run even when Pool is null and nothing was stored.
                NotifyPropertyChanged();
                NotifyAllPropertiesChanged();
            }
        }

        public double BleachPercent
        {
            // Reports 6 when there is no pool.
            get => Pool?.BleachPercent ?? 6;
            set
            {
                if (Pool == null)
                {
                    return;
                }
                if (Pool.BleachPercent.IsNearlyEqual(value))
                {
                    return;
                }
                PoolWasChanged = true;
                Pool.BleachPercent = value;
                NotifyAllPropertiesChanged();
            }
        }

        public double Cya
        {
            get => cya;
            set
            {
                if (cya.IsNearlyEqual(value))
                {
                    return;
                }
                // Pool is dereferenced here before the null check below, so the check does not
                // cover this line.
                Pool.UseCyaEntered = true;
                cya = value;
                if (Pool != null)
                {
                    Pool.CyaEntered = cya;
                    // Recomputes the pool's suggested ranges from the new CYA.
                    // UpdateRecommendedText then rebuilds the range strings from them, and
                    // TargetLevel is raised because it is absent from AllPropertiesToNotify.
                    Pool.UpdateSuggestedTargets(true);
                    UpdateRecommendedText();
                    NotifyPropertyChanged(nameof(TargetLevel));
                }
                NotifyAllPropertiesChanged();
            }
        }

        /// <summary>
        /// Missing pool data, missing suggested values or no target all count as outside. For
        /// example, with min 3, max 6 and target 7, this is true.
        /// </summary>
        private bool OutsideRecommendedRange =>
            Pool is null || Pool.SuggestedValues is null || !TargetLevel.HasValue ||
            (TargetLevel.Value < Pool.SuggestedValues.FreeChlorineMin ||
                TargetLevel.Value > Pool.SuggestedValues.FreeChlorineMax);

        private bool OutsideIdealRange =>
            Pool is null || Pool.SuggestedValues is null || !TargetLevel.HasValue ||
                (TargetLevel.Value < Pool.SuggestedValues.FreeChlorineIdealMin ||
                    TargetLevel.Value > Pool.SuggestedValues.FreeChlorineIdealMax);

        /// <summary>
        /// An ideal range counts only when its minimum is non-negative and its maximum is positive.
        /// UpdateRecommendedText applies the same test before filling IdealText.
        /// </summary>
        public bool HasIdealRange =>
            Pool != null && Pool.SuggestedValues != null &&
            Pool.SuggestedValues.FreeChlorineIdealMin >= 0 &&
            Pool.SuggestedValues.FreeChlorineIdealMax > 0;

        public bool OutsideSuggestedRange => OutsideRecommendedRange || (HasIdealRange && OutsideIdealRange);

        /// <summary>
        /// The recommended-range warning takes priority over the ideal-range warning, which needs
        /// an ideal range, as OutsideSuggestedRange does.
        /// </summary>
        public string SuggestedRangeWarningText => OutsideRecommendedRange
            ? TEXT_OUTSIDE_RECOMMENDED
            : HasIdealRange && OutsideIdealRange
                ? TEXT_OUTSIDE_IDEAL
                : string.Empty;

        /// <summary>
        /// Follows the same priority as SuggestedRangeWarningText, so the text and its color always
        /// agree.
        /// </summary>
        public Color SuggestedRangeWarningColor => OutsideRecommendedRange
            ? StyleHelper.AlertRecommendedColor
            : HasIdealRange && OutsideIdealRange
                ? StyleHelper.AlertIdealColor
                : Color.Transparent;

        public SanitizerType SanitizerType
        {
            get => Pool.SanitizerType;
            set
            {
                if (Pool.SanitizerType == value)
                {
                    return;
                }
                PoolWasChanged = true;
                Pool.SanitizerType = value;
                NotifyAllPropertiesChanged();
            }
        }

        public BleachJugSize BleachJugSize
        {
            // With a pool this is the pool's jug size; otherwise it falls back to the first size
            // for the unit system, then to half a gallon.
            get => Pool?.BleachJugSize ?? BleachJugSizes?.FirstOrDefault()?.Value ?? BleachJugSize.OneHalfGallon;
            set
            {
                if (Pool.BleachJugSize == value)
                {
                    return;
                }
                PoolWasChanged = true;
                Pool.BleachJugSize = value;
                // Only the outputs that depend on jug size are refreshed here, instead of the full
                // AllPropertiesToNotify list.
                NotifyPropertiesChanged(
                    nameof(BleachVolume),
                    nameof(RecommendedText),
                    nameof(NoChange),
                    nameof(OutsideSuggestedRange),
                    nameof(RecommendedText),
                    nameof(IdealText),
                    nameof(OutsideSuggestedRange),
                    nameof(SuggestedRangeWarningText),
                    nameof(SuggestedRangeWarningColor),
                    nameof(CanLogAddition),
                    nameof(SwgAdvice));
            }
        }

        public double? SwgPounds
        {
            get => Pool.SwgLbsPerDay;
            set
            {
                // PoolWasChanged is set only on a real change, but the value is stored and
                // notified either way.
                if (!Pool.SwgLbsPerDay.IsNearlyEqual(value))
                {
                    PoolWasChanged = true;
                }

                Pool.SwgLbsPerDay = value;
                NotifyPropertiesChanged(nameof(SwgPounds), nameof(SwgAdvice), nameof(CanLogAddition));
            }
        }

        public double? SwgVar
        {
            get => swgVar;
            set
            {
                if (!swgVar.IsNearlyEqual(value))
                {
                    PoolWasChanged = true;
                }

                swgVar = value;
                NotifyPropertiesChanged(nameof(SwgAdvice), nameof(CanLogAddition));
                // The value is also remembered under a preference key chosen by the current mode,
                // so each mode restores its own last input. A failing preference write is ignored.
                try
                {
                    if (SelectedSwgCalculateFor.Value == "time")
                    {
                        SimplePreference.Set("SwgCellPercent", value);
                    }
                    else if (SelectedSwgCalculateFor.Value == "percent")
                    {
                        SimplePreference.Set("SwgRunTime", value);
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Property names handed to the base class. TargetLevel is not among them, which is why
        /// IsSLAM and Cya raise it separately.
        /// </summary>
        protected override string[] AllPropertiesToNotify => new[]
        {
            "Raise",
            "Lower",
            "BleachVolume",
            "Volume",
            "Weight",
            "IsBleachVisible",
            "IsVolumeVisible",
            "IsWeightVisible",
            "RecommendedText",
            "BleachJugSizes",
            "FreeChlorineTargetPlaceholder",
            "NoChange",
            "Cya",
            "LastCya",
            "OutsideSuggestedRange",
            "RecommendedText",
            "IdealText",
            "OutsideSuggestedRange",
            "SuggestedRangeWarningText",
            "SuggestedRangeWarningColor",
            "SanitizerType",
            "CanLogAddition",
            nameof(SwgAdvice),
            nameof(IsSWG),
        };

        public FormattedString BleachVolume
        {
            get
            {
                // Recomputed on every read, so the text follows the latest Pool and CurrentValue.
                var calc = Calculate();
                var volume = calc.Volume;
                var pu = Pool.Units;
                // Gives three renderings of the same volume on separate lines: a formatted amount,
                // a friendlier volume, and a count in the pool's bleach jugs. The last tuple
                // carries only closing text.
                return FormatAdvice(
                    Tuple.Create("Add", Calculator.FormatVolume(volume, pu), Environment.NewLine),
                    Tuple.Create("or", FriendlyUnits.FriendlyVolume(volume, pu), Environment.NewLine),
                    Tuple.Create("or", FriendlyUnits.FriendlyBleach(volume, Pool.BleachJugSize, pu), Environment.NewLine),
                    Tuple.Create("by volume to reach your target.", null as string, null as string)
                );
            }
        }

        public FormattedString Volume
        {
            get
            {
                var calc = Calculate();
                var volume = calc.Volume;
                var pu = Pool.Units;
                return FormatAdvice(
                    Tuple.Create("Add", Calculator.FormatVolume(volume, pu), Environment.NewLine),
                    Tuple.Create("or", FriendlyUnits.FriendlyVolume(volume, pu), Environment.NewLine),
                    Tuple.Create("by volume to reach your target.", null as string, null as string)
                );
            }
        }

        public FormattedString Weight
        {
            get
            {
                var calc = Calculate();
                var weight = calc.Weight;
                var pu = Pool.Units;
                // Same layout as Volume, but based on the calculated weight, with the friendly
                // weight formatted to one decimal.
                return FormatAdvice(
                    Tuple.Create("Add", Calculator.FormatWeight(weight, pu), Environment.NewLine),
                    Tuple.Create("or", FriendlyUnits.FriendlyWeight(weight, pu, "0.0"), Environment.NewLine),
                    Tuple.Create("by weight to reach your target.", null as string, null as string)
                );
            }
        }

        public string LastSwgFieldChanged { get; set; }

        public FormattedString SwgAdvice
        {
            get
            {
                var formattedString = new FormattedString();
                // The values come back already rounded from GetSwgRuntimeAndPercent and pass
                // through the same rounding again for display.
                var result = GetSwgRuntimeAndPercent();
                if (result != null)
                {
                    var (runTime, percent) = result;
                    formattedString.Spans.Add(new Span { Text = "Run your pump for ", FontSize = StyleHelper.FontSizeMedium });
                    formattedString.Spans.Add(
                        new Span
                        {
                            Text = Calculator.RoundToNearest(runTime, 0.25, 0.5).ToString("0.##") + " hours",
                            FontSize = StyleHelper.FontSizeMedium,
                            FontAttributes = FontAttributes.Bold
                        });
                    formattedString.Spans.Add(new Span { Text = " with your SWG Cell at ", FontSize = StyleHelper.FontSizeMedium });
                    formattedString.Spans.Add(new Span
                    {
                        Text = Calculator.RoundToNearest(percent, 1, 0.5).ToString("0") + "%",
                        FontSize = StyleHelper.FontSizeMedium,
                        FontAttributes = FontAttributes.Bold
                    });
                }
                else
                {
                    // Shown whenever GetSwgRuntimeAndPercent gives null, for example when the
                    // current FC already meets or exceeds the target.
                    formattedString.Spans.Add(new Span { Text = "Not enough information to provide accurate advice.", FontSize = StyleHelper.FontSizeMedium });
                }

                return formattedString;
            }
        }

        /// <summary>
        /// Returns null unless the current FC is known and below the target, SwgPounds and SwgVar
        /// are positive, and both computed results are positive. For example, target 3 and current
        /// 1 give a 2 ppm rise, which is converted to pounds of chlorine for the pool volume.
        /// Target 3 and current 4 give -1 and return null.
        /// </summary>
        public Tuple<double, double> GetSwgRuntimeAndPercent()
        {
            var to = Target();
            var currentFc = CurrentValue;
            var delta = currentFc == null ? (double?)null : to - currentFc.Value;
            if (delta != null && delta.Value > 0)
            {
                if (SwgPounds != null && SwgPounds > 0)
                {
                    // SwgVar is the user's cell percent in "time" mode and their pump hours in
                    // "percent" mode. The other quantity is derived from SwgPounds and the
                    // required pounds.
                    if (SwgVar != null && SwgVar > 0)
                    {
                        var requiredLbs = Calculator.CalculateFcPpmToChlorineLbs(delta.Value, PoolVolume, PoolVolumeUnit.Value);

                        double runTime = 0;
                        double percent = 0;
                        if (SelectedSwgCalculateFor.Value == "time")
                        {
                            runTime = Calculator.CalculateSwgRuntime(SwgPounds.Value, SwgVar.Value, requiredLbs);
                            percent = SwgVar.Value;
                        }
                        else if (SelectedSwgCalculateFor.Value == "percent")
                        {
                            percent = Calculator.CalculateSwgCellPercent(SwgPounds.Value, SwgVar.Value, requiredLbs);
                            runTime = SwgVar.Value;
                        }

                        // The result is left null when neither mode value matches, because both
                        // values are still 0.
                        if (percent > 0 && runTime > 0)
                        {
                            return Tuple.Create(Calculator.RoundToNearest(runTime, 0.25, 0.5), Calculator.RoundToNearest(percent, 1, 0.5));
                        }
                    }
                }
            }

            // For this reference tuple, default is null, which callers test to decide whether SWG
            // advice and logging are possible.
            return default;
        }

        /// <summary>
        /// Created on first use and reused afterwards.
        /// </summary>
        public ICommand PickSwgCommand => pickSwgCommand ??= new AsyncCommand(async () =>
        {
            await App.Instance.NavigateToModal(new SwgPickerPage(async swgModel =>
            {
                // The modal is closed before the result is checked, so a cancelled pick (null)
                // also dismisses the picker and leaves SwgPounds unchanged.
                await App.Instance.Navigation.PopModalAsync();
                if (swgModel == null)
                {
                    return;
                }
                // Goes through the SwgPounds setter, so the pool is marked changed and the SWG
                // advice refreshes.
                SwgPounds = swgModel.LbsPerDay;
            }));
        });

        public void LoadLastTestLogValues()
        {
            if (Pool.Overview?.FreeChlorine != null && Pool.Overview.LastFC != null)
            {
                // Formats the last reading to one decimal, followed by Humanizer's relative
                // description of when it was taken.
                LastFreeChlorine = $"{Pool.Overview.FreeChlorine.Value:0.0} • {Pool.Overview.LastFC.Value.Humanize()}";
            }
            if (Pool.Overview?.Cya != null && Pool.Overview.LastCYA != null)
            {
                // Writes the field rather than the Cya property, so loading does not touch
                // Pool.CyaEntered or the suggested targets.
                cya = Pool.Overview.Cya.Value;
                LastCya = $"{Pool.Overview.Cya.Value:0} • {Pool.Overview.LastCYA.Value.Humanize()}";
            }
            // When there is no logged CYA and the user is not subscribed, the CYA last entered on
            // the pool is used instead, or 0 if none.
            if (cya <= 0 && !SubscriptionHelper.IsSubscribed)
            {
                cya = Pool.CyaEntered ?? default;
            }
            UpdateRecommendedText();
        }

        private void UpdateRecommendedText()
        {
            if (Pool.SuggestedValues != null)
            {
                // Builds a "min ↔ max" string to one decimal. For example, 3 and 6 become "3.0 ↔
                // 6.0".
                RecommendedText = $"{Pool.SuggestedValues.FreeChlorineMin:0.0} ↔ {Pool.SuggestedValues.FreeChlorineMax:0.0}";
                // When no valid ideal range exists, IdealText keeps whatever it held before.
                if (Pool.SuggestedValues.FreeChlorineIdealMin >= 0 && Pool.SuggestedValues.FreeChlorineIdealMax > 0)
                {
                    IdealText = $"{Pool.SuggestedValues.FreeChlorineIdealMin:0.0} ↔ {Pool.SuggestedValues.FreeChlorineIdealMax:0.0}";
                }
            }

            NotifyPropertiesChanged(nameof(RecommendedText), nameof(IdealText));
        }

        public string LastFreeChlorine { get; set; }

        public string LastCya { get; set; }

        public string RecommendedText { get; set; }

        public string IdealText { get; set; }

        public string FreeChlorineTargetPlaceholder => IsSLAM ? "SLAM Target FC" : "Target Free Chlorine";

        public SwgCalculateFor SelectedSwgCalculateFor
        {
            // Defaults to the first entry, the "time" mode, in which the user enters the cell
            // percent.
            get => selectedSwgCalculateFor ??= CalculateFors.First();
            set
            {
                // The field is assigned before SwgVar is reloaded, so the SwgVar setter writes the
                // restored value back under the new mode's key and not the old one. Preference
                // read failures are ignored.
                selectedSwgCalculateFor = value;
                try
                {
                    if (value.Value == "percent")
                    {
                        SwgVar = SimplePreference.Get("SwgRunTime", default(double?));
                    }
                    else if (value.Value == "time")
                    {
                        SwgVar = SimplePreference.Get("SwgCellPercent", default(double?));
                    }
                }
                catch
                {
                }
                NotifyPropertiesChanged(nameof(SelectedSwgCalculateFor), nameof(SwgAdvice), nameof(CanLogAddition), nameof(SwgVar));
            }
        }

        /// <summary>
        /// For SWG pools, logging also needs a computable schedule, matching the case where
        /// GetChemicalLog returns null.
        /// </summary>
        public bool CanLogAddition => Raise && (!IsSWG || GetSwgRuntimeAndPercent() is not null);

        protected override ChemicalLog GetChemicalLog()
        {
            var calcResult = Calculate();
            var log = new ChemicalLog
            {
                LogTimestamp = DateTime.UtcNow,
                PoolId = Pool.Id,
            };
            if (IsSWG)
            {
                var result = GetSwgRuntimeAndPercent();
                if (result == null)
                {
                    return null;
                }
                var (runTime, percent) = result;
                // For SWG the amount is the ppm rise from current to target. The schedule goes
                // into RunTime and Percent with hours as the unit.
                log.Amount = Target() - CurrentValue;
                log.Percent = percent;
                log.RunTime = runTime;
                log.Unit = UnitOfMeasurement.Hours;
                log.Chemical = ChemicalAdditionType.Chlorine_SWG;
            }
            else
            {
                // IsVolumeVisible is always false, so liquid sanitizer logs a volume (fluid ounces
                // or milliliters) and everything else logs a weight (ounces or grams), following
                // the calculator's unit system.
                if (IsVolumeVisible || IsBleachVisible)
                {
                    log.Amount = calcResult.Volume;
                    log.Unit = calcResult.Unit == Units.Metric ? UnitOfMeasurement.Milliliters : UnitOfMeasurement.FluidOunces;
                }
                else
                {
                    log.Amount = calcResult.Weight;
                    log.Unit = calcResult.Unit == Units.Metric ? UnitOfMeasurement.Grams : UnitOfMeasurement.Ounces;
                }
                // Bleach strength is recorded only for liquid sanitizer.
                if (SanitizerType == SanitizerType.Liquid)
                {
                    log.Percent = BleachPercent;
                }
                // The logged chemical is derived from the pool's sanitizer type.
                log.Chemical = ChemicalTypes.GetAdditionType(SanitizerType);
            }

            return log;
        }
    }
}

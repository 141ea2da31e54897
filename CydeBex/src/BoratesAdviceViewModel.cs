/*
 * Works out how much of the pool's chosen borates product to add, or how much water to replace, to
 * move the reading to the pool's borates target. For some product types it also gives the muriatic
 * acid needed to offset the pH rise. Every advice property calls Calculate afresh, with the
 * reading and target truncated to whole numbers and the volume held by the base class. Editing the
 * product type or target writes straight to the current pool and flags PoolWasChanged, so the base
 * cancel command saves it. Recorded additions use the calculated weight, and a separate command
 * logs the acid.
 */
using Humanizer;
using PoolMath;
using static PoolMath.Calculator;
using static PoolMath.ChemicalTypes;
using PoolMath.Data;
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace CydeBex
{
    public sealed class BoratesAdviceViewModel : BaseAdviceViewModel
    {
        private ICommand logAcidChemicalCommand;
        public BoratesAdviceViewModel(double? lastValue, DateTime? lastTime)
            : base(lastValue, lastTime)
        {
            // With no last reading CurrentValue stays null, and calculations treat the reading as
            // 0.
            if (lastValue.HasValue)
            {
                // This set will trigger UI updates that cause range issues.
                CurrentValue = lastValue.Value;
            }
            // Fills LastBorates and RecommendedText once. These have no change notification of
            // their own; only RecommendedText is re-announced by NotifyAllPropertiesChanged.
            LoadLastTestLogValues();
        }

        #region Public Properties
        public System.Collections.Generic.IEnumerable<EnumItem<BoratesType>> BoratesChemicalTypes => ChemicalTypes.BoratesTypes;

        public BoratesType BoratesType 
        { 
            get => Pool.BoratesType; 
            set
            {
                // PoolWasChanged is set only on a real change, but the value is always written and
                // all properties are refreshed.
                if (Pool.BoratesType != value) 
                { 
                    PoolWasChanged = true;
                }
                Pool.BoratesType = value;
                NotifyAllPropertiesChanged();
            } 
        }
        #endregion
        private BoratesCalculationResult Calculate()
        {
            // Calculate runs again on every read of Volume, Weight, AcidVolume and
            // IsAcidVolumeVisible's neighbours, and when logging, so each read logs its inputs.
            EventService.Log("Borates Target: {0}, Current: {1}", Target(), (int)CurrentValue.GetValueOrDefault());
            var pool = DataClient.Instance.CurrentPool;
            // The reading and target are truncated to int, e.g. 29.7 and 50.9 are passed as 29 and
            // 50. The input volume comes from this view model, while results are expressed in
            // pool.Units.
            return PoolMath.Calculator.CalculateBorates(pool.BoratesType, (int)CurrentValue.GetValueOrDefault(), (int)Target(), PoolVolume, PoolVolumeUnit.Value, pool.Units);
        }
        public FormattedString Volume
        {
            get
            {
                var rsp = Calculate();
                // When the calculator asks for water replacement, the only advice is the
                // percentage to replace; otherwise a volume is given with its friendly equivalent.
                if (rsp.ReplaceWater)
                {
                    var replace = Calculator.FormatPercentVolume(rsp.ReplaceWaterPercentage);
                    return FormatAdvice("Replace", replace, "by volume of your pool's water to reach target.");
                }
                else
                {
                    return FormatAdvice(
                        Tuple.Create("Add", Calculator.FormatVolume(rsp.Volume, Pool.Units), Environment.NewLine),
                        Tuple.Create("or", FriendlyUnits.FriendlyVolume(rsp.Volume, Pool.Units), Environment.NewLine),
                        Tuple.Create<string, string, string>("by volume to reach your target.", null, null));
                }
            }
        }
        public FormattedString AcidVolume
        {
            get
            {
                var rsp = Calculate();
                return FormatAdvice(
                    Tuple.Create("Also, add", PoolMath.Calculator.FormatVolume(rsp.MuriaticAcid, Pool.Units), Environment.NewLine),
                    Tuple.Create("or", FriendlyUnits.FriendlyVolume(rsp.MuriaticAcid, Pool.Units), Environment.NewLine),
                    Tuple.Create<string, string, string>("by volume of 31.45% muriatic acid to compensate for the pH increase.", null, null));
            }
        }
        public bool IsAcidVolumeVisible
        {
            get
            {
                var pool = DataClient.Instance.CurrentPool;
                // Acid advice appears only when raising borates with the Liquid or Two product
                // types.
                return Raise && (pool.BoratesType == BoratesType.Liquid || pool.BoratesType == BoratesType.Two);
            }
        }
        public bool IsAdditionVisible => Raise || Lower;

        public FormattedString Weight
        {
            get
            {
                var rsp = Calculate();
                return FormatAdvice(
                    Tuple.Create("Add", Calculator.FormatWeight(rsp.Weight, Pool.Units), Environment.NewLine),
                    Tuple.Create("or", FriendlyUnits.FriendlyBorax(rsp.Weight, Pool.Units), Environment.NewLine),
                    Tuple.Create<string, string, string>("by weight to reach your target.", null, null));
            }
        }
        public override Func<double> Target
        {
            get
            {
                // The closure reads TargetLevel on each call, so target edits take effect without
                // rebuilding it.
                return () => { return TargetLevel ?? default(double); };
            }
        }
        public double? TargetLevel
        {
            // A null pool or a null stored target both read as 0, so the getter never returns
            // null.
            get => Pool?.BoratesTarget ?? default(double);
            set
            {
                if (Pool != null)
                {
                    // Differences that IsNearlyEqual accepts at 0.01 don't flag the pool as
                    // changed, though the value is still stored. With no pool, only notifications
                    // happen.
                    if (!Pool.BoratesTarget.IsNearlyEqual(value, 0.01))
                    {
                        // Only set it if it's different from where we were
                        PoolWasChanged = true;
                    }
                    Pool.BoratesTarget = value;
                }
                NotifyAllPropertiesChanged();
            }
        }

        /// <summary>
        /// Every property derived from the reading, target or product type, re-announced after each
        /// input change so bindings re-read them.
        /// </summary>
        protected override string[] AllPropertiesToNotify => new[] { nameof(Pool), nameof(Raise), nameof(Lower), nameof(NoChange),
                    nameof(Volume), nameof(Weight), nameof(AcidVolume), nameof(BoratesType), nameof(IsAcidVolumeVisible), nameof(RecommendedText), nameof(IsAdditionVisible) };

        public void LoadLastTestLogValues()
        {
            if (Pool == null)
            {
                return;
            }        

            if (LastValue != null && LastTime != null)
            {
                // The "0" format rounds the reading, e.g. 30.6 shows as 31, followed by the
                // humanized age of that test.
                LastBorates = $"{LastValue.Value:0} • {LastTime.Value.Humanize()}";
            }

            // Both min and max must be set; otherwise the text reports that they are not
            // configured.
            if (!Pool.BoratesMin.HasValue || !Pool.BoratesMax.HasValue)
            {
                RecommendedText = $"Min/Max not configured";
                return;
            }

            // E.g. min 30 and max 50 give "30 ↔ 50".
            RecommendedText = string.Join(" ↔ ", Pool.BoratesMin ?? 0, Pool.BoratesMax ?? 0);

        }

        public string LastBorates { get; set; }
        public string RecommendedText { get; set; }
        /// <summary>
        /// Records the calculated weight against the pool's product type and the current UTC time,
        /// in grams for metric results and ounces otherwise.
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
                Chemical = ChemicalTypes.GetAdditionType(BoratesType)
            };
            return log;
        }
        /// <summary>
        /// Same shape for the acid, in milliliters for metric results or fluid ounces otherwise.
        /// </summary>
        private ChemicalLog GetAcidChemicalLog()
        {
            var rsp = Calculate();
            var log = new ChemicalLog
            {
                LogTimestamp = DateTime.UtcNow,
                PoolId = Pool.Id,
                Amount = rsp.MuriaticAcid,
                Unit = rsp.Unit == Units.Metric ? UnitOfMeasurement.Milliliters : UnitOfMeasurement.FluidOunces,
                Chemical = ChemicalAdditionType.MuriaticAcid
            };
            return log;
        }

        /// <summary>
        /// Built lazily like LogChemicalCommand, with the same two choices applied to the acid log;
        /// the suggested amount is saved directly.
        /// </summary>
        public ICommand LogAcidChemicalCommand
        {
            get
            {
                if (logAcidChemicalCommand == null)
                {
                    logAcidChemicalCommand = new AsyncCommand(async () =>
                    {
                        var log = GetAcidChemicalLog();
                        var action = await DialogService.DisplayActionSheet("Log that I've added...", "Cancel", null, "Suggested Amount", $"Different Amount...");
                        if (action == "Suggested Amount")
                        {
                            await DataClient.Instance.SaveLog(Pool, log);
                        }
                        else if (action == "Different Amount...")
                        {
                            var chemLogPage = new ChemicalLogPage(log);
                            var nav = new BarColorNavigationPage(chemLogPage);
                            await App.Instance.NavigateToModal(nav, true);
                        }
                    });
                }
                return logAcidChemicalCommand;
            }
        }
    }
}

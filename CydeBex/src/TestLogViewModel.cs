/*
 * Edits one TestLog for the pool held by the base class and keeps a live CSI reading in step with
 * the values entered. The constructor reads the target descriptions from the pool once, so they
 * reflect the pool as it was when the view model was built. Each value property writes through to
 * Log when one is present and raises a change for CsiValue. CsiValue recomputes from Log, Pool and
 * SelectedWaterTempUnit on every read. BeforeSave stores the CSI on the log, runs
 * BeforeSaveCallback, then hands over to the base class.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using PoolMath;
using PoolMath.Data;
using Xamarin.Forms;

namespace CydeBex
{
    public class TestLogViewModel : BaseLogViewModel<TestLog>
    {
        #region Constructor

        public TestLogViewModel(TestLog testLog, bool fromShortcut = false, Action callback = null) : base(testLog, fromShortcut, callback)
        {
            ShowTimestamp = true;

            // Without a pool, every Last value stays null.
            if (Pool != null)
            {
                LastFreeChlorine = Pool.GetFreeChlorineTargetDescription(true);
                LastPh = Pool.GetPhTargetDescription(true);
                LastCalciumHardness = Pool.GetCalciumHardnessTargetDescription(true);
                LastTotalAlkalinity = Pool.GetTotalAlkalinityTargetDescription(true);
                LastCya = Pool.GetCyaTargetDescription(true);
                LastCombinedChlorine = Pool.GetCombinedChlorineTargetDescription(true);
                LastSalt = Pool.GetSaltTargetDescription(true);
                LastBorates = Pool.GetBoratesTargetDescription(true);
                LastWaterTemp = Pool.GetWaterTempTargetDescription();
                LastPressure = Pool.GetPressureTargetDescription();
                LastFlowRate = Pool.GetFlowRateTargetDescription();
                LastPumpRunTime = Pool.GetPumpRunTimeTargetDescription();
                LastSWGCellPercent = Pool.GetSWGCellPercentTargetDescription();
            }
        }

        public Action BeforeSaveCallback { get; set; }

        public bool ShowTimestamp { get; set; }

        public string LastFreeChlorine { get; set; }
        public string LastPh { get; set; }
        public string LastCalciumHardness { get; set; }
        public string LastTotalAlkalinity { get; set; }
        public string LastCya { get; set; }
        public string LastSalt { get; set; }
        public string LastBorates { get; set; }
        public string LastWaterTemp { get; set; }
        public string LastPressure { get; set; }
        public string LastCombinedChlorine { get; set; }
        public string LastFlowRate { get; set; }
        public string LastPumpRunTime { get; set; }
        public string LastSWGCellPercent { get; set; }

        public Dictionary<string, string> TestUnitsPrefs { get; set; } = new Dictionary<string, string>();

        public string CsiValue
        {
            get
            {
                // "N/A" covers both a missing pool and a CSI that cannot be computed, so the view
                // never shows an empty field.
                if (Pool == null)
                {
                    return "N/A";
                }

                // The format "0.000" rounds to three decimals; a CSI of -0.3456 shows as "-0.346".
                var tempCSI = Log?.CalculateCSI(Pool, SelectedWaterTempUnit)?.ToString("0.000");

                return tempCSI ?? "N/A";
            }
        }

        public IEnumerable<ChemicalTypes.EnumItem<Units>> WaterTempUnits => ChemicalTypes.TemperatureUnits;

        public Units SelectedWaterTempUnit
        {
            // Fallback order is the log's own unit, then the saved preference, then the pool's
            // default temperature unit, then the pool's general units. USStandard is used only
            // when none of these is set.
            get => Log?.WaterTempUnits ?? SimplePreference.GetWaterTempUnit() ?? Pool?.WaterTempUnitDefault ?? Pool?.Units ?? Units.USStandard;
            // Writes the unit to the log, the pool default and the saved preference, so later logs
            // and pools start from the same choice. CsiValue is refreshed because the CSI
            // calculation takes the temperature unit.
            set
            {
                if (Log != null)
                {
                    Log.WaterTempUnits = value;
                }

                if (Pool != null)
                {
                    Pool.WaterTempUnitDefault = value;
                }

                SimplePreference.SetWaterTempUnit(value);
                NotifyPropertyChanged(nameof(CsiValue));
            }
        }

        public override string BeforeSave(TestLog log, Pool pool)
        {
            // The CSI is set before the callback and the base call run, so both see the log with
            // its CSI already filled in. It is computed from the view model's Log and
            // SelectedWaterTempUnit.
            log.CSI = Log.CalculateCSI(pool, SelectedWaterTempUnit);

            BeforeSaveCallback?.Invoke();

            // The string the base class returns is passed on unchanged.
            return base.BeforeSave(log, pool);
        }

        #endregion

        #region Bind Properties

        /// <summary>
        /// This property and the value properties below share one pattern. Each reads null when
        /// there is no Log, drops writes when there is no Log, and raises a CsiValue change on
        /// every set, because CsiValue recomputes from the log.
        /// </summary>
        public double? FreeChlorine
        {
            get => Log?.FreeChlorine;
            set
            {
                if (Log != null)
                {
                    Log.FreeChlorine = value;
                }

                NotifyPropertyChanged(nameof(CsiValue));
            }
        }

        public double? CombinedChlorine
        {
            get => Log?.CombinedChlorine;
            set
            {
                if (Log != null)
                {
                    Log.CombinedChlorine = value;
                }

                NotifyPropertyChanged(nameof(CsiValue));
            }
        }

        public double? Ph
        {
            get => Log?.Ph;
            set
            {
                if (Log != null)
                {
                    Log.Ph = value;
                }

                NotifyPropertyChanged(nameof(CsiValue));
            }
        }

        public double? TotalAlkalinity
        {
            get => Log?.TotalAlkalinity;
            set
            {
                if (Log != null)
                {
                    Log.TotalAlkalinity = value;
                }

                NotifyPropertyChanged(nameof(CsiValue));
            }
        }

        public double? CalciumHardness
        {
            get => Log?.CalciumHardness;
            set
            {
                if (Log != null)
                {
                    Log.CalciumHardness = value;
                }

                NotifyPropertyChanged(nameof(CsiValue));
            }
        }

        public double? Cya
        {
            get => Log?.Cya;
            set
            {
                if (Log != null)
                {
                    Log.Cya = value;
                }

                NotifyPropertyChanged(nameof(CsiValue));
            }
        }

        public double? WaterTemp
        {
            get => Log?.WaterTemp;
            set
            {
                if (Log != null)
                {
                    Log.WaterTemp = value;
                }

                NotifyPropertyChanged(nameof(CsiValue));
            }
        }

        public double? Salt
        {
            // Reads as null unless the pool tracks salt, even when the log holds a value. The
            // setter still writes to the log either way.
            get => Pool?.TrackSalt == true ? Log?.Salt : null;
            set
            {
                if (Log != null)
                {
                    Log.Salt = value;
                }

                NotifyPropertyChanged(nameof(CsiValue));
            }
        }

        public double? Borates
        {
            // Follows the same rule as Salt, keyed on the pool's TrackBorates flag.
            get => Pool?.TrackBorates == true ? Log?.Borates : null;
            set
            {
                if (Log != null)
                {
                    Log.Borates = value;
                }

                NotifyPropertyChanged(nameof(CsiValue));
            }
        }

        #endregion

        #region Commands

        private ICommand subscribeCommand;
        public ICommand SubscribeCommand
        {
            get
            {
                if (subscribeCommand == null)
                {
                    // Built on first read and then cached, like the other commands here; it pushes
                    // a new SubscribePage through App.Instance.
                    subscribeCommand = new AsyncCommand(async () =>
                    {
                        SubscribePage page = new SubscribePage();

                        await App.Instance.NavigateTo(page);
                    });
                }

                return subscribeCommand;
            }
        }

        /// <summary>
        /// Shown only to non-subscribers who have not hidden the tip. When AppSettings.Instance is
        /// null the tip still shows, because the null comparison is not true.
        /// </summary>
        public bool ShowSubscribeTip1 => SubscriptionHelper.IsSubscribed == false && AppSettings.Instance?.HideSubscribeTip1 != true;

        private ICommand hideSubscribeTip1Command;
        public ICommand HideSubscribeTip1Command
        {
            get
            {
                if (hideSubscribeTip1Command == null)
                {
                    hideSubscribeTip1Command = new AsyncCommand(async () =>
                    {
                        // The flag is saved before the change is raised, so the stored settings
                        // already carry it when the binding reads the new value.
                        AppSettings.Instance.HideSubscribeTip1 = true;
                        await AppSettings.Save(AppSettings.Instance);

                        NotifyPropertyChanged("ShowSubscribeTip1");
                    });
                }

                return hideSubscribeTip1Command;
            }
        }

        #endregion
    }
}

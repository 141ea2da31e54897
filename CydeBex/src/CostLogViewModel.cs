/*
 * Backs the form for creating or editing a cost log entry. Each property writes through to Log and
 * raises its own change notification. The chosen cost type controls which fields are visible:
 * amount when the type tracks it, bleach percent for "fc-bleach", and description for "misc". It
 * also sets which measurement units are offered. The last unit chosen for each type is stored in
 * SimplePreference under "CostLogUnitPrefs_" plus the type id. CostTypeCommand opens a modal
 * picker and applies the result, and BeforeSave checks the entry and then normalizes its amount.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Input;
using PoolMath;
using PoolMath.Data;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace CydeBex
{
    public class CostLogViewModel : BaseLogViewModel<CostLog>
    {
        private ICommand costTypeCommand;

        public ObservableRangeCollection<string> MeasurementUnits { get; set; } = new ObservableRangeCollection<string>();

        /// <summary>
        /// Units are loaded first. The visibility flags are computed only when a log is passed in;
        /// otherwise they keep their default of false.
        /// </summary>
        public CostLogViewModel(CostLog costLog, bool fromShortcut = false, Action callback = null) : base(costLog, fromShortcut, callback)
        {
            ReloadLogUnits();
            if(costLog != null)
            {
                var costType = Costs.GetType(DataClient.Instance.CostTypes, costLog?.CostTypeId ?? string.Empty);
                // If the type id is missing or matches no cost type, the type is null and the
                // amount field stays hidden.
                ShowAmount = costType?.TrackAmount ?? false;
                ShowPercent = (costLog?.CostTypeId ?? string.Empty) == "fc-bleach";
                ShowDesc = (costLog?.CostTypeId ?? string.Empty) == "misc";
                // The Show flags are plain auto-properties that raise no notification of their
                // own, so a single batch notification is raised here.
                NotifyPropertiesChanged(new string[]
                {
                    nameof(Log),
                    nameof(SelectedMeasurementUnit),
                    nameof(CostTypeDescription),
                    nameof(ShowPercent),
                    nameof(ShowDesc),
                    nameof(ShowAmount)
                });
            }
        }
        public Action<CostType> CostTypePickedHandler { get; set; }

        public string CostTypeDescription
        {
            get
            {
                var type = Costs.GetType(DataClient.Instance.CostTypes, Log?.CostTypeId);
                // Shows a prompt instead of a name while the log's type id matches no known cost
                // type.
                if (type == null)
                    return "Select Expense Type";
                return type.Name;
            }
        }

        public double? Amount
        {
            get => Log.Amount;
            set
            {
                Log.Amount = value;
                NotifyPropertyChanged(nameof(Amount));
            }
        }

        public double? BleachPercent
        {
            get
            {
                // The first read with no value copies the pool's default percent into the log, so
                // reading this property can change Log. If Pool is null the value stays null and
                // the copy is tried again on the next read.
                if (!Log.BleachPercent.HasValue)
                    Log.BleachPercent = Pool?.BleachPercent;
                return Log.BleachPercent;
            }
            set
            {
                Log.BleachPercent = value;
                NotifyPropertyChanged(nameof(BleachPercent));
            }
        }

        public double? Price
        {
            // Stays null until the user enters a value; the entry's placeholder shows 0.
            get => Log.Cost;
            set
            {
                Log.Cost = value;
                NotifyPropertyChanged(nameof(Price));
            }
        }

        public string Description
        {
            get => Log.Description;
            set
            {
                Log.Description = value;
                NotifyPropertyChanged(nameof(Description));
            }
        }

        public string SelectedMeasurementUnit
        {
            get => Log.MeasurementUnit;
            set
            {
                Log.MeasurementUnit = value;
                // The preference is saved only for a non-null unit whose type id resolves. For
                // example, type id "x" with unit "gal" stores "gal" under "CostLogUnitPrefs_x".
                if (value != null)
                {
                    var typeId = Costs.GetType(DataClient.Instance.CostTypes, Log?.CostTypeId)?.Id;
                    if (typeId != null)
                        SimplePreference.Set($"CostLogUnitPrefs_{typeId}", value);
                }
                NotifyPropertyChanged(nameof(SelectedMeasurementUnit));
            }
        }

        public string CurrencySymbol => NumberFormatInfo.CurrentInfo.CurrencySymbol;

        /// <summary>
        /// Replaces the offered units with those of the log's cost type, then picks one. The order
        /// is the type's saved preference, then the unit already on the log, then the first offered
        /// unit, which is null when the list is empty. The unit is set through
        /// SelectedMeasurementUnit, so a unit taken from the log also becomes the stored preference
        /// for its type.
        /// </summary>
        public void ReloadLogUnits()
        {
            MeasurementUnits.Clear();
            var type = Costs.GetType(DataClient.Instance.CostTypes, Log.CostTypeId);
            if (type != null && type.MeasurementUnits != null)
                MeasurementUnits.AddRange(type.MeasurementUnits);
            if(type != null)
            {
                var pref = SimplePreference.Get($"CostLogUnitPrefs_{type.Id}", (string)null);
                if (!string.IsNullOrEmpty(pref))
                {
                    SelectedMeasurementUnit = pref;
                }
                else
                {
                    SelectedMeasurementUnit = Log?.MeasurementUnit ?? MeasurementUnits.FirstOrDefault();
                }
            }
            else
            {
                SelectedMeasurementUnit = Log?.MeasurementUnit ?? MeasurementUnits.FirstOrDefault();
            }
            NotifyPropertyChanged(nameof(SelectedMeasurementUnit));

        }
        /// <summary>
        /// None of the Show flags raise notifications when set, so callers must notify after
        /// changing them.
        /// </summary>
        public bool ShowPercent
        {
            get;
            set;
        }

        public bool ShowAmount { get; set; }
        public bool ShowDesc { get; set; }
        public ICommand CostTypeCommand
        {
            get
            {
                if (costTypeCommand == null)
                {
                    costTypeCommand = new AsyncCommand(async () =>
                    {
                        await App.Instance.NavigateToModal(new CostTypePickerPage(async (costType) =>
                        {
                            // The modal is closed before the result is handled. costType is null
                            // when the picker is cancelled with nothing selected, and in that case
                            // the log is left unchanged.
                            await App.Instance.Navigation.PopModalAsync();
                            if (costType != null)
                            {
                                Log.CostTypeId = costType.Id;
                                ShowAmount = costType.TrackAmount;
                                // All flags are reset first so that switching away from bleach or
                                // misc hides their fields.
                                ShowPercent = false;
                                ShowDesc = false;
                                if(Log.CostTypeId == "fc-bleach")
                                {
                                    ShowPercent = true;
                                    // Each switch to bleach overwrites any percent already entered
                                    // with the pool's default.
                                    Log.BleachPercent = Pool?.BleachPercent;
                                    NotifyPropertyChanged(nameof(Log));
                                }
                                else if(Log.CostTypeId == "misc")
                                {
                                    ShowDesc = true;
                                }
                                // Must run after CostTypeId is updated so the unit list and the
                                // saved preference match the new type.
                                ReloadLogUnits();
                                NotifyPropertiesChanged(new string[] 
                                { nameof(SelectedMeasurementUnit), 
                                nameof(CostTypeDescription), 
                                nameof(ShowAmount),
                                nameof(ShowDesc),
                                nameof(ShowPercent)});
                            }
                            // Invoked even when costType is null, so listeners also learn about a
                            // cancelled pick.
                            CostTypePickedHandler?.Invoke(costType);
                        }));
                    });
                }
                return costTypeCommand;
            }
        }

        /// <summary>
        /// Returns the first failing check's message, or null when the entry is valid. Checks run
        /// in order, so a log with Cost 0 and no type reports the cost message. NormalizeAmount
        /// runs only after every check passes, and it may change the log.
        /// </summary>
        public override string BeforeSave(CostLog log, PoolMath.Data.Pool pool)
        {
            if(!log.Cost.HasValue || log.Cost.Value <= 0)
                return "Please enter a Cost value!";
            if (string.IsNullOrEmpty(log.CostTypeId))
                return "Please choose an expense type!";
            if(log.CostTypeId == "fc-bleach")
            {
                if(!log.BleachPercent.HasValue || log.BleachPercent.Value <= 0)
                    return "Please enter a chlorine percentage!";
            }
            if(log.CostTypeId == "misc" && string.IsNullOrEmpty(log.Description))
                return "Please enter a description!";
            log.NormalizeAmount(DataClient.Instance.CostTypes);
            return null;
        }
    }
}

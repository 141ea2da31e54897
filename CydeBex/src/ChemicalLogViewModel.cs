/*
 * Backs the chemical-addition log editor on top of the shared log view model, which supplies Log
 * and Pool. Picking a chemical through ChemicalCommand sets Log.Chemical, resets or defaults its
 * percentage, and reloads ChemicalUnits to the units whose state matches that chemical. The unit
 * chosen for each chemical is remembered in SimplePreference and restored on reload. For
 * salt-water-generator logs the amount is not typed in. FormattedSWGFcPpm computes it from the
 * pool's pounds per day, the cell percentage and the pump run time and writes it into Log.Amount.
 * BeforeSave returns a message for the first problem it finds.
 */
using System;
using System.Linq;
using System.Windows.Input;
using PoolMath;
using static PoolMath.ChemicalTypes;
using PoolMath.Data;
using Xamarin.Forms;

namespace CydeBex
{
    public class ChemicalLogViewModel : BaseLogViewModel<ChemicalLog>
    {
        /// <summary>
        /// The units offered for the current chemical; the SelectedUnitOfMeasurement getter picks
        /// from this list, so it must be filled before that getter runs.
        /// </summary>
        public ObservableRangeCollection<EnumItem<UnitOfMeasurement>> ChemicalUnits { get; set; } = new ObservableRangeCollection<EnumItem<UnitOfMeasurement>>();

        public ChemicalLogViewModel(ChemicalLog chemicalLog, bool fromShortcut = false, Action callback = null) : base(chemicalLog, fromShortcut, callback)
        {
            // Filled before any notification, because the SelectedUnitOfMeasurement getter falls
            // back to First() on this list and that needs at least one entry.
            this.ReloadChemicalUnits();
            if (chemicalLog != null)
            {
                this.NotifyPropertiesChanged(
                    nameof(this.Log),
                    nameof(this.ChemicalDescription),
                    nameof(this.SelectedUnitOfMeasurement),
                    nameof(this.IsSWG),
                    nameof(this.ShowPercent));
            }
        }

        /// <summary>
        /// Called after every picker result, including null when the picker returns no chemical.
        /// </summary>
        public Action<ChemicalAdditionType?> ChemicalPickedHandler { get; set; }

        public string ChemicalDescription
        {
            get
            {
                // Shows the prompt text when no chemical is set or the lookup yields no name.
                if (this.Log != null && this.Log.Chemical.HasValue)
                {
                    var type = ChemicalTypes.GetChemicalAdditionType(this.Log.Chemical.Value);
                    if (!string.IsNullOrEmpty(type?.Name))
                    {
                        return type.Name;
                    }
                }

                return "Choose a Chemical Type...";
            }
        }

        public UnitOfMeasurement SelectedUnitOfMeasurement
        {
            get
            {
                // If the log's unit is not among the units allowed for the current chemical, the
                // getter overwrites Log.Unit with the first listed unit of the pool's units before
                // returning it.
                if (this.Log != null && this.ChemicalUnits.Any(cu => cu?.Value == this.Log?.Unit) == false)
                {
                    // When no allowed unit matches the pool's unit system, the first allowed unit
                    // of any system is used.
                    this.Log.Unit = this.ChemicalUnits.FirstOrDefault(u => u.Unit == this.Pool.Units)?.Value ?? this.ChemicalUnits.First().Value;
                }

                return this.Log.Unit;
            }

            set
            {
                if (this.Log != null)
                {
                    this.Log.Unit = value;
                    this.NotifyPropertyChanged();
                }

                // replacingUnits is true only while ReplaceRange runs, so a set arriving during
                // the list swap changes Log.Unit but is not saved as that chemical's preferred
                // unit.
                if (!this.replacingUnits && this.Log != null)
                {
                    if (this.Log.Chemical.HasValue)
                    {
                        // Stored per chemical, so the next time this chemical is picked
                        // ReloadChemicalUnits restores the same unit.
                        SimplePreference.SetChemicalAdditionUnit(this.Log.Chemical.Value, value);
                    }
                }
            }
        }

        private bool replacingUnits = false;
        public void ReloadChemicalUnits()
        {
            if (!(this.Log?.Chemical.HasValue ?? false))
            {
                this.ChemicalUnits.ReplaceRange(ChemicalTypes.UnitsOfMeasurement);
            }
            else
            {
                // A chemical the lookup doesn't know is offered every unit, as no chemical is.
                var ct = ChemicalTypes.GetChemicalAdditionType(this.Log.Chemical.Value);
                // Only units whose State equals the chemical's State are offered.
                var units = ct == null ? ChemicalTypes.UnitsOfMeasurement : ChemicalTypes.UnitsOfMeasurement.Where(m => m.State == ct.State);
                this.replacingUnits = true;
                this.ChemicalUnits.ReplaceRange(units);
                this.replacingUnits = false;
                if (ct != null)
                {
                    var chemUnit = SimplePreference.GetChemicalAdditionUnit(ct.Value);
                    if (chemUnit != null)
                    {
                        // This set runs after the flag is cleared, so it also writes the restored
                        // unit back to the preference unchanged.
                        this.SelectedUnitOfMeasurement = chemUnit.Value;
                    }
                }
            }

            // Raised so bindings re-read the getter, which may coerce Log.Unit into the new list.
            this.NotifyPropertyChanged(nameof(this.SelectedUnitOfMeasurement));
        }

        public bool ShowPercent
        {
            get
            {
                if (this.Log is null || this.Log.Chemical is null)
                {
                    return false;
                }

                // Only the two purchase-percentage chemicals ask for a strength percentage.
                return this.Log.Chemical == ChemicalAdditionType.BleachByPurchasePercentage ||
                       this.Log.Chemical == ChemicalAdditionType.PolyquatByPurchasePercentage;
            }
        }

        public bool IsSWG
        {
            get
            {
                if (this.Log.Chemical is null)
                {
                    return false;
                }

                return this.Log.Chemical == ChemicalAdditionType.SwgByPumpRuntime;
            }
        }

        /// <summary>
        /// Reads and writes the pool's setting rather than the log, so picking a cell here changes
        /// the pool's stored pounds per day.
        /// </summary>
        public double? SwgPounds
        {
            get => this.Pool.SwgLbsPerDay;
            set
            {
                this.Pool.SwgLbsPerDay = value;
                this.NotifyPropertyChanged(nameof(SwgPounds));
                this.NotifyPropertyChanged(nameof(FormattedSWGFcPpm));
            }
        }

        /// <summary>
        /// SwgPercent and SwgTime reuse Log.Percent and Log.RunTime, and each change refreshes the
        /// ppm text.
        /// </summary>
        public double? SwgPercent
        {
            get => this.Log.Percent;
            set
            {
                this.Log.Percent = value;
                this.NotifyPropertyChanged(nameof(FormattedSWGFcPpm));
            }
        }

        public double? SwgTime
        {
            get => this.Log.RunTime;
            set
            {
                this.Log.RunTime = value;
                this.NotifyPropertyChanged(nameof(FormattedSWGFcPpm));
            }
        }

        /// <summary>
        /// Static, so the body font size is looked up once for the type.
        /// </summary>
        private static double fontSize = Device.GetNamedSize(NamedSize.Body, typeof(Label));

        /// <summary>
        /// Reading this also writes the computed FC amount into Log.Amount; that is how an SWG log
        /// gets the amount that BeforeSave does not ask for.
        /// </summary>
        public FormattedString FormattedSWGFcPpm
        {
            get
            {
                FormattedString fs = new FormattedString();
                // Any exception in the calculation is swallowed; the text then holds only spans
                // added before it.
                try
                {
                    // Requires positive pounds per day, a non-negative cell percent and a positive
                    // run time; otherwise the text is empty and Log.Amount is left unchanged.
                    if (this.SwgPounds != null &&
                        this.SwgPounds > 0 &&
                        this.SwgPercent != null &&
                        this.SwgPercent >= 0 &&
                        this.SwgTime != null &&
                        this.SwgTime > 0)
                    {
                        var pounds = PoolMath.Calculator.CalculateSwgChlorineLbs(this.SwgPounds.Value, this.SwgPercent.Value, this.SwgTime.Value);
                        // The chlorine pounds are treated as that many lbs of FC sanitizer added
                        // to the pool's volume, and the first positive FC effect is kept; none
                        // found sets Amount to null.
                        var res = PoolMath.EffectsOf.Calculate(
                            this.Pool.Volume,
                            this.Pool.PoolVolumeUnit,
                            ChemicalTypes.GetAdditionType(SanitizerType.FC),
                            UnitOfMeasurement.lbs,
                            pounds).Where(e => e.Amount > 0 && e.Type.Value == ChemicalLevelType.FC).FirstOrDefault();
                        if (this.Log != null)
                        {
                            this.Log.Amount = res?.Amount;
                        }

                        // Example: an effect of 2.36 shows as bold "2.4" followed by " ppm".
                        fs.Spans.Add(new Span { Text = (res?.Amount ?? 0).ToString("0.0"), FontAttributes = FontAttributes.Bold, FontSize = fontSize });
                        fs.Spans.Add(new Span { Text = " ppm", FontSize = fontSize });
                    }
                }
                catch
                {
                }

                return fs;
            }
        }

        private ICommand chemicalCommand;
        public ICommand ChemicalCommand
        {
            get
            {
                if (this.chemicalCommand is null)
                {
                    this.chemicalCommand = new AsyncCommand(async () =>
                    {
                        await App.Instance.NavigateToModal(new ChemicalPickerPage(async res =>
                        {
                            // The picker is closed before its result is applied.
                            await App.Instance.Navigation.PopModalAsync();
                            if (res != null)
                            {
                                this.Log.Chemical = res.Value;

                                // A chemical with no percent field saves none. Bleach percentage
                                // defaults to the pool's stored bleach strength, polyquat to 60.
                                if (!this.ShowPercent && !this.IsSWG)
                                {
                                    this.Log.Percent = null;
                                }

                                if (this.Log.Chemical == ChemicalAdditionType.BleachByPurchasePercentage)
                                {
                                    this.Log.Percent = this.Pool.BleachPercent;
                                    this.NotifyPropertyChanged(nameof(this.Log));
                                }

                                if (this.Log.Chemical == ChemicalAdditionType.PolyquatByPurchasePercentage)
                                {
                                    this.Log.Percent = 60;
                                    this.NotifyPropertiesChanged(nameof(this.Log));
                                }

                                // Reloaded after Chemical changes so the unit list and restored
                                // preference follow the new chemical.
                                this.ReloadChemicalUnits();

                                if (this.Log.Chemical == ChemicalAdditionType.SwgByPumpRuntime)
                                {
                                    // Forced after the reload, overriding any restored preference,
                                    // and written directly so it is not saved as a preference.
                                    this.Log.Unit = UnitOfMeasurement.gpd;
                                }

                                this.NotifyPropertiesChanged(
                                    nameof(this.ChemicalDescription),
                                    nameof(this.SelectedUnitOfMeasurement),
                                    nameof(this.IsSWG),
                                    nameof(this.ShowPercent));
                            }

                            this.ChemicalPickedHandler?.Invoke(res);
                        }));
                    });
                }

                return this.chemicalCommand;
            }
        }

        private ICommand pickSwgCommand;
        public ICommand PickSwgCommand
        {
            get
            {
                if (this.pickSwgCommand is null)
                {
                    this.pickSwgCommand = new AsyncCommand(async () =>
                    {
                        await App.Instance.NavigateToModal(new SwgPickerPage(async swgModel =>
                        {
                            await App.Instance.Navigation.PopModalAsync();
                            if (swgModel != null)
                            {
                                // Goes through the property so the pool value is stored and the
                                // ppm text refreshes.
                                this.SwgPounds = swgModel.LbsPerDay;
                            }
                        }));
                    });
                }

                return this.pickSwgCommand;
            }
        }

        /// <summary>
        /// Checks run in order and the first failure's message is returned; passing all of them
        /// defers to the base check.
        /// </summary>
        public override string BeforeSave(ChemicalLog log, Pool pool)
        {
            if (log.Chemical == null)
            {
                return "Please choose an addition type!";
            }

            // SWG logs skip this check because their amount comes from FormattedSWGFcPpm.
            if (!this.IsSWG && (log.Amount == null || log.Amount <= 0))
            {
                return "Please enter an amount!";
            }

            if (log.Chemical == ChemicalAdditionType.BleachByPurchasePercentage && (log.Percent == null || log.Percent <= 0))
            {
                return "Please enter a chlorine percentage!";
            }

            if (log.Chemical == ChemicalAdditionType.PolyquatByPurchasePercentage && (log.Percent == null || log.Percent <= 0))
            {
                return "Please enter a polyquat / algaecide percentage!";
            }

            if (this.IsSWG)
            {
                // Set before the SWG checks, so the unit changes even when validation fails.
                log.Unit = UnitOfMeasurement.gpd;
                // A missing run time counts as -1 and fails; for the percent below, null fails but
                // 0 passes.
                if ((log.RunTime ?? -1) <= 0)
                {
                    return "Please enter a pump run time";
                }

                if ((log.Percent ?? -1) < 0)
                {
                    return "Please enter a SWG Cell %";
                }
            }

            // Runs only after every check here has passed.
            log.NormalizeAmount();
            return base.BeforeSave(log, pool);
        }
    }
}

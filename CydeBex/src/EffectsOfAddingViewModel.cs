/*
 * Works out and lists what adding a chemical, or running a salt-water chlorine generator, does to
 * the current pool's chemistry. Every change to a listed input property raises PropertyChanged,
 * which Handle_PropertyChanged catches to rebuild Effects through EffectsOf.Calculate; for the
 * generator type, CalculateSwgEffects then replaces that list with a single effect. Changing the
 * chemical reloads the offered units, and the unit picked for each chemical is saved in
 * SimplePreference and restored next time. EffectViewModel turns each result into the styled text
 * shown in the list.
 */
using System;
using System.Linq;
using System.Windows.Input;
using PoolMath;
using static PoolMath.ChemicalTypes;
using Xamarin.Forms;

namespace CydeBex
{
    public partial class EffectsOfAddingViewModel : BaseViewModel
    {
        /// <summary>
        /// Holds only the entries not marked Hidden; SelectedType falls back to the first of these.
        /// </summary>
        private EnumItem<ChemicalAdditionType>[] chemicalAdditionTypes;
        private EnumItem<ChemicalAdditionType> selectedType;
        private EnumItem<Units>[] volumeUnits;
        private EnumItem<Units> selectedVolumeUnit;
        /// <summary>
        /// Filled from the current pool's Volume in the constructor, otherwise 10000.
        /// </summary>
        private long poolVolume;
        private EnumItem<Units> poolVolumeUnit;
        /// <summary>
        /// Null means nothing entered and is treated as 0 when calculating.
        /// </summary>
        private double? amount;
        private double? bleachPercent;
        private bool effectsVisible = false;
        private bool phNoteVisible = false;
        private double? swgPounds;
        private double? swgPercent;
        private double? swgTime;
        private double? swgFc;
        private SwgCalculateFor selectedSwgCalculateFor;
        private EnumItem<UnitOfMeasurement> selectedUnitOfMeasurement;

        /// <summary>
        /// Starts from the current pool's volume and the first chemical, and recalculates the
        /// effects whenever an input changes.
        /// </summary>
        public EffectsOfAddingViewModel()
        {
            // Hidden addition types are dropped here, so they can never be chosen or used as the
            // default.
            chemicalAdditionTypes = ChemicalTypes.ChemicalAdditionTypes.Where(t => !t.Hidden).ToArray();
            volumeUnits = ChemicalTypes.VolumeUnits;
            CalculateFors = new SwgCalculateFor[]
            {
                new SwgCalculateFor { Name = "Free Chlorine", Value = SwgCalculateFor.FC },
                new SwgCalculateFor { Name = "SWG Cell %", Value = SwgCalculateFor.PERCENT },
                new SwgCalculateFor { Name = "Pump Hours", Value = SwgCalculateFor.TIME },
            };
            Effects = new ObservableRangeCollection<EffectViewModel>();
            ChemicalUnits = new ObservableRangeCollection<EnumItem<UnitOfMeasurement>>();

            var pool = DataClient.Instance?.CurrentPool;
            // With no data client or no current pool, the volume starts at 10000.
            PoolVolume = pool?.Volume ?? 10000;
            // A missing pool falls back to the default value of Units.
            PoolVolumeUnit = ChemicalTypes.GetVolumeUnits(pool?.PoolVolumeUnit ?? default(Units));
            // Runs before any type is set, so the units are filtered for the default first type.
            ReloadChemicalUnits();

            // Subscribing last keeps the initial assignments above from triggering a calculation,
            // so Effects stays empty until the first input changes.
            PropertyChanged += Handle_PropertyChanged;
        }

        /// <summary>
        /// The unit last chosen for the selected chemical.
        /// </summary>
        private bool MatchesPreferredUnit(EnumItem<UnitOfMeasurement> unit)
        {
            // The saved value is the unit's enum name, stored per chemical type; with nothing
            // saved, Get returns null and no unit matches.
            return SimplePreference.Get($"EffectsOfAddingUnitPrefs_{SelectedType.Value}", (string)null) == unit.Value.ToString();
        }
        
        public SwgCalculateFor[] CalculateFors { get; set; }

        public EnumItem<ChemicalAdditionType>[] ChemicalAdditionTypes => chemicalAdditionTypes;

        public EnumItem<ChemicalAdditionType> SelectedType
        {
            // Until a type is set, reads return the first visible type without storing it.
            get => selectedType ?? chemicalAdditionTypes.FirstOrDefault();
            set
            {
                selectedType = value;
                // Reloads units before notifying, so the SelectedType recalculation already uses a
                // unit valid for the new chemical.
                ReloadChemicalUnits();

                NotifyPropertiesChanged(
                    "SelectedType",
                    "ShowBleachPercent", 
                    "IsSWG"
                    );
            }
        }

        public EnumItem<Units>[] VolumeUnits => volumeUnits;

        public EnumItem<Units> SelectedVolumeUnit
        {
            get => selectedVolumeUnit;
            set
            {
                selectedVolumeUnit = value;
                NotifyPropertyChanged("SelectedVolumeUnit");
            }
        }

        public long PoolVolume
        {
            get => poolVolume;
            set
            {
                poolVolume = value;
                NotifyPropertyChanged("PoolVolume");
            }
        }

        public EnumItem<Units> PoolVolumeUnit
        {
            get => poolVolumeUnit;
            set
            {
                poolVolumeUnit = value;
                NotifyPropertyChanged("PoolVolumeUnit");
            }
        }

        public double? Amount
        {
            get => amount;
            set
            {
                amount = value;
                NotifyPropertyChanged("Amount");
            }
        }

        public double? BleachPercent
        {
            get => bleachPercent;
            set
            {
                bleachPercent = value;
                NotifyPropertyChanged("BleachPercent");
            }
        }

        /// <summary>
        /// Goes through the SelectedType getter, so the default first type counts too.
        /// </summary>
        public bool ShowBleachPercent => SelectedType == null ? false : SelectedType.Value == ChemicalAdditionType.Bleach;
        public bool EffectsVisible
        {
            get => effectsVisible;
            set
            {
                effectsVisible = value;
                NotifyPropertyChanged("EffectsVisible");
            }
        }

        public bool PhNoteVisible
        {
            get => phNoteVisible;
            set
            {
                phNoteVisible = value;
                NotifyPropertyChanged("PhNoteVisible");
            }
        }

        /// <summary>
        /// Reads the field, so it stays false while the selection is only the getter's default and
        /// becomes true only once the generator type has been set.
        /// </summary>
        public bool IsSWG => selectedType != null && selectedType.Value == ChemicalAdditionType.SWGChlorineGen;

        #region Calculate SWG Addition

        
        public double? SwgPounds
        {
            get => swgPounds;
            set
            {
                swgPounds = value;
                NotifyPropertiesChanged("SwgPounds");
            }
        }

        public double? SwgPercent
        {
            get => swgPercent;
            set
            {
                swgPercent = value;
                NotifyPropertiesChanged("SwgPercent");
            }
        }

        public double? SwgTime
        {
            get => swgTime;
            set
            {
                swgTime = value;
                NotifyPropertiesChanged("SwgTime");
            }
        }

        public double? SwgFc
        {
            get => swgFc;
            set
            {
                swgFc = value;
                NotifyPropertiesChanged("SwgFc");
            }
        }

        /// <summary>
        /// Each mode shows the two inputs it needs and hides the one it solves for: "fc" shows
        /// percent and time, "time" shows FC and percent, "percent" shows FC and time.
        /// </summary>
        public bool ShowSwgPercent => selectedSwgCalculateFor?.Value == "fc" || selectedSwgCalculateFor?.Value == "time";
        public bool ShowSwgTime => selectedSwgCalculateFor?.Value == "fc" || selectedSwgCalculateFor?.Value == "percent";

        /// <summary>
        /// These read the field, so all three are false until SelectedSwgCalculateFor is first read
        /// or set.
        /// </summary>
        public bool ShowSwgFc => selectedSwgCalculateFor?.Value == "percent" || selectedSwgCalculateFor?.Value == "time";
        
        public SwgCalculateFor SelectedSwgCalculateFor
        {
            // The first read stores the first entry, Free Chlorine, as the mode.
            get => selectedSwgCalculateFor ?? (selectedSwgCalculateFor = this.CalculateFors.First());
            set
            {
                selectedSwgCalculateFor = value;
                NotifyPropertiesChanged(
                    "SelectedSwgCalculateFor",
                    "ShowSwgFc",
                    "ShowSwgTime",
                    "ShowSwgPercent"
                );
            }
        }

        /// <summary>
        /// Solves for whichever of FC, run time or cell percent the mode names, using the
        /// generator's rated pounds per day and the other two inputs. If the rating or either
        /// needed input is missing or not above 0, no effect is produced and the list is cleared.
        /// </summary>
        public void CalculateSwgEffects()
        {
            EffectsOf.Effect finalEffect = null;

            if (SwgPounds.HasValue && SwgPounds.Value > 0)
            {
                // Reading through the property stores the default mode in the field, so the later
                // branches can read the field directly without finding null.
                if (SelectedSwgCalculateFor.Value == "fc")
                {
                    if (SwgPercent.HasValue && SwgPercent.Value > 0)
                    {
                        if (SwgTime.HasValue && SwgTime.Value > 0)
                        {
                            // Turns rating, cell percent and hours into pounds of chlorine made.
                            var lbsOutput = Calculator.CalculateSwgChlorineLbs(SwgPounds.Value,
                                SwgPercent.Value, SwgTime.Value);
                            
                            // The pounds are fed through the ordinary chlorine calculation in
                            // LbOz, and only its first positive free-chlorine effect is kept.
                            finalEffect = EffectsOf.Calculate(PoolVolume, PoolVolumeUnit.Value, ChemicalTypes.GetAdditionType(SanitizerType.Chlorine), UnitOfMeasurement.LbOz, lbsOutput).FirstOrDefault(e => e.Amount > 0 && e.Type.Value == ChemicalLevelType.FreeChlorine);
                        }
                    }
                }
                else if (this.selectedSwgCalculateFor.Value == "time")
                {
                    if (SwgFc.HasValue && SwgFc.Value > 0)
                    {
                        if (SwgPercent.HasValue && SwgPercent.Value > 0)
                        {
                            // Converts the target FC in ppm into pounds of chlorine for this
                            // pool's volume; the next call finds the run time that produces that
                            // many pounds.
                            var lbsInput = Calculator.CalculateFcPpmToChlorineLbs(SwgFc.Value, PoolVolume, PoolVolumeUnit.Value);
                            var runTime = Calculator.CalculateSwgRuntime(SwgPounds.Value, SwgPercent.Value, lbsInput);
                            
                            finalEffect = new EffectsOf.PumpRunTimeEffect(runTime);
                        }
                    }
                }
                else if (this.selectedSwgCalculateFor.Value == "percent")
                {
                    if (SwgFc.HasValue && SwgFc.Value > 0)
                    {
                        if (SwgTime.HasValue && SwgTime.Value > 0)
                        {
                            var lbsInput = Calculator.CalculateFcPpmToChlorineLbs(SwgFc.Value, PoolVolume, PoolVolumeUnit.Value);
                            // Solves for the cell percent that produces the target pounds in the
                            // given hours.
                            var cellPercent = Calculator.CalculateSwgCellPercent(SwgPounds.Value, SwgTime.Value, lbsInput);
                            
                            finalEffect = new EffectsOf.SWGCellPercentEffect(cellPercent);
                        }
                    }
                }
            }

            if (finalEffect != null)
            {
                // Replaces the general effects built by Handle_PropertyChanged with this single
                // generator result.
                this.Effects.ReplaceRange(new[] {new EffectViewModel(finalEffect)});
                EffectsVisible = true;
                PhNoteVisible = false;
            }
            else
            {
                Effects.Clear();
                EffectsVisible = false;
                PhNoteVisible = false;
            }
        }
        
        #endregion
        
        private void Handle_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only input properties start a recalculation. EffectsVisible, PhNoteVisible and
            // Effects are left out, so the notifications raised below do not start the handler
            // again.
            if (e.PropertyName == "Amount"
                || e.PropertyName == "BleachPercent"
                || e.PropertyName == "SelectedType"
                || e.PropertyName == "PoolVolume"
                || e.PropertyName == "PoolVolumeUnit"
                || e.PropertyName == "SelectedVolumeUnit"
                || e.PropertyName == "SelectedUnitOfMeasurement"
                || e.PropertyName == "SwgPounds"
                || e.PropertyName == "SwgPercent"
                || e.PropertyName == "SwgTime"
                || e.PropertyName == "SwgPounds"
                || e.PropertyName == "SwgFc"
                || e.PropertyName == "SelectedSwgCalculateFor"
            )
            {
                var userPool = DataClient.Instance.CurrentPool;
                // Missing Amount or BleachPercent count as 0. Reading SelectedUnitOfMeasurement
                // may pick and cache a default unit.
                var results = EffectsOf.Calculate(PoolVolume, PoolVolumeUnit.Value, SelectedType.Value, SelectedUnitOfMeasurement.Value, Amount ?? 0, BleachPercent ?? 0);
                // Effects of 0 or below are dropped, so an amount of 0 leaves the list empty.
                this.Effects.ReplaceRange(results.Where(eff => eff.Amount > 0).Select(ef => new EffectViewModel(ef)));
                
                if (IsSWG)
                {
                    CalculateSwgEffects();
                }

                // Recomputed after CalculateSwgEffects, so this overrides the visibility that
                // method set.
                EffectsVisible = Effects.Any();
                // The pH note appears only while a combined-chlorine effect is listed.
                PhNoteVisible = EffectsVisible && Effects.Any(ef => ef.Effect.Type.Value == ChemicalLevelType.CombinedChlorine);
            }
        }

        public ObservableRangeCollection<EffectViewModel> Effects { get; set; }

        public EnumItem<UnitOfMeasurement> SelectedUnitOfMeasurement
        {
            // On first read after a reload, prefers the unit saved for this chemical, else the
            // first offered unit. This is stored in the field only, so nothing is saved. First
            // throws when no unit shares the chemical's state.
            get => selectedUnitOfMeasurement ??
                   (selectedUnitOfMeasurement = ChemicalUnits.FirstOrDefault(MatchesPreferredUnit)
                   ?? ChemicalUnits.First());

            set
            {
                selectedUnitOfMeasurement = value;

                // Setting null clears the choice without touching the saved preference, and the
                // getter picks a default again.
                if (value != null)
                {
                    var key = SelectedType.Value.ToString();
                    SimplePreference.Set($"EffectsOfAddingUnitPrefs_{key}", value.Value.ToString());
                }

                NotifyPropertyChanged("SelectedUnitOfMeasurement");
            }
        }

        /// <summary>
        /// Offers only the units whose State equals the selected chemical's State. Then it keeps or
        /// restores a unit choice and notifies so that a new calculation runs.
        /// </summary>
        public void ReloadChemicalUnits()
        {
            // The query is deferred and is re-run by each use below.
            var results = ChemicalTypes.UnitsOfMeasurement.Where(m => m.State == SelectedType.State);

            this.ChemicalUnits.ReplaceRange(results);
            // Drops a selection the new list does not offer, so the getter's default can apply.
            selectedUnitOfMeasurement = results.Contains(selectedUnitOfMeasurement) ? selectedUnitOfMeasurement : null;
            
            //choose a previously selected item for the units if possible
            var key = SelectedType.Value.ToString();
            var selected = SimplePreference.Get($"EffectsOfAddingUnitPrefs_{key}", (string)null);
            // An unparseable or no-longer-offered saved unit is ignored and the current selection
            // is kept if the new list offers it, else the getter's default applies.
            if (!string.IsNullOrEmpty(selected) && Enum.TryParse<UnitOfMeasurement>(selected, out var selectedUnit))
            {
                var found = results.FirstOrDefault(cu => cu.Value == selectedUnit);
                if (found != null)
                {
                    // Goes through the setter, which writes the same preference back and raises
                    // its own notification.
                    SelectedUnitOfMeasurement = found;
                }
            }
            
            // Raised even when nothing was restored, so bindings reread the possibly lazily picked
            // unit.
            NotifyPropertyChanged("SelectedUnitOfMeasurement");
        }

        public ObservableRangeCollection<EnumItem<UnitOfMeasurement>> ChemicalUnits { get; set; }

        public ICommand PickSwgCommand
        {
            get
            {
                // Built once and cached in the field.
                return pickSwgCommand ?? (pickSwgCommand = new AsyncCommand(async () =>
                {
                    await App.Instance.NavigateToModal(new SwgPickerPage(async swgModel =>
                    {
                        // The picker is closed before its result is used.
                        await App.Instance.Navigation.PopModalAsync();

                        // A null model leaves the current rating unchanged; otherwise the new
                        // rating triggers a recalculation through SwgPounds.
                        if (swgModel != null)
                        {
                            this.SwgPounds = swgModel.LbsPerDay;
                        }
                    }));
                }));
            }
        }
        
        
        private ICommand pickSwgCommand;
    }

    /// <summary>
    /// ViewModel for the individual Effect objects
    /// </summary>
    public class EffectViewModel : BaseViewModel
    {
        public EffectViewModel(PoolMath.EffectsOf.Effect effect)
        {
            Effect = effect;
        }

        public PoolMath.EffectsOf.Effect Effect { get; set; }

        /// <summary>
        /// Static, so the medium label size is read once and shared by every effect row.
        /// </summary>
        static double fontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
        
        /// <summary>
        /// A fresh string is built on each read. A custom value appears in bold, followed by its
        /// description. Otherwise the text reads "Raise" or "Lower", the bold level abbreviation,
        /// "by", and the amount in italics with one decimal, so 2.36 shows as "2.4".
        /// </summary>
        public FormattedString FormattedText
        {
            get
            {
                var formattedString = new FormattedString();

                //an empty color is not the same as "Default" so need to Xamarin's default I guess...
                var defaultColor = App.Instance.Resources["PrimaryTextColor"];
                
                if (Effect.HasCustomFormattedValue)
                {
                    // Spans given an explicit TextColor keep the color read when the text was
                    // built.
                    formattedString.Spans.Add(new Span {Text = Effect.CustomFormattedValue, FontSize = fontSize, FontAttributes = FontAttributes.Bold, TextColor = (Color)defaultColor});
                    formattedString.Spans.Add(new Span {Text = $" {Effect.CustomFormattedDesc}", FontSize = fontSize, TextColor = (Color)defaultColor});
                }
                else
                {
                    formattedString.Spans.Add(new Span {Text = Effect.Raise ? "Raise " : "Lower ", FontSize = fontSize, TextColor = (Color)defaultColor});
                    var abbreviationSpan = new Span {Text = Effect.Type.Abbreviation, FontAttributes = FontAttributes.Bold, FontSize = fontSize};
                    // The abbreviation's color is a dynamic resource picked by level type, so it
                    // follows later resource changes.
                    abbreviationSpan.SetDynamicResource(Span.TextColorProperty, StyleHelper.ColorForLevelType(Effect.Type.Value));
                    formattedString.Spans.Add(abbreviationSpan);
                    formattedString.Spans.Add(new Span {Text = " by ", FontSize = fontSize, TextColor = (Color)defaultColor});
                    formattedString.Spans.Add(new Span {Text = $"{Effect.Amount:0.0}", FontAttributes = FontAttributes.Italic, FontSize = fontSize, TextColor = (Color)defaultColor});
                }
                
                return formattedString;
            }
        }
    }
}

/*
 * Drives the chemical advice screens. It holds the current reading, the pool volume and the volume
 * unit, and gets Raise, Lower and NoChange by comparing the reading with the subclass's Target
 * function. Subclasses supply the target, the list of properties to refresh and the ChemicalLog to
 * record. Every setter here leads into NotifyAllPropertiesChanged, which re-announces that whole
 * list so all derived advice is recomputed. When a subclass edits the pool it sets PoolWasChanged,
 * and CancelCommand then recomputes suggested targets and saves the pool in the background.
 */
using LiteDB;
using PoolMath;
using static PoolMath.Calculator;
using static PoolMath.ChemicalTypes;
using PoolMath.Data;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using CydeBex;
using Xamarin.Forms;

namespace CydeBex
{
    public abstract class BaseAdviceViewModel : BaseViewModel
    {
        /// <summary>
        /// Warning texts shared with subclasses; ChAdviceViewModel shows the recommended one in
        /// preference to the ideal one.
        /// </summary>
        internal const string TEXT_OUTSIDE_RECOMMENDED = "Your target is outside the recommended range!";
        internal const string TEXT_OUTSIDE_IDEAL = "Your target is outside the ideal range";

        private double? currentValue;
        private long poolVolume;
        private ChemicalTypes.EnumItem<Units> poolVolumeUnit;
        private ICommand logChemicalCommand;
        /// <summary>
        /// Evaluated on every read of Raise, Lower and NoChange, so a function that reads the pool
        /// target always compares against the latest target.
        /// </summary>
        public abstract Func<Double> Target { get; }

        public BaseAdviceViewModel(double? lastValue, DateTime? lastTime)
        {
            // Volume and unit are copied from the current pool once; with no pool the volume falls
            // back to 10000 and the unit to default(Units). Later edits to PoolVolume or
            // PoolVolumeUnit stay in this view model and are not written back to the pool.
            poolVolume = DataClient.Instance?.CurrentPool?.Volume ?? 10000;
            poolVolumeUnit = ChemicalTypes.GetVolumeUnits(DataClient.Instance?.CurrentPool?.PoolVolumeUnit ?? default(Units));
            LastValue = lastValue;
            LastTime = lastTime;
            CancelCommand = new Command(() =>
            {
                // Since we may have changed suggested values in this calc, we need to update before we get out
                Pool.UpdateSuggestedTargets(true);
                // Only a pool edited through this screen is saved.
                if (PoolWasChanged)
                {
                    // Pool rereads DataClient.Instance.CurrentPool on every access, so the
                    // reference is captured here to save the pool that was current when cancel
                    // ran.
                    var changedPool = Pool;
                        // The save runs on the thread pool and is not awaited, so cancel returns
                        // at once; a failure is only logged through EventService.
                        Task.Run(async () =>
                        {
                            try
                            {
                                await DataClient.Instance.SavePool(changedPool);
                            }
                            catch (Exception ex)
                            {
                                EventService.Log(ex, true);
                            }
                        });
                }
            });
        }

        #region Public Properties
        public Page Parent { get; set; }
        public Double? LastValue { get; private set; }
        public DateTime? LastTime { get; private set; }
        public Pool Pool => DataClient.Instance.CurrentPool;
        public virtual double? CurrentValue
        {
            get => currentValue;
            set
            {
                // Values that IsNearlyEqual judges equal at 0.01 are dropped without notifying,
                // e.g. 7.2 followed by 7.205; a change to or from null always goes through.
                if (currentValue.HasValue && value.HasValue)
                {
                    if (currentValue.Value.IsNearlyEqual(value.Value, 0.01))
                    {
                        // No change
                        return;
                    }
                }
                currentValue = value;
                NotifyAllPropertiesChanged();
            }
        }
        /// <summary>
        /// Produces pre text, the value in bold at the medium label size, then post text, joined by
        /// single spaces, e.g. "Replace 20% by volume...".
        /// </summary>
        protected FormattedString FormatAdvice(string pre, string value, string post)
        {
            var size = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
            return new FormattedString
            {
                Spans = 
                {
                    new Span { Text = pre + " " },
                    new Span { Text = value, FontAttributes = FontAttributes.Bold, FontSize = size },
                    new Span { Text = " " + post }
                }
            };
        }
        /// <summary>
        /// Each tuple is pre text, bold value and post text; an empty or null part adds no span.
        /// </summary>
        protected FormattedString FormatAdvice(params Tuple<string, string, string>[] preValuePosts)
        {
            var formattedString = new FormattedString();
            Tuple<string, string, string> lastText = null;
            foreach (var tuple in preValuePosts)
            {
                // A tuple whose value matches the previous tuple's value is dropped with its pre
                // and post text; the match ignores case and treats null as empty. The dropped
                // tuple still becomes the one the next tuple is compared with. E.g. ("Add","2
                // gal"), ("or","2 GAL"), (closing, null) renders "Add 2 gal" and then the closing
                // text. A closing tuple with a null value is also dropped when the tuple before it
                // had an empty value.
                if (lastText != null && (tuple.Item2 ?? string.Empty).Equals(lastText?.Item2 ?? string.Empty, StringComparison.OrdinalIgnoreCase))
                {
                    // When remove contains adjoining identical strings in a row. like "..or or", skip it
                    lastText = tuple;
                    continue;
                }
                // An "or" with no value is skipped without updating lastText, so the next tuple is
                // still compared with the value before it.
                if (tuple.Item1.Equals("or", StringComparison.OrdinalIgnoreCase) && string.IsNullOrEmpty(tuple.Item2))
                {
                    // Skip conjuntions not followed by values
                    continue;
                }
                var size = Device.GetNamedSize(NamedSize.Medium, typeof(Label));

                if (!string.IsNullOrEmpty(tuple.Item1))
                {
                    formattedString.Spans.Add(new Span { Text = tuple.Item1 + " " });
                }
                if (!string.IsNullOrEmpty(tuple.Item2))
                {
                    formattedString.Spans.Add(new Span { Text = tuple.Item2, FontAttributes = FontAttributes.Bold, FontSize = size });
                }
                if (!string.IsNullOrEmpty(tuple.Item3))
                {
                    formattedString.Spans.Add(new Span { Text = " " + tuple.Item3 });
                }
                lastText = tuple;
            }
            return formattedString;
        }
        /// <summary>
        /// A null reading counts as 0, so with no reading and a positive target Raise is true.
        /// Raise and Lower use strict comparisons, so a reading within NoChange's tolerance of the
        /// target can still set one of them.
        /// </summary>
        public bool Raise => CurrentValue.GetValueOrDefault() < Target();
        public bool Lower => CurrentValue.GetValueOrDefault() > Target();
        public bool NoChange => CurrentValue.GetValueOrDefault().IsNearlyEqual(Target(), 0.00001);
        public ICommand CancelCommand { get; private set; }
        /// <summary>
        /// Set by subclasses when an edit changes the pool; the setters shown only ever set it to
        /// true, so once set every later cancel saves.
        /// </summary>
        public bool PoolWasChanged { get; protected set; }
        public long PoolVolume
        {
            get => poolVolume;
            set
            {
                // Setting an equal value returns early and raises no notifications.
                if (poolVolume == value)
                {
                    return;
                }
                poolVolume = value;
                NotifyAllPropertiesChanged();
            }
        }
        public ChemicalTypes.EnumItem<Units> PoolVolumeUnit
        {
            get => poolVolumeUnit;
            set
            {
                if (poolVolumeUnit == value)
                {
                    return;
                }
                poolVolumeUnit = value;
                NotifyAllPropertiesChanged();
            }
        }
        public bool ShowPoolVolume
        {
            get
            {
                return DataClient.Instance?.CurrentPool?.AlwaysShowPoolVolume ?? false;
            }
        }
        #endregion
        /// <summary>
        /// Raises change notifications for every name in the subclass's AllPropertiesToNotify; with
        /// the base's null list nothing is raised.
        /// </summary>
        public virtual void NotifyAllPropertiesChanged(params string[] properties)
        {
            if (AllPropertiesToNotify?.Length > 0)
            {
                base.NotifyPropertiesChanged(AllPropertiesToNotify);
            }
        }
        protected virtual string[] AllPropertiesToNotify => null;

        public ICommand LogChemicalCommand
        {
            get
            {
                // Built once on first read and reused afterwards.
                if (logChemicalCommand == null)
                {
                    logChemicalCommand = new AsyncCommand(async () =>
                    {
                        // The log is computed before the sheet opens, so it records the amounts
                        // for the inputs at the moment of the tap.
                        var log = GetChemicalLog();
                        var action = await DialogService.DisplayActionSheet(Parent, "Log that I've added...", "Cancel", null, "Suggested Amount", $"Different Amount...");
                        // The suggested amount is saved straight away when chosen; Cancel saves nothing.
                        if (action == "Suggested Amount")
                        {
                            // The HUD is dismissed in finally, so it closes whether the save
                            // succeeds or throws; failures are only logged.
                            HudService.ShowHud(LocalizedStrings.Instance.Saving);
                            try
                            {
                                await DataClient.Instance.SaveLog(Pool, log);
                            }
                            catch (Exception ex)
                            {
                                EventService.Log(ex, true);
                            }
                            finally
                            {
                                HudService.Dismiss();
                            }
                        }
                        else if (action == "Different Amount...")
                        {
                            // This choice opens the prefilled log in a modal page where the amount
                            // can be edited before saving; Cancel or any other result does
                            // nothing.
                            var chemLogPage = new ChemicalLogPage(log);
                            var nav = new BarColorNavigationPage(chemLogPage);
                            await App.Instance.NavigateToModal(nav, true);
                        }
                    });
                }
                return logChemicalCommand;
            }
        }
        public string LogChemicalButtonText => "Log addition...";

        protected abstract ChemicalLog GetChemicalLog();
    }
}

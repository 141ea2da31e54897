/*
 * Backs the pool overview screen with data read from DataClient's current pool: chemical readings,
 * maintenance reminders, alerts, and the commands the screen binds to. LevelAlerts grades each
 * reading with GetAlertLevel against the pool's ranges. Alerts and HasAlerts then filter those
 * grades by the pool's hide settings, and Alerts turns them into formatted messages followed by
 * overdue reminders. Pool-derived values are computed on each read rather than stored, so the view
 * sees new data only after a change notification, such as the ones RefreshCommand raises after
 * syncing. Commands are created on first read and reused afterwards.
 */
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using System.Windows.Input;
using System;

namespace CydeBex
{    
    public class OverviewViewModel : BaseViewModel
    {        
        public OverviewViewModel()
        {
        }
        
        public Page ParentPage { get; private set; }

        /// <summary>
        /// Read from DataClient on every access and can be null; most members below guard it with
        /// ?. or an explicit null test.
        /// </summary>
        public PoolMath.Data.Pool Pool => DataClient.Instance.CurrentPool;
        /// <summary>
        /// Falls back to a new, empty Overview when either the client instance or its current pool
        /// is null, so readers get that object's defaults instead of a null; a fresh one is made on
        /// each such read.
        /// </summary>
        public PoolMath.Data.Overview Overview => DataClient.Instance?.CurrentPool?.Overview ?? new PoolMath.Data.Overview();

        #region Reminders

        /// <summary>
        /// Each reminder property builds a new Reminder on every read from the pool's settings and
        /// the overview's last date. DoRemind is true only when the pool flag is exactly true, so
        /// having no pool turns reminding off. RemindAfterDays falls back to 7 when the lookup
        /// gives null.
        /// </summary>
        public Reminder BackwashedReminder => new Reminder {
            Name = "Backwashing",
            DoRemind = Pool?.RemindBackwashed == true,
            RemindAfterDays = Pool?.RemindBackwashedDays ?? 7,
            Last = Overview?.LastBackwashed
        };

        public Reminder BrushedReminder => new Reminder {
            Name = "Brushing",
            DoRemind = Pool?.RemindBrushed == true,
            RemindAfterDays = Pool?.RemindBrushedDays ?? 7,
            Last = Overview?.LastBrushed
        };

        public Reminder CleanedFilterReminder => new Reminder {
            Name = "Filter Cleaning",
            DoRemind = Pool?.RemindCleanedFilter == true,
            RemindAfterDays = Pool?.RemindCleanedFilterDays ?? 7,
            Last = Overview?.LastCleanedFilter
        };

        public Reminder VacuumedReminder => new Reminder {
            Name = "Vacuuming",
            DoRemind = Pool?.RemindVacuumed == true,
            RemindAfterDays = Pool?.RemindVacuumedDays ?? 7,
            Last = Overview?.LastVacuumed
        };

        /// <summary>
        /// True when any of the four reminders reports IsOverdue; builds four fresh Reminder
        /// objects per read.
        /// </summary>
        public bool HasReminders => VacuumedReminder.IsOverdue || BrushedReminder.IsOverdue || CleanedFilterReminder.IsOverdue || BackwashedReminder.IsOverdue;

        #endregion

        #region Alerts

        // Does not take into account user preferences for pool (e.g. hide alerts in whatever range)
        static AlertType GetAlertLevel(double? lastValue, double? min, double? max, double? idealMin, double? idealMax) {

            // A missing reading never raises an alert.
            if (lastValue == null) {
                return AlertType.None;
            }

            // Outer bounds are checked first, so a reading outside them is graded Recommended even
            // if it is also outside the ideal band. Example: pH 6.9 with min 7.2 gives
            // Recommended.
            if ((min != null && lastValue < min) || (max != null && lastValue > max)) {
                return AlertType.Recommended;
            }

            // Only reached when the reading is within the outer bounds. An idealMin takes part
            // only if it is zero or more, and an idealMax only if it is above zero, so an idealMax
            // of 0 means no upper ideal bound. Example: pH 7.3 with min 7.2, max 7.8 and idealMin
            // 7.4 gives Ideal.
            if ((idealMin != null && idealMin >= 0 && lastValue < idealMin) || (idealMax != null && idealMax > 0 && lastValue > idealMax)) {
                return AlertType.Ideal;
            }

            return AlertType.None;
        }

        /// <summary>
        /// Overdue reminders are checked before any level, so one overdue reminder makes this true
        /// whatever the hide settings are.
        /// </summary>
        public bool HasAlerts {
            get {
                if (HasReminders) {
                    return true;
                }

                if (Pool == null) {
                    return false;
                }

                var list = LevelAlerts();
                
                // This mirrors the filtering in Alerts. With ideal alerts hidden, only Recommended
                // entries count, and only if those are not hidden too. With ideal alerts shown,
                // Ideal entries count, and Recommended ones unless those are hidden.
                if (Pool?.HideIdealRangeAlerts == true) {
                    if (Pool?.HideRecommendedRangeAlerts != true && list != null) {
                        if (list.Any(i => i.type == AlertType.Recommended)) {
                            return true;
                        }
                    } 
                }
                else if (list != null) {
                    if (list.Any(i => i.type == AlertType.Ideal || (i.type == AlertType.Recommended && Pool?.HideRecommendedRangeAlerts != true))) {
                        return true;
                    }
                }                

                return false;
            }
        }

        /// <summary>
        /// Grades the latest reading of each level and pairs it with its short label and level
        /// color; entries graded None stay in the list. FC, pH, TA, CYA and CH are always present
        /// in that order, and this order sets the order of names in the alert messages.
        /// </summary>
        List<(string name, Color bgColor, AlertType type)> LevelAlerts() {
            if (Pool == null) {
                return new List<(string name, Color bgColor, AlertType type)>();
            }

            var list = new List<(string name, Color bgColor, AlertType type)> {
                ("FC", StyleHelper.GetColorForLevelType(PoolMath.ChemicalLevelType.FC), GetAlertLevel(Overview?.FreeChlorine, Pool.SuggestedValues.FreeChlorineMin, Pool.SuggestedValues.FreeChlorineMax, Pool.SuggestedValues.FreeChlorineIdealMin, Pool.SuggestedValues.FreeChlorineIdealMax)),
                ("pH", StyleHelper.GetColorForLevelType(PoolMath.ChemicalLevelType.Ph), GetAlertLevel(Overview?.Ph, Pool.SuggestedValues.PhMin, Pool.SuggestedValues.PhMax, Pool.SuggestedValues.PhIdealMin, Pool.SuggestedValues.PhIdealMax)),
                ("TA", StyleHelper.GetColorForLevelType(PoolMath.ChemicalLevelType.TA), GetAlertLevel(Overview?.TotalAlkalinity, Pool.SuggestedValues.TotalAlkalinityMin, Pool.SuggestedValues.TotalAlkalinityMax, Pool.SuggestedValues.TotalAlkalinityIdealMin, Pool.SuggestedValues.TotalAlkalinityIdealMax)),
                ("CYA", StyleHelper.GetColorForLevelType(PoolMath.ChemicalLevelType.CYA), GetAlertLevel(Overview?.Cya, Pool.SuggestedValues.CyaMin, Pool.SuggestedValues.CyaMax, Pool.SuggestedValues.CyaIdealMin, Pool.SuggestedValues.CyaIdealMax)),
                ("CH", StyleHelper.GetColorForLevelType(PoolMath.ChemicalLevelType.CH), GetAlertLevel(Overview?.CalciumHardness, Pool.SuggestedValues.CalciumHardnessMin, Pool.SuggestedValues.CalciumHardnessMax, Pool.SuggestedValues.CalciumHardnessIdealMin, Pool.SuggestedValues.CalciumHardnessIdealMax))
            };

            // Borates, salt and CSI are added only when the pool tracks them. They pass null ideal
            // bounds, so GetAlertLevel grades them None or Recommended but never Ideal.
            if (Pool.TrackBorates) {                
                list.Add(("BOR", StyleHelper.GetColorForLevelType(PoolMath.ChemicalLevelType.Borates), GetAlertLevel(Overview?.Borates, Pool.BoratesMin, Pool.BoratesMax, null, null)));
            }

            if (Pool.TrackSalt) {                
                list.Add(("SALT", StyleHelper.GetColorForLevelType(PoolMath.ChemicalLevelType.Salt), GetAlertLevel(Overview?.Salt, Pool.SaltMin, Pool.SaltMax, null, null)));
            }

            if (Pool.TrackCSI) {
                list.Add(("CSI", StyleHelper.GetColorForLevelType(PoolMath.ChemicalLevelType.CSI), GetAlertLevel(Overview?.CSI, Pool.CsiMin, Pool.CsiMax, null, null)));
            }

            return list;
        }

        /// <summary>
        /// Recommended means outside the outer min/max; Ideal means inside those but outside the
        /// narrower ideal band.
        /// </summary>
        enum AlertType {
            None,
            Ideal,
            Recommended
        }

        /// <summary>
        /// Builds the name list as spans, putting a plain ", " span before every name but the
        /// first, so FC and pH become three spans: "FC", ", ", "pH". Name spans take the level's
        /// color. An empty input gives an empty list.
        /// </summary>
        static List<Span> JoinAlertNames(IEnumerable<(string name, Color bgColor, AlertType type)> alerts) {
            var first = true;
            var spans = new List<Span>();

            foreach (var alert in alerts) {
                if (first == false) {
                    spans.Add(SpanBuilder.Create(", "));
                }
                else {
                    first = false;
                }

                spans.Add(SpanBuilder.Create(alert.name, alert.bgColor, true, NamedSize.Body));
            }

            return spans;
        }

        /// <summary>
        /// Builds messages in a fixed order. First comes one combined message for levels outside
        /// the recommended range, then one for levels outside the ideal range. Then comes one per
        /// overdue reminder, in the order backwashing, filter cleaning, vacuuming, brushing. With
        /// no pool it returns an empty list, with no reminders either.
        /// </summary>
        public List<OverviewAlert> Alerts {
            get {
                var list = new List<OverviewAlert>();

                if (Pool == null) {
                    return list;
                }

                var alertLevels = LevelAlerts();

                // A hide flag set to true empties that group, so no message is built for it below.
                var recommendedLevelAlerts = Pool?.HideRecommendedRangeAlerts == true ? new List<(string name, Color bgColor, AlertType type)>()
                    : alertLevels.Where(l => l.type == AlertType.Recommended).ToList();

                var idealLevelAlerts = Pool?.HideIdealRangeAlerts == true ? new List<(string name, Color bgColor, AlertType type)>()
                    : alertLevels.Where(l => l.type == AlertType.Ideal).ToList();

                // Local helper that turns an overdue Reminder into an alert, using the reminder's
                // own formatted text and the reminder icon.
                OverviewAlert reminderToAlert(Reminder reminder) => new OverviewAlert {
                    IconColor = StyleHelper.PrimaryIconAccentColor,
                    IconGlyph = FontGlyphs.Reminder,
                    Message = reminder.FormattedText
                };

                if (recommendedLevelAlerts.Any()) {
                    var variableSpans = JoinAlertNames(recommendedLevelAlerts); // Require join function since can't use join when using string and list                    
                    // The verb agrees with the count: one level gives "CYA is outside the
                    // recommended range", and two or more give "FC, pH are outside the recommended
                    // range". The sentence span keeps the default color.
                    variableSpans.Add(SpanBuilder.Create($" {(recommendedLevelAlerts.Count > 1 ? "are" : "is")} outside the recommended range", default(Color), false, NamedSize.Body));

                    list.Add(new OverviewAlert {
                        IconColor = StyleHelper.AlertRecommendedColor,
                        IconGlyph = FontGlyphs.Alert,
                        Message = FormattedTextBuilder.Create(variableSpans.ToArray())
                    });
                }

                if (idealLevelAlerts.Any()) {
                    var variableSpans = JoinAlertNames(idealLevelAlerts); // Require join function since can't use join when using string and list                    
                    // Same pattern as the recommended message, worded for the ideal range and
                    // shown with the ideal alert color.
                    variableSpans.Add(SpanBuilder.Create($" {(idealLevelAlerts.Count > 1 ? "are" : "is")} outside the ideal range", default(Color), false, NamedSize.Body));

                    list.Add(new OverviewAlert {
                        IconColor = StyleHelper.AlertIdealColor,
                        IconGlyph = FontGlyphs.Alert,
                        Message = FormattedTextBuilder.Create(variableSpans.ToArray())
                    });
                }

                if (BackwashedReminder.IsOverdue) {
                    list.Add(reminderToAlert(BackwashedReminder));
                }

                if (CleanedFilterReminder.IsOverdue) {
                    list.Add(reminderToAlert(CleanedFilterReminder));
                }

                if (VacuumedReminder.IsOverdue) {
                    list.Add(reminderToAlert(VacuumedReminder));
                }

                if (BrushedReminder.IsOverdue) {
                    list.Add(reminderToAlert(BrushedReminder));
                }

                return list;
            }
        }

        #endregion

        #region Tips

        /// <summary>
        /// The tip is shown unless the setting is exactly true, so a null settings instance keeps
        /// it visible.
        /// </summary>
        public bool ShowTip => AppSettings.Instance?.HideTips != true;

        #endregion

        #region FAB

        public bool UseFAB => false;

        #endregion

        /// <summary>
        /// The setter raises a change notification on every assignment, including ones that leave
        /// the value unchanged.
        /// </summary>
        public bool IsRefreshing {
            get => isRefreshing;

            set {
                isRefreshing = value;
                NotifyPropertyChanged(nameof(IsRefreshing));
            }
        }

        bool isRefreshing;

        /// <summary>
        /// Raises change notices for the pool, overview, tip, alert and filter-cleaning reminder
        /// properties in one call, so bound views re-read their recomputed values.
        /// </summary>
        public void NotifyAllPropertiesChanged() {
            Console.WriteLine("Overview -> NotifyAllPropertiesChanged");
            NotifyPropertiesChanged(nameof(Pool), nameof(Overview), nameof(ShowTip), nameof(Alerts), nameof(HasAlerts), nameof(CleanedFilterReminder));
        }

        ICommand refreshCommand;
        public ICommand RefreshCommand {

            get {
                // Runs the three syncs one after another, each awaited before the next starts. If
                // one throws, the remaining syncs and the notification are skipped and the
                // exception propagates out of the command.
                return BuildCommand(ref refreshCommand, async (s) => {
                    // IsRefreshing drives the pull-to-refresh spinner; it is reset even when a sync
                    // throws.
                    IsRefreshing = true;                    
                    try
                    {
                        await DataClient.Instance.SyncOverview();
                        await DataClient.Instance.SyncPools();
                        await DataClient.Instance.SyncDeletes();
                        NotifyAllPropertiesChanged();
                    }
                    finally
                    {
                        IsRefreshing = false;
                    }
                });
            }
        }

        /// <summary>
        /// Each advice command is created on first read and reused. Running it opens that level's
        /// advice page and passes the name of its accent color from the Advice BG Colors
        /// properties.
        /// </summary>
        ICommand freeChlorineAdviceCommand;
        public ICommand FreeChlorineAdviceCommand {
            get {

                if (freeChlorineAdviceCommand == null) {
                    freeChlorineAdviceCommand = new AsyncCommand(async (p) => {
                        var page = new FreeChlorineAdvicePage();
                        await App.Instance.NavigateTo(page, true, false, FCBgColor);
                    });
                }

                return freeChlorineAdviceCommand;
            }
        }

        ICommand phAdviceCommand;
        public ICommand PhAdviceCommand {
            get {

                if (phAdviceCommand == null) {
                    phAdviceCommand = new AsyncCommand(async (p) => {
                        var page = new PhAdvicePage();
                        await App.Instance.NavigateTo(page, true, false, PhBgColor);
                    });
                }

                return phAdviceCommand;
            }
        }

        ICommand taAdviceCommand;
        public ICommand TaAdviceCommand {
            get {

                if (taAdviceCommand == null) {
                    taAdviceCommand = new AsyncCommand(async (p) => {
                        var page = new TaAdvicePage();
                        await App.Instance.NavigateTo(page, true, false, TABgColor);
                    });
                }

                return taAdviceCommand;
            }
        }

        ICommand chAdviceCommand;
        public ICommand ChAdviceCommand {
            get {

                if (chAdviceCommand == null) {
                    chAdviceCommand = new AsyncCommand(async (p) => {
                        var page = new ChAdvicePage();
                        await App.Instance.NavigateTo(page, true, false, CHBgColor);
                    });
                }

                return chAdviceCommand;
            }
        }

        ICommand cyaAdviceCommand;
        public ICommand CyaAdviceCommand {
            get {

                if (cyaAdviceCommand == null) {
                    cyaAdviceCommand = new AsyncCommand(async (p) => {
                        var page = new CyaAdvicePage();
                        await App.Instance.NavigateTo(page, true, false, CYABgColor);
                    });
                }

                return cyaAdviceCommand;
            }
        }

        ICommand saltCommand;
        public ICommand SaltAdviceCommand {
            get {

                if (saltCommand == null) {
                    saltCommand = new AsyncCommand(async (p) => {
                        var page = new SaltAdvicePage();
                        await App.Instance.NavigateTo(page, true, false, SaltBgColor);
                    });
                }

                return saltCommand;
            }
        }

        ICommand boratesCommand;
        public ICommand BoratesAdviceCommand {
            get {

                if (boratesCommand == null) {
                    boratesCommand = new AsyncCommand(async (p) => {
                        var page = new BoratesAdvicePage();
                        await App.Instance.NavigateTo(page, true, false, BorBgColor);
                    });
                }

                return boratesCommand;
            }
        }

        ICommand csiAdviceCommand;
        public ICommand CsiAdviceCommand {
            get {

                if (csiAdviceCommand == null) {
                    csiAdviceCommand = new AsyncCommand(async (p) => {
                        var page = new CsiAdvicePage();
                        await App.Instance.NavigateTo(page, true, false, CSIBgColor);
                    });
                }

                return csiAdviceCommand;
            }
        }
        
        ICommand poolConfigCommand;
        public ICommand PoolConfigCommand {
            get {

                if (poolConfigCommand == null) {
                    poolConfigCommand = new AsyncCommand(async () => {
                        // Returns without opening the page when there is no pool or its Id is null
                        // or empty.
                        if (string.IsNullOrEmpty(Pool?.Id)) {
                            // There is no pool - should never get here
                            return;
                        }

                        var page = new PoolPage();
                        await App.Instance.NavigateToModal(page);
                        // Runs once the awaited modal navigation completes, so bindings re-read
                        // the pool.
                        NotifyPropertyChanged(nameof(Pool));
                    });
                }

                return poolConfigCommand;
            }
        }

        ICommand hideTipCommand;
        public ICommand HideTipCommand {
            get {

                if (hideTipCommand == null) {
                    hideTipCommand = new AsyncCommand(async (p) => {
                        // The flag is set and saved before ShowTip is re-announced, so the tip
                        // disappears now and the choice persists in saved settings.
                        AppSettings.Instance.HideTips = true;
                        await AppSettings.Save(AppSettings.Instance);
                        NotifyPropertyChanged(nameof(ShowTip));
                    });
                }

                return hideTipCommand;
            }
        }
                     
        ICommand newLogCommand;
        public ICommand NewLogCommand {
            get {

                if (newLogCommand == null) {
                    newLogCommand = new AsyncCommand(async (p) => {
                        await AddNewLog();
                    });
                }

                return newLogCommand;
            }
        }

        ICommand shareCommand;
        public ICommand ShareCommand {
            get {

                if (shareCommand == null) {
                    shareCommand = new AsyncCommand(async (p) => {
                        await SharePoolHelper.SharePool(Pool, 7);
                    });
                }

                return shareCommand;
            }
        }

        /// <summary>
        /// Reads the subscription status on each access.
        /// </summary>
        public bool IsPro => SubscriptionHelper.IsSubscribed;

        /// <summary>
        /// True only when the signed-in user id equals one of three fixed ids.
        /// </summary>
        public bool IsSillyUser => AppSettings.Instance.AuthUserId == "user-100001" || AppSettings.Instance.AuthUserId == "user-100002" || AppSettings.Instance.AuthUserId == "user-100003";

        /// <summary>
        /// Held only in this view model and never saved, so a new instance starts with it false.
        /// </summary>
        public bool SillyHidden { get; set; }

        public bool SillyVisible => !SillyHidden && IsSillyUser;

        ICommand hideSillyCommand;
        public ICommand HideSillyCommand {
            get {

                if (hideSillyCommand == null) {
                    // Uses a synchronous Command, and only SillyVisible is re-announced after the
                    // flag is set.
                    hideSillyCommand = new Command(() => {
                        SillyHidden = true;
                        NotifyPropertyChanged(nameof(SillyVisible));
                    });
                }

                return hideSillyCommand;
            }
        }

        #region Advice BG Colors

        /// <summary>
        /// These return names, not Color values; the advice commands pass them to NavigateTo.
        /// </summary>
        public string FCBgColor => "FreeChlorineAccentColor";

        public string PhBgColor => "PhAccentColor";

        public string TABgColor => "TotalAlkalinityAccentColor";

        public string CHBgColor => "CalciumHardnessAccentColor";

        public string CYABgColor => "CyaAccentColor";

        public string SaltBgColor => "SaltAccentColor";

        public string BorBgColor => "BoratesAccentColor";

        public string CSIBgColor => "CsiAccentColor";

        #endregion

        /// <summary>
        /// Follows the same naming pattern as the advice colors, for water temperature.
        /// </summary>
        public string TempBgColor => "WaterTempAccentColor";
    }
}

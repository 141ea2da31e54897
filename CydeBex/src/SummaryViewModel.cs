/*
 * Builds the data behind a pool summary page for a chosen date range: one summary per water
 * reading, expense totals grouped by cost type, and maintenance counts and averages. Callers set
 * From and To first and then call Refresh. Refresh reads the current pool from DataClient, fetches
 * that pool's logs, keeps each log type within the range and replaces every summary property. It
 * then raises one change notification that covers all of them. The Show flags and IsEmpty are
 * computed from those summaries, and the optional readings also depend on the pool's tracking
 * settings.
 */
using Humanizer;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using PoolMath;
using PoolMath.Data;
using System.Threading.Tasks;

namespace CydeBex
{
    public class SummaryViewModel : BaseViewModel
    {
        /// <summary>
        /// One row in the expense or maintenance list, where Display prefers Text and otherwise
        /// falls back to Total formatted with TotalFormat.
        /// </summary>
        public class ItemSummary
        {
            public string Name { get; set; }

            public double Total { get; set; }

            public string Text { get; set; }

            /// <summary>
            /// With the default format, 12.34 shows as "12.3" and 12 shows as "12".
            /// </summary>
            public string TotalFormat { get; set; } = "0.#";

            public string LastLogDate { get; set; }

            public bool HasLastLogDate => !string.IsNullOrEmpty(LastLogDate);

            /// <summary>
            /// A maintenance count row with Text "3x" shows "3x". An expense row with Text unset
            /// and TotalFormat "C" shows Total as currency in the current culture.
            /// </summary>
            public string Display
            {
                get
                {
                    if (!string.IsNullOrEmpty(Text))
                    {
                        return Text;
                    }

                    return Total.ToString(TotalFormat);
                }
            }
        }

        /// <summary>
        /// Refresh swaps this for a newly sorted list instead of changing it in place, so the view
        /// learns of the change only through the page-wide notification.
        /// </summary>
        public List<ItemSummary> Expenses { get; set; } = new List<ItemSummary>();

        /// <summary>
        /// Refresh clears and refills this same collection, so bound views see each item being
        /// removed and added.
        /// </summary>
        public ObservableCollection<ItemSummary> Maintenance { get; set; } = new ObservableCollection<ItemSummary>();

        public SummaryViewModel()
        {
        }

        /// <summary>
        /// Used as given as the inclusive lower bound, so any time of day set here excludes earlier
        /// logs on that date.
        /// </summary>
        public DateTime From { get; set; }

        /// <summary>
        /// Holds the normalized end bound: setting midnight of a date stores 23:59:59.9999999 on
        /// that same date.
        /// </summary>
        private DateTime to;

        /// <summary>
        /// The "To" picker hands back midnight; the range runs to the end of that day.
        /// </summary>
        public DateTime To { get => to; set => to = value.Date.AddDays(1).AddTicks(-1); }

        public FcTypeSummary FcSummary { get; set; }

        public PhTypeSummary PhSummary { get; set; }

        public TaTypeSummary TaSummary { get; set; }

        public ChTypeSummary ChSummary { get; set; }

        public CyaTypeSummary CyaSummary { get; set; }

        public SaltTypeSummary SaltSummary { get; set; }

        public BorTypeSummary BorSummary { get; set; }

        public TempTypeSummary TempSummary { get; set; }

        public CSITypeSummary CsiSummary { get; set; }

        /// <summary>
        /// True only when the pool's overview has both an opening date and a closing date.
        /// </summary>
        public bool HasLastSeason => Pool?.Overview?.LastOpened != null && Pool?.Overview?.LastClosed != null;

        /// <summary>
        /// Either date can be null, for example when HasLastSeason is false.
        /// </summary>
        public Tuple<DateTime?, DateTime?> LastSeasonFromTo => Tuple.Create(Pool?.Overview?.LastOpened, Pool?.Overview?.LastClosed);

        /// <summary>
        /// False until Refresh has created the summary, because a null summary falls through to
        /// false.
        /// </summary>
        public bool ShowFc => FcSummary?.HasData ?? false;

        public bool ShowPh => PhSummary?.HasData ?? false;

        public bool ShowTa => TaSummary?.HasData ?? false;

        public bool ShowCh => ChSummary?.HasData ?? false;

        public bool ShowCya => CyaSummary?.HasData ?? false;

        /// <summary>
        /// Salt, borates, temperature and CSI need both the pool's tracking flag and data in their
        /// summary. With no pool they are false.
        /// </summary>
        public bool ShowSalt => Pool?.TrackSalt == true ? SaltSummary?.HasData ?? false : false;

        public bool ShowBor => Pool?.TrackBorates == true ? BorSummary?.HasData ?? false : false;

        public bool ShowTemp => Pool?.TrackWaterTemp == true ? TempSummary?.HasData ?? false : false;

        public bool ShowCSI => Pool?.TrackCSI == true ? CsiSummary?.HasData ?? false : false;

        /// <summary>
        /// True when no section, required or optional, would be shown.
        /// </summary>
        public bool IsEmpty => !ShowFc && !ShowPh && !ShowTa && !ShowCh && !ShowCya && !ShowSalt && !ShowBor && !ShowTemp && !ShowCSI;
        
        public bool HasExpenses => Expenses.Any();

        /// <summary>
        /// Sum of every grouped expense. Refresh resets it to zero before adding the totals again.
        /// </summary>
        public double TotalExpenses { get; set; }

        public bool HasMaintenance => Maintenance.Any();

        public string ExpensesButtonText { get; set; }

        public string MaintenanceButtonText { get; set; }

        /// <summary>
        /// Read from DataClient on every access, so it is null when there is no client or no
        /// current pool.
        /// </summary>
        public Pool Pool => DataClient.Instance?.CurrentPool;

        public async Task Refresh()
        {
            // A local copy keeps one pool instance for the whole refresh, even if the current pool
            // changes partway through.
            Pool pool = Pool;
            // With no pool or no client, nothing is replaced and no notification is raised, so the
            // page keeps showing the earlier results.
            if (pool != null && DataClient.Instance != null)
            {
                // Only "testlog" entries whose timestamp lies within From..To inclusive are kept.
                List<TestLog> testLogs = DataClient.Instance.GetLogs(pool.Id, From, To)?.Where(l => l.Type == "testlog").Where(IsInRange).Select(l => l as TestLog).ToList();
                // Uses the same type and range filter as the test logs, but keeps chemical
                // additions.
                List<ChemicalLog> chemLogs = DataClient.Instance.GetLogs(pool.Id, From, To)?.Where(l => l.Type == "chemlog").Where(IsInRange).Select(l => l as ChemicalLog).ToList();
                // Schedules are calculated for the same From..To window as the logs.
                IEnumerable<ScheduleDayCalculation> scheduledDays = DataClient.Instance.CalculateSchedules(From, To, pool);
                // Only the free chlorine summary receives the scheduled days between From and To.
                FcSummary = new FcTypeSummary(pool.Units, testLogs, chemLogs, scheduledDays, pool.SanitizerType == SanitizerType.SWG) { Name = "Free Chlorine", AccentColorResourceKey = "FreeChlorineAccentColor" };
                PhSummary = new PhTypeSummary(pool.Units, testLogs, chemLogs) { Name = "pH", AccentColorResourceKey = "PhAccentColor" };
                TaSummary = new TaTypeSummary(pool.Units, testLogs, chemLogs) { Name = "Total Alkalinity", AccentColorResourceKey = "TotalAlkalinityAccentColor" };
                ChSummary = new ChTypeSummary(pool.Units, testLogs, chemLogs) { Name = "Calcium Hardness", AccentColorResourceKey = "CalciumHardnessAccentColor" };
                CyaSummary = new CyaTypeSummary(pool.Units, testLogs, chemLogs) { Name = "CYA", AccentColorResourceKey = "CyaAccentColor" };
                SaltSummary = new SaltTypeSummary(pool.Units, testLogs, chemLogs) { Name = "Salt", AccentColorResourceKey = "SaltAccentColor" };
                BorSummary = new BorTypeSummary(pool.Units, testLogs, chemLogs) { Name = "Borates", AccentColorResourceKey = "BoratesAccentColor" };
                TempSummary = new TempTypeSummary(pool.Units, testLogs, chemLogs) { Name = "Water Temperature", AccentColorResourceKey = "WaterTempAccentColor" };
                CsiSummary = new CSITypeSummary(pool.Units, testLogs, chemLogs) { Name = "CSI", AccentColorResourceKey = "CsiAccentColor" };
                // Clearing and zeroing first stops a repeated Refresh from adding the same costs
                // twice.
                Expenses.Clear();
                TotalExpenses = 0;
                List<CostLog> costLogs = DataClient.Instance.GetLogs(pool.Id, From, To)?.Where(l => l.Type == "costlog").Where(IsInRange).Select(e => e as CostLog).ToList();
                // One row per cost type. For example, three logs of one type costing 10, 5 and 20
                // become a single row with a total of 35.
                foreach (var g in costLogs.GroupBy(e => e.CostTypeId))
                {
                    // An id with no matching cost type is labelled "Other". Two such ids still
                    // form separate groups, so each gets its own "Other" row.
                    string label = PoolMath.Data.Costs.GetType(DataClient.Instance.CostTypes, g.Key)?.Name ?? "Other";
                    // A log with no cost adds 0 to the group total.
                    double totalCost = g.Sum(gi => gi.Cost ?? 0.0);
                    Expenses.Add(new ItemSummary
                    {
                        Name = label,
                        Total = totalCost,
                        TotalFormat = "C"
                    });

                    TotalExpenses += totalCost;
                }

                // Largest totals come first. The list is a new instance, so the ordering survives
                // only because this property is replaced.
                Expenses = Expenses.OrderByDescending(e => e.Total).ToList();
                Maintenance.Clear();
                List<MaintenanceLog> maintLogs = DataClient.Instance.GetLogs(pool.Id, From, To)?.Where(l => l.Type == "maintlog").Where(IsInRange).Select(e => e as MaintenanceLog).ToList();
                // One log can set several flags, and it is counted once under each flag it sets.
                int timesVacuumed = maintLogs.Count(m => m.Vacuumed);
                int timesBrushed = maintLogs.Count(m => m.Brushed);
                int timesBackwashed = maintLogs.Count(m => m.Backwashed);
                int timesCleanedFilter = maintLogs.Count(m => m.CleanedFilter);
                // Each "last" entry is the newest log that has its flag set or its value present.
                // It is null when there is no such log, and the text built from it is then empty.
                MaintenanceLog lastVacuum = maintLogs.Where(m => m.Vacuumed).OrderByDescending(m => m.LogTimestamp).FirstOrDefault();
                MaintenanceLog lastBrushed = maintLogs.Where(m => m.Brushed).OrderByDescending(m => m.LogTimestamp).FirstOrDefault();
                MaintenanceLog lastBackwashed = maintLogs.Where(m => m.Backwashed).OrderByDescending(m => m.LogTimestamp).FirstOrDefault();
                MaintenanceLog lastCleanedFilter = maintLogs.Where(m => m.CleanedFilter).OrderByDescending(m => m.LogTimestamp).FirstOrDefault();
                MaintenanceLog lastFlowRate = maintLogs.Where(m => m.FlowRate != null).OrderByDescending(m => m.LogTimestamp).FirstOrDefault();
                MaintenanceLog lastPressure = maintLogs.Where(m => m.Pressure != null).OrderByDescending(m => m.LogTimestamp).FirstOrDefault();
                // Humanize turns the timestamp into relative wording such as "2 days ago".
                string vacuumDate = lastVacuum != null ? $"Last: {lastVacuum.LogTimestamp.Humanize()}" : string.Empty;
                string brushedDate = lastBrushed != null ? $"Last: {lastBrushed.LogTimestamp.Humanize()}" : string.Empty;
                string backwashedDate = lastBackwashed != null ? $"Last: {lastBackwashed.LogTimestamp.Humanize()}" : string.Empty;
                string cleanedDate = lastCleanedFilter != null ? $"Last: {lastCleanedFilter.LogTimestamp.Humanize()}" : string.Empty;
                // A flow rate of 12.5 logged three days ago reads "Last: 12.5 • 3 days ago".
                string flowDate = lastFlowRate != null ? $"Last: {lastFlowRate.FlowRate.Value:0.#} • {lastFlowRate.LogTimestamp.Humanize()}" : string.Empty;
                string pressureDate = lastPressure != null ? $"Last: {lastPressure.Pressure.Value:0.#} • {lastPressure.LogTimestamp.Humanize()}" : string.Empty;
                // Rows appear only for tasks done at least once, in this order: vacuumed,
                // backwashed, brushed, cleaned filter.
                if (timesVacuumed > 0)
                {
                    Maintenance.Add(new ItemSummary
                    {
                        Name = "Vacuumed",
                        Text = timesVacuumed + "x",
                        LastLogDate = vacuumDate
                    });
                }

                if (timesBackwashed > 0)
                {
                    Maintenance.Add(new ItemSummary
                    {
                        Name = "Backwashed Filter",
                        Text = timesBackwashed + "x",
                        LastLogDate = backwashedDate
                    });
                }

                if (timesBrushed > 0)
                {
                    Maintenance.Add(new ItemSummary
                    {
                        Name = "Brushed",
                        Text = timesBrushed + "x",
                        LastLogDate = brushedDate
                    });
                }

                if (timesCleanedFilter > 0)
                {
                    Maintenance.Add(new ItemSummary
                    {
                        Name = "Cleaned Filter",
                        Text = timesCleanedFilter + "x",
                        LastLogDate = cleanedDate
                    });
                }

                // The average covers only logs that have a flow rate. Values of 10 and 20 give 15,
                // and Display shows it with the default "0.#" format.
                if (maintLogs.Any(m => m.FlowRate != null))
                {
                    Maintenance.Add(new ItemSummary
                    {
                        Name = "Average Flow Rate",
                        Total = maintLogs.Where(m => m.FlowRate != null).Average(m => m.FlowRate.Value),
                        LastLogDate = flowDate
                    });
                }

                // Pressure follows the same rule: the row appears only when at least one log has a
                // pressure, and logs without one are left out of the average.
                if (maintLogs.Any(m => m.Pressure != null))
                {
                    Maintenance.Add(new ItemSummary
                    {
                        Name = "Average Pressure",
                        Total = maintLogs.Where(m => m.Pressure != null).Average(m => m.Pressure.Value),
                        LastLogDate = pressureDate
                    });
                }

                // Every property above was replaced without notice, so the page reads them all again.
                NotifyPropertyChanged(string.Empty);
            }
        }

        /// <summary>
        /// Both ends are inclusive. The check is applied again to the logs the client returned, so
        /// only logs inside From..To are kept.
        /// </summary>
        private bool IsInRange(Log l)
        {
            return l.LogTimestamp >= From && l.LogTimestamp <= To;
        }
    }
}

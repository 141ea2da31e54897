/*
 * Editor view model for a pump schedule change log, and the segment list behind it.
 * PumpDailyScheduleViewModel wraps each segment of the log in a PumpScheduleSegmentViewModel.
 * After any add, remove or field edit, it rebuilds the log's schedule from the wrappers' segments
 * in list order. An override log holds at most one segment, in OverrideSegment, while a regular
 * log holds a whole PumpDailySchedule.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using PoolMath.Data;
using Xamarin.Forms;

namespace CydeBex
{
    /// <summary>
    /// Pump schedule change editor; the segments are edited through Daily (the page's
    /// ScheduleSegmentsControl).
    /// </summary>
    public class PumpScheduleChangeLogViewModel : BaseLogViewModel<PumpScheduleChangeLog>
    {
        public PumpScheduleChangeLogViewModel(PumpScheduleChangeLog log, bool isOverride = false, bool fromShortcut = false, Action callback = null) : base(log, fromShortcut, callback)
        {
            // Only a null argument is made an override. Log is read from the base class, and
            // CaptureDirtyState runs after the flag is set, so it records the log with IsOverride
            // already true.
            if (log == null && isOverride)
            {
                Log.IsOverride = true;
                Log.CaptureDirtyState();
            }

            Daily = new PumpDailyScheduleViewModel(Log, Pool);
        }

        public PumpDailyScheduleViewModel Daily { get; private set; }
    }

    /// <summary>
    /// The segments of a schedule change: the whole daily schedule, or the one override segment.
    /// Each edit puts a new schedule on the log, so the log shows as changed.
    /// </summary>
    public class PumpDailyScheduleViewModel : BaseViewModel
    {
        private readonly PumpScheduleChangeLog log;
        private readonly Pool pool;
        private ICommand addCommand;

        public PumpDailyScheduleViewModel(PumpScheduleChangeLog log, Pool pool)
        {
            this.log = log;
            this.pool = pool;

            // A null OverrideSegment is filtered out and a null DailySchedule falls back to an
            // empty sequence, so either case starts with no rows.
            var segments = log.IsOverride
                ? new[] { log.OverrideSegment }.Where(s => s != null)
                : log.DailySchedule?.Segments ?? Enumerable.Empty<PumpScheduleSegment>();
            SegmentViewModels = new ObservableCollection<PumpScheduleSegmentViewModel>(segments.Select(CreateSegmentViewModel));
        }

        public ObservableCollection<PumpScheduleSegmentViewModel> SegmentViewModels { get; private set; }

        public ICommand AddCommand
        {
            get
            {
                if (addCommand == null)
                {
                    addCommand = new Command(() =>
                    {
                        SegmentViewModels.Add(CreateSegmentViewModel(new PumpScheduleSegment()));
                        UpdateLog();
                    });
                }

                return addCommand;
            }
        }

        /// <summary>
        /// Each row gets UpdateLog as its change callback, plus a remove callback that drops the
        /// row from this list before rebuilding the log.
        /// </summary>
        private PumpScheduleSegmentViewModel CreateSegmentViewModel(PumpScheduleSegment segment) =>
            new PumpScheduleSegmentViewModel(segment, pool, UpdateLog, s =>
            {
                SegmentViewModels.Remove(s);
                UpdateLog();
            });

        private void UpdateLog()
        {
            var segments = SegmentViewModels.Select(s => s.Segment).ToList();
            if (log.IsOverride)
            {
                // An override log stores only the first row, and with no rows OverrideSegment
                // becomes null.
                log.OverrideSegment = segments.FirstOrDefault();
            }
            else
            {
                // Segments keep row order: after removing the middle of three rows, the schedule
                // holds the first and the third.
                log.DailySchedule = new PumpDailySchedule { Segments = segments };
            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;

namespace PoolMath.Data
{
    /// <summary>
    /// Works out what the pump did on given days from the pool's pump schedule changes.
    /// </summary>
    public static class PumpScheduling
    {
        const int MinutesPerDay = 24 * 60;

        /// <summary>
        /// The day's pump run time, heater time and, for saltwater pools, the FC the SWG made.
        /// The daily schedule in force is the latest non-override change logged on or before the
        /// end of the day (UTC dates); an override logged on the day replaces that schedule for
        /// its own segment's hours. Null entries in changes are ignored.
        /// </summary>
        public static ScheduleDayCalculation CalculateSchedule(DateTime day, Pool pool, IEnumerable<PumpScheduleChangeLog> changes)
        {
            return CalculateSchedules(day, day, pool, changes).Single();
        }

        /// <summary>
        /// One CalculateSchedule result per day from start to end, both included.
        /// </summary>
        public static IEnumerable<ScheduleDayCalculation> CalculateSchedules(DateTime start, DateTime end, Pool pool, IEnumerable<PumpScheduleChangeLog> changes)
        {
            var list = changes?.Where(c => c != null).ToList() ?? new List<PumpScheduleChangeLog>();
            var results = new List<ScheduleDayCalculation>();

            for (var day = start.Date; day <= end.Date; day = day.AddDays(1))
            {
                results.Add(CalculateDay(day, pool, list));
            }

            return results;
        }

        static ScheduleDayCalculation CalculateDay(DateTime day, Pool pool, List<PumpScheduleChangeLog> changes)
        {
            var date = new DateTime(day.Year, day.Month, day.Day, 0, 0, 0, day.Kind);
            var endOfDay = new DateTime(day.Year, day.Month, day.Day, 23, 59, 59, 999, DateTimeKind.Utc);

            // The segment running in each minute of the day; later ones win.
            var minutes = new PumpScheduleSegment[MinutesPerDay];

            var daily = changes
                .Where(c => !c.IsOverride && ToUtc(c.LogTimestamp) <= endOfDay)
                .OrderByDescending(c => ToUtc(c.LogTimestamp))
                .FirstOrDefault();

            if (daily?.DailySchedule?.Segments != null)
            {
                foreach (var segment in daily.DailySchedule.Segments)
                {
                    Fill(minutes, segment, segment);
                }
            }

            var overrides = changes
                .Where(c => c.IsOverride && c.OverrideSegment != null && ToUtc(c.LogTimestamp).Date == endOfDay.Date)
                .OrderBy(c => ToUtc(c.LogTimestamp));

            foreach (var change in overrides)
            {
                // The override's hours are cleared first, so an override at speed 0 (pump off)
                // still takes the daily schedule's place.
                Fill(minutes, change.OverrideSegment, null);
                if (change.OverrideSegment.Speed != 0)
                {
                    Fill(minutes, change.OverrideSegment, change.OverrideSegment);
                }
            }

            var result = new ScheduleDayCalculation { Day = date };
            var swgHours = new Dictionary<PumpScheduleSegment, double>();

            foreach (var segment in minutes)
            {
                if (segment == null)
                {
                    continue;
                }

                result.PumpRunTime += TimeSpan.FromMinutes(1);
                if (segment.Heat)
                {
                    result.HeatTime += TimeSpan.FromMinutes(1);
                }

                if (segment.SwgPercent.HasValue)
                {
                    swgHours.TryGetValue(segment, out var hours);
                    swgHours[segment] = hours + 1.0 / 60.0;
                }
            }

            if (pool != null && pool.ChemistryType == PoolChemistryType.SWG && pool.SwgLbsPerDay.HasValue && pool.Volume > 0)
            {
                result.FreeChlorinePpm = swgHours.Sum(s => Calculator.CalculateSwgFcPpm(
                    pool.SwgLbsPerDay.Value, s.Key.SwgPercent.Value, s.Value, pool.Volume, pool.PoolVolumeUnit));
            }

            return result;
        }

        /// <summary>
        /// Sets every minute of the segment's window to value. A window whose end is before its
        /// start wraps past midnight; equal times make an empty window.
        /// </summary>
        static void Fill(PumpScheduleSegment[] minutes, PumpScheduleSegment window, PumpScheduleSegment value)
        {
            if (window == null)
            {
                return;
            }

            var start = ToMinute(window.StartTime);
            var end = ToMinute(window.EndTime);
            if (end < start)
            {
                end += MinutesPerDay;
            }

            for (var m = start; m < end; m++)
            {
                minutes[m % MinutesPerDay] = value;
            }
        }

        static int ToMinute(TimeSpan timeOfDay)
        {
            var minute = (int)Math.Round(timeOfDay.TotalMinutes) % MinutesPerDay;
            return minute < 0 ? minute + MinutesPerDay : minute;
        }

        static DateTime ToUtc(DateTime time) => time.Kind == DateTimeKind.Local ? time.ToUniversalTime() : time;
    }
}

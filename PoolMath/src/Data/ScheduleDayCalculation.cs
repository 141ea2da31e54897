/*
 * Holds a day's pump run time, heat time and free chlorine ppm; Day defaults to the UTC time at
 * construction, and both durations default to zero.
 */
using System;

namespace PoolMath.Data
{
    public class ScheduleDayCalculation
    {
        public DateTime Day { get; set; } = DateTime.UtcNow;

        public TimeSpan PumpRunTime { get; set; } = TimeSpan.Zero;

        public TimeSpan HeatTime { get; set; } = TimeSpan.Zero;

        public double FreeChlorinePpm { get; set; }
    }
}

using System;
using System.Diagnostics;

namespace CydeBex
{
    /// <summary>
    /// Measures how long a named step takes; the time is logged by Log() or on Dispose.
    /// </summary>
    public class PerformanceTracker : IDisposable
    {
        readonly string name;
        readonly Stopwatch stopwatch = Stopwatch.StartNew();
        bool logged;

        PerformanceTracker(string name)
        {
            this.name = name;
        }

        public static PerformanceTracker Track(string name)
        {
            return new PerformanceTracker(name);
        }

        public void Log()
        {
            logged = true;
            EventService.Log("{0} took {1} ms", name, stopwatch.ElapsedMilliseconds);
        }

        public void Dispose()
        {
            if (!logged)
            {
                Log();
            }
        }
    }
}

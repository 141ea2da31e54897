// Stand-in device: the main thread's loop (Android's main Looper). Work posted from any thread
// and timers run on the thread that booted the device, one at a time, only while that thread
// pumps the loop (StandInDevice.RunUntilIdle). Its SynchronizationContext makes `await` on the
// main thread come back to the loop and counts async void operations still running.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace AndroidHost
{
    sealed class MainLoop
    {
        sealed class LoopTimer
        {
            public TimeSpan Due;
            public TimeSpan Interval;
            public Func<bool> Callback;
        }

        readonly object gate = new object();
        readonly Queue<Action> queue = new Queue<Action>();
        readonly List<LoopTimer> timers = new List<LoopTimer>();
        readonly AutoResetEvent wake = new AutoResetEvent(false);
        readonly Stopwatch clock = Stopwatch.StartNew();
        int outstandingOperations;

        public MainLoop()
        {
            MainThread = Thread.CurrentThread;
            Context = new LoopSynchronizationContext(this);
        }

        public Thread MainThread { get; }

        public SynchronizationContext Context { get; }

        public bool IsMainThread => Thread.CurrentThread == MainThread;

        public TimeSpan Now => clock.Elapsed;

        /// <summary>
        /// Async void methods started on the main thread that have not finished yet.
        /// </summary>
        public int OutstandingOperations => Volatile.Read(ref outstandingOperations);

        /// <summary>
        /// Set when work or a timer ran, and when the host saw other activity.
        /// </summary>
        public TimeSpan LastActivity { get; private set; }

        public void Post(Action action)
        {
            lock (gate)
            {
                queue.Enqueue(action);
            }
            wake.Set();
        }

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            if (interval < TimeSpan.Zero)
            {
                interval = TimeSpan.Zero;
            }
            lock (gate)
            {
                timers.Add(new LoopTimer { Due = Now + interval, Interval = interval, Callback = callback });
            }
            wake.Set();
        }

        public void MarkActivity()
        {
            LastActivity = Now;
        }

        public bool HasQueuedWork
        {
            get
            {
                lock (gate)
                {
                    return queue.Count > 0;
                }
            }
        }

        /// <summary>
        /// True when a timer is due before now + window.
        /// </summary>
        public bool HasTimerDueWithin(TimeSpan window)
        {
            var limit = Now + window;
            lock (gate)
            {
                foreach (var timer in timers)
                {
                    if (timer.Due <= limit)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Runs the work queued now and the timers that are due, on the main thread. Returns
        /// whether anything ran. afterEach runs after every item (the host's page sweep).
        /// </summary>
        public bool RunPending(Action afterEach)
        {
            if (!IsMainThread)
            {
                throw new InvalidOperationException("The main loop runs only on the thread that booted the device.");
            }

            var previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(Context);
            try
            {
                bool ran = false;
                int count;
                lock (gate)
                {
                    count = queue.Count;
                }
                // Only what was queued on entry runs now, so work that keeps re-posting itself
                // cannot hold the loop.
                for (int i = 0; i < count; i++)
                {
                    Action action;
                    lock (gate)
                    {
                        if (queue.Count == 0)
                        {
                            break;
                        }
                        action = queue.Dequeue();
                    }
                    ran = true;
                    LastActivity = Now;
                    action();
                    afterEach?.Invoke();
                }

                foreach (var timer in TakeDueTimers())
                {
                    ran = true;
                    LastActivity = Now;
                    bool again = timer.Callback();
                    if (again)
                    {
                        timer.Due = Now + timer.Interval;
                        lock (gate)
                        {
                            timers.Add(timer);
                        }
                    }
                    afterEach?.Invoke();
                }
                return ran;
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
            }
        }

        List<LoopTimer> TakeDueTimers()
        {
            var now = Now;
            var due = new List<LoopTimer>();
            lock (gate)
            {
                for (int i = 0; i < timers.Count; i++)
                {
                    if (timers[i].Due <= now)
                    {
                        due.Add(timers[i]);
                        timers.RemoveAt(i);
                        i--;
                    }
                }
            }
            due.Sort((a, b) => a.Due.CompareTo(b.Due));
            return due;
        }

        /// <summary>
        /// Blocks until work is posted, the next timer is due, or at most maxWait.
        /// </summary>
        public void WaitForWork(TimeSpan maxWait)
        {
            var wait = maxWait;
            lock (gate)
            {
                if (queue.Count > 0)
                {
                    return;
                }
                foreach (var timer in timers)
                {
                    var untilDue = timer.Due - Now;
                    if (untilDue < wait)
                    {
                        wait = untilDue;
                    }
                }
            }
            if (wait > TimeSpan.Zero)
            {
                wake.WaitOne(wait);
            }
        }

        sealed class LoopSynchronizationContext : SynchronizationContext
        {
            readonly MainLoop loop;

            public LoopSynchronizationContext(MainLoop loop)
            {
                this.loop = loop;
            }

            public override void Post(SendOrPostCallback d, object state)
            {
                loop.Post(() => d(state));
            }

            public override void Send(SendOrPostCallback d, object state)
            {
                if (loop.IsMainThread)
                {
                    d(state);
                    return;
                }
                using (var done = new ManualResetEventSlim(false))
                {
                    Exception error = null;
                    loop.Post(() =>
                    {
                        try
                        {
                            d(state);
                        }
                        catch (Exception ex)
                        {
                            error = ex;
                        }
                        finally
                        {
                            done.Set();
                        }
                    });
                    done.Wait();
                    if (error != null)
                    {
                        throw new InvalidOperationException("Work sent to the main thread failed.", error);
                    }
                }
            }

            public override SynchronizationContext CreateCopy()
            {
                return this;
            }

            public override void OperationStarted()
            {
                Interlocked.Increment(ref loop.outstandingOperations);
            }

            public override void OperationCompleted()
            {
                Interlocked.Decrement(ref loop.outstandingOperations);
                loop.wake.Set();
            }
        }
    }
}

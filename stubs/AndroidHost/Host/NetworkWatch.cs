// Stand-in device: counts the HTTP requests the process has in flight, from the events that
// .NET's HttpClient publishes on DiagnosticListener ("System.Net.Http.HttpRequestOut.Start" and
// ".Stop"), so that RunUntilIdle waits for the app's calls to a backend before it returns.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace AndroidHost
{
    sealed class NetworkWatch : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
    {
        static readonly NetworkWatch instance = new NetworkWatch();
        static int started;
        static int inFlight;
        static long lastChangeTicks;

        public static void Start()
        {
            if (Interlocked.Exchange(ref started, 1) == 0)
            {
                DiagnosticListener.AllListeners.Subscribe(instance);
            }
        }

        public static int RequestsInFlight => Volatile.Read(ref inFlight);

        /// <summary>
        /// Stopwatch ticks of the last start or end of a request.
        /// </summary>
        public static long LastChangeTicks => Interlocked.Read(ref lastChangeTicks);

        void IObserver<DiagnosticListener>.OnNext(DiagnosticListener listener)
        {
            if (listener.Name == "HttpHandlerDiagnosticListener")
            {
                listener.Subscribe(this, name => name.StartsWith("System.Net.Http.HttpRequestOut", StringComparison.Ordinal));
            }
        }

        void IObserver<KeyValuePair<string, object>>.OnNext(KeyValuePair<string, object> e)
        {
            if (e.Key == "System.Net.Http.HttpRequestOut.Start")
            {
                Interlocked.Increment(ref inFlight);
                Interlocked.Exchange(ref lastChangeTicks, Stopwatch.GetTimestamp());
            }
            else if (e.Key == "System.Net.Http.HttpRequestOut.Stop")
            {
                int current;
                do
                {
                    current = Volatile.Read(ref inFlight);
                }
                while (current > 0 && Interlocked.CompareExchange(ref inFlight, current - 1, current) != current);
                Interlocked.Exchange(ref lastChangeTicks, Stopwatch.GetTimestamp());
            }
        }

        void IObserver<DiagnosticListener>.OnCompleted()
        {
        }

        void IObserver<DiagnosticListener>.OnError(Exception error)
        {
        }

        void IObserver<KeyValuePair<string, object>>.OnCompleted()
        {
        }

        void IObserver<KeyValuePair<string, object>>.OnError(Exception error)
        {
        }
    }
}

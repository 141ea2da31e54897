/*
 * Finds a device on the local network through Android network service discovery and returns its
 * host name or address. InitAsync must run first to create the Wi-Fi multicast lock that
 * ResolveFirstAsync holds while discovery runs. ResolveFirstAsync starts discovery with a
 * DiscoverListener, which passes the first matching service to a ResolveListener, and then awaits
 * that listener's task. The task ends with a host, a failure or a 30-second timeout, and any
 * failure makes the method return null.
 */
using System;
using System.Dynamic;
using System.Threading;
using System.Threading.Tasks;

using Android.Net.Nsd;
using Android.Net.Wifi;
using CydeBex.Services;

[assembly: Xamarin.Forms.Dependency(typeof(CydeBex.Droid.Services.MDnsService))]
namespace CydeBex.Droid.Services
{
    public class MDnsService : IMdnsService
    {
        /// <summary>
        /// Discovered service types are compared with this after their trailing dot is trimmed, so
        /// "_poolduino-http._tcp." matches.
        /// </summary>
        internal const string ServiceType = "_poolduino-http._tcp";
        WifiManager.MulticastLock mlock;

        public Task InitAsync()
        {
            var wifi = (WifiManager)Android.App.Application.Context.GetSystemService(Android.Content.Context.WifiService);
            // ResolveFirstAsync acquires and releases this lock, so InitAsync has to be called
            // before it.
            mlock = wifi.CreateMulticastLock("mDNS Automation Controller");

            return Task.CompletedTask;
        }

        public async Task<string> ResolveFirstAsync(string protocol)
        {
            try
            {
                mlock.Acquire();
                var nsdManager = (NsdManager)Android.App.Application.Context.GetSystemService(Android.Content.Context.NsdService);
                var dl = new DiscoverListener(nsdManager);
                nsdManager.DiscoverServices(ServiceType, NsdProtocol.DnsSd, dl);

                string address = null;
                try
                {
                    // Faults from discovery failure, resolve failure or the timeout are swallowed
                    // here and leave address null.
                    address = await dl.ResolveTask;
                }
                catch { }

                // Discovery is stopped whether resolution succeeded or failed.
                nsdManager.StopServiceDiscovery(dl);

                return address;
            }
            catch { }
            finally
            {
                mlock.Release();
            }

            return null;
        }
    }

    class DiscoverListener : Java.Lang.Object, NsdManager.IDiscoveryListener
    {
        /// <summary>
        /// Set on the first matching service so that only one resolve is started; later services
        /// are ignored.
        /// </summary>
        bool discovered;
        ResolveListener resolveListener = new ResolveListener();
        CancellationTokenSource ctsTimeout = new CancellationTokenSource();

        public DiscoverListener(NsdManager manager)
        {
            Manager = manager;
        }

        NsdManager Manager { get; set; }

        public Task<string> ResolveTask => resolveListener?.ResolveTask;

        public void OnDiscoveryStarted(string serviceType)
        {
            // Once discovery starts, this faults the resolve task after 30 seconds unless the
            // delay is cancelled.
            Task.Delay(TimeSpan.FromSeconds(30), ctsTimeout.Token)
                .ContinueWith(d =>
                {
                    resolveListener.Fail(new TimeoutException());
                }, TaskContinuationOptions.OnlyOnRanToCompletion);
        }

        public void OnDiscoveryStopped(string serviceType)
        {
        }

        public void OnServiceFound(NsdServiceInfo serviceInfo)
        {
            if (discovered)
                return;

            var serviceType = serviceInfo.ServiceType.TrimEnd('.');
            if (serviceType == MDnsService.ServiceType)
            {
                discovered = true;
                Manager.ResolveService(serviceInfo, resolveListener);
            }
        }

        public void OnServiceLost(NsdServiceInfo serviceInfo)
        {
        }

        public void OnStartDiscoveryFailed(string serviceType, [Android.Runtime.GeneratedEnum] NsdFailure errorCode) =>
            resolveListener.Fail(new Exception("Resolve Failed: " + errorCode));
        public void OnStopDiscoveryFailed(string serviceType, [Android.Runtime.GeneratedEnum] NsdFailure errorCode)
        {
        }
    }

    class ResolveListener : Java.Lang.Object, NsdManager.IResolveListener
    {
        TaskCompletionSource<string> tcsResolve = new TaskCompletionSource<string>();

        public Task<string> ResolveTask => tcsResolve?.Task;

        public void Fail(Exception ex)
        {
            // Only the first outcome counts, so a timeout after a result has been set has no
            // effect.
            tcsResolve.TrySetException(ex);
        }

        public void OnResolveFailed(NsdServiceInfo serviceInfo, [Android.Runtime.GeneratedEnum] NsdFailure errorCode) =>
            Fail(new Exception("Resolve Failed: " + errorCode));

        public void OnServiceResolved(NsdServiceInfo serviceInfo)
        {
            // Uses the host name, or the IP address text when the name is null.
            tcsResolve.TrySetResult(serviceInfo.Host.HostName ?? serviceInfo.Host.HostAddress);
        }
    }
}

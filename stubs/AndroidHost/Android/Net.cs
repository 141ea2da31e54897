// Stand-in for Android.Net as CydeBexDroid uses it: Uri (parsed from text), the Wi-Fi
// multicast lock, and NsdManager's mDNS discovery, which finds the services a launcher or test
// put on the stand-in network (StandInDevice.AddNetworkService) and reports to the listeners on
// the main loop.
using System;
using System.Linq;
using AndroidHost;

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        readonly string text;

        Uri(string text)
        {
            this.text = text;
            int colon = text.IndexOf(':');
            int slash = text.IndexOf('/');
            if (colon > 0 && (slash < 0 || colon < slash))
            {
                Scheme = text.Substring(0, colon);
            }
            if (System.Uri.TryCreate(text, UriKind.Absolute, out var parsed))
            {
                Host = string.IsNullOrEmpty(parsed.Host) ? null : parsed.Host;
                Path = System.Uri.UnescapeDataString(parsed.AbsolutePath);
            }
            else if (Scheme == null)
            {
                Path = text;
            }
        }

        public static Uri Parse(string uriString)
        {
            if (uriString == null)
            {
                throw new ArgumentNullException(nameof(uriString));
            }
            return new Uri(uriString);
        }

        internal static Uri FromFile(Java.IO.File file)
        {
            return new Uri(new System.Uri(file.AbsolutePath).AbsoluteUri);
        }

        public string Scheme { get; }

        public string Host { get; }

        public string Path { get; }

        public override string ToString()
        {
            return text;
        }
    }
}

namespace Android.Net.Wifi
{
    public class WifiManager : Java.Lang.Object
    {
        public MulticastLock CreateMulticastLock(string tag)
        {
            return new MulticastLock();
        }

        /// <summary>
        /// Lets multicast packets in; the stand-in network has nothing to hold back.
        /// </summary>
        public class MulticastLock : Java.Lang.Object
        {
            /// <summary>
            /// Both bodies are empty, so no count is kept and Release without Acquire passes, while
            /// Android's reference-counted lock throws when released more often than acquired.
            /// </summary>
            public void Acquire()
            {
            }

            public void Release()
            {
            }
        }
    }
}

namespace Android.Net.Nsd
{
    public enum NsdProtocol
    {
        DnsSd = 1,
    }

    public enum NsdFailure
    {
        InternalError = 0,
        AlreadyActive = 3,
        MaxLimit = 4,
    }

    public class NsdServiceInfo : Java.Lang.Object
    {
        internal NsdServiceInfo(string serviceName, string serviceType, Java.Net.InetAddress host)
        {
            ServiceName = serviceName;
            ServiceType = serviceType;
            Host = host;
        }

        public string ServiceName { get; }

        public string ServiceType { get; }

        public Java.Net.InetAddress Host { get; }
    }

    public class NsdManager : Java.Lang.Object
    {
        public interface IDiscoveryListener
        {
            void OnDiscoveryStarted(string serviceType);

            void OnDiscoveryStopped(string serviceType);

            void OnServiceFound(NsdServiceInfo serviceInfo);

            void OnServiceLost(NsdServiceInfo serviceInfo);

            void OnStartDiscoveryFailed(string serviceType, NsdFailure errorCode);

            void OnStopDiscoveryFailed(string serviceType, NsdFailure errorCode);
        }

        public interface IResolveListener
        {
            void OnResolveFailed(NsdServiceInfo serviceInfo, NsdFailure errorCode);

            void OnServiceResolved(NsdServiceInfo serviceInfo);
        }

        /// <summary>
        /// Starts discovery: the listener hears it started, then one OnServiceFound for each
        /// service of that type on the stand-in network (type reported with a trailing dot).
        /// </summary>
        public void DiscoverServices(string serviceType, NsdProtocol protocolType, IDiscoveryListener listener)
        {
            // The matching services are read once, at the call, so services added later are never
            // reported and OnServiceLost never comes; Android keeps discovering until stopped and
            // rejects a listener that is already in use.
            var wanted = serviceType.TrimEnd('.');
            var found = StandInDevice.NetworkServices.Where(s => s.ServiceType == wanted).ToList();
            StandInDevice.Post(() =>
            {
                listener.OnDiscoveryStarted(serviceType);
                foreach (var service in found)
                {
                    listener.OnServiceFound(new NsdServiceInfo(service.ServiceName, service.ServiceType + ".", null));
                }
            });
        }

        public void StopServiceDiscovery(IDiscoveryListener listener)
        {
            // Reports a null service type, where Android passes the type that was being
            // discovered.
            StandInDevice.Post(() => listener.OnDiscoveryStopped(null));
        }

        /// <summary>
        /// Resolves a found service to its host address.
        /// </summary>
        public void ResolveService(NsdServiceInfo serviceInfo, IResolveListener listener)
        {
            var wanted = serviceInfo.ServiceType.TrimEnd('.');
            var service = StandInDevice.NetworkServices.FirstOrDefault(s => s.ServiceType == wanted && s.ServiceName == serviceInfo.ServiceName);
            StandInDevice.Post(() =>
            {
                if (service == null)
                {
                    listener.OnResolveFailed(serviceInfo, NsdFailure.InternalError);
                }
                else
                {
                    var host = new Java.Net.InetAddress(service.HostAddress, service.HostAddress);
                    listener.OnServiceResolved(new NsdServiceInfo(service.ServiceName, serviceInfo.ServiceType, host));
                }
            });
        }
    }
}

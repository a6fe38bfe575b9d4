using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reactive.Concurrency;
using System.Reactive.Linq;

namespace UILib.Extensions
{
    /// <summary>
    /// Bytes moved through an interface since monitoring started.
    /// </summary>
    public class DataUsage
    {
        public DataUsage(long received, long sent)
        {
            Received = received;
            Sent = sent;
        }

        public long Received { get; }

        public long Sent { get; }
    }

    public static class NetworkInterfaceExtensions
    {
        // Adapter descriptions of the TAP (OpenVPN), Wintun and WireGuard drivers; named VPN
        // adapters such as the OpenVPN dev-node match on "VPN".
        private static readonly string[] VpnAdapterNames = { "TAP-Windows", "Wintun", "WireGuard", "VPN" };

        /// <summary>
        /// The first connected tunnel adapter (a PPP link for IKEv2, or a TAP/Wintun/WireGuard
        /// adapter), or null while there is none.
        /// </summary>
        public static NetworkInterface GetVpnInterface()
        {
            return NetworkInterface.GetAllNetworkInterfaces().FirstOrDefault(adapter =>
                adapter.OperationalStatus == OperationalStatus.Up &&
                (adapter.NetworkInterfaceType == NetworkInterfaceType.Ppp ||
                 VpnAdapterNames.Any(name => adapter.Description.Contains(name, StringComparison.OrdinalIgnoreCase) ||
                                             adapter.Name.Contains(name, StringComparison.OrdinalIgnoreCase))));
        }

        /// <summary>
        /// Emits the bytes received and sent since the first reading, taken at once and then every
        /// interval. A reading that fails (e.g. the adapter went away) is emitted as null.
        /// </summary>
        public static IObservable<DataUsage> ObserveDataUsageFromStart(this NetworkInterface networkInterface, TimeSpan interval, IScheduler scheduler)
        {
            return Observable.Defer(() =>
            {
                IPInterfaceStatistics start = null;
                return Observable.Timer(TimeSpan.Zero, interval, scheduler).Select(_ =>
                {
                    try
                    {
                        // Each call is a snapshot; the first good one is the zero point.
                        var current = networkInterface.GetIPStatistics();
                        start ??= current;
                        return new DataUsage(current.BytesReceived - start.BytesReceived, current.BytesSent - start.BytesSent);
                    }
                    catch (NetworkInformationException)
                    {
                        return null;
                    }
                });
            });
        }
    }
}

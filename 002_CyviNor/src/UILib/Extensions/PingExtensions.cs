/*
 * Measures ICMP round-trip time to an address, host name or URI host. The three Ping overloads all
 * route to PingAndUpdateAsync. It yields milliseconds as a ushort, or null when there is no
 * target, no success, an out-of-range time or any exception.
 */
using System;
using System.Net;
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace UILib.Extensions
{
    public static class PingExtensions
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Task<ushort?> Ping(this IPAddress address) => PingAndUpdateAsync(address: address);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Task<ushort?> Ping(this string hostname) => PingAndUpdateAsync(ipOrHostname: hostname);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Task<ushort?> Ping(this Uri uri) => uri != null ? Ping(uri.DnsSafeHost) : null;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static async Task<ushort?> PingAndUpdateAsync(string ipOrHostname = null,
            IPAddress address = null, int timeout = 2500)
        {
            ushort? ping = null;
            try
            {
                using (var pinger = new Ping())
                {
                    PingReply reply;
                    // With neither a host string nor an address there is nothing to send, so the
                    // result is null.
                    if (string.IsNullOrEmpty(ipOrHostname) && address == null)
                    {
                        return null;
                    }

                    // When both arguments are given, the address wins and the string is ignored.
                    if (address != null)
                    {
                        reply = await pinger.SendPingAsync(address, timeout).ConfigureAwait(false);
                    }
                    else
                    {
                        reply = await pinger.SendPingAsync(ipOrHostname, timeout).ConfigureAwait(false);
                    }

                    if (reply.Status != IPStatus.Success)
                    {
                        return null;
                    }

                    // RoundtripTime is a long, so a value such as 70000 ms would overflow ushort;
                    // it is reported as null instead.
                    if (reply.RoundtripTime > ushort.MaxValue)
                    {
                        return null;
                    }

                    ping = Convert.ToUInt16(reply.RoundtripTime);
                }
            }
            catch
            {
                return null;
            }

            return ping;
        }
    }
}

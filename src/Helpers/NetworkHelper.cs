/*
 * Reads a MAC address and an IPv4 address from the first interface that is up and not loopback.
 * Each getter catches any exception and returns a fixed fallback string instead.
 */
using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace Ultimate_SEO_Checker.Helpers
{
    /// <summary>
    /// Facts about this machine's network, read from the first operational non-loopback
    /// interface. Never throws and never returns an empty string.
    /// </summary>
    public static class NetworkHelper
    {
        public static string GetMacAddress()
        {
            try
            {
                var mac = FirstInterface()?.GetPhysicalAddress().GetAddressBytes();
                // An empty hardware address takes the fallback; otherwise each byte becomes an
                // uppercase hex pair, so bytes 0x0A,0x1B give "0A:1B".
                if (mac != null && mac.Length > 0)
                    return string.Join(":", mac.Select(b => b.ToString("X2")));
            }
            catch { }
            return "00:00:00:00:00:00";
        }

        public static string GetIPAddress()
        {
            try
            {
                // Only the first IPv4 unicast address counts, so an interface with only IPv6
                // addresses takes the fallback.
                var address = FirstInterface()?.GetIPProperties().UnicastAddresses
                    .FirstOrDefault(a => a.Address.AddressFamily == AddressFamily.InterNetwork)?.Address;
                if (address != null) return address.ToString();
            }
            catch { }
            return "127.0.0.1";
        }

        private static NetworkInterface? FirstInterface()
        {
            // Which interface comes first follows the system's enumeration order.
            return NetworkInterface.GetAllNetworkInterfaces().FirstOrDefault(n =>
                n.OperationalStatus == OperationalStatus.Up &&
                n.NetworkInterfaceType != NetworkInterfaceType.Loopback);
        }
    }
}

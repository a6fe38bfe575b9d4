using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;

namespace UILib.Utils
{
    /// <summary>
    /// One-line descriptions of the system for the log and crash reports. Every method returns
    /// text, never throws; what cannot be read is reported as unavailable.
    /// </summary>
    public static class DiagnosticsHelper
    {
        private const string SecurityCenterScope = @"root\SecurityCenter2";

        /// <summary>
        /// Windows edition and version, e.g. "Microsoft Windows 11 Pro 10.0.22631 (64-bit)".
        /// </summary>
        public static string GetOperatingSystemVersion()
        {
            try
            {
                using var searcher = new ManagementObjectSearcher(@"root\CIMV2", "SELECT Caption, Version, OSArchitecture FROM Win32_OperatingSystem");
                foreach (ManagementBaseObject os in searcher.Get())
                {
                    return $"{os["Caption"]} {os["Version"]} ({os["OSArchitecture"]})";
                }
            }
            catch (Exception)
            {
                // Falls through to the runtime's own view of the version.
            }

            return Environment.OSVersion.VersionString;
        }

        public static string GetAntivirusInfo() => "Antivirus: " + GetSecurityProducts("AntiVirusProduct");

        public static string GetAntiSpywareProductInfo() => "Antispyware: " + GetSecurityProducts("AntiSpywareProduct");

        public static string GetFirewallInfo() => "Firewall: " + GetSecurityProducts("FirewallProduct");

        /// <summary>
        /// Products Windows Security Center knows of in the given class, with their state. Bit
        /// 0x1000 of productState means the product is on, bit 0x10 that its definitions are out
        /// of date.
        /// </summary>
        private static string GetSecurityProducts(string productClass)
        {
            try
            {
                using var searcher = new ManagementObjectSearcher(SecurityCenterScope, $"SELECT displayName, productState FROM {productClass}");
                var products = new List<string>();
                foreach (ManagementBaseObject product in searcher.Get())
                {
                    uint state = Convert.ToUInt32(product["productState"] ?? 0u);
                    products.Add($"{product["displayName"]} ({((state & 0x1000) != 0 ? "on" : "off")}{((state & 0x10) != 0 ? ", out of date" : "")})");
                }

                return products.Any() ? string.Join(", ", products) : "none registered";
            }
            catch (Exception e)
            {
                return "unavailable (" + e.Message + ")";
            }
        }
    }
}

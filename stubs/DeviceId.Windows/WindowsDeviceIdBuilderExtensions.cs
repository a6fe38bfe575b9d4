// Stand-in for DeviceId.Windows: the board serial, system drive serial and system UUID components, read through WMI.
using System;
using System.Linq;
using System.Management;
using System.Runtime.Versioning;
using DeviceId.Components;

namespace DeviceId
{
    /// <summary>
    /// Hardware components for <see cref="DeviceIdBuilder"/>. Off Windows each component yields
    /// null; on Windows a failing WMI read throws when the id is built.
    /// </summary>
    public static class WindowsDeviceIdBuilderExtensions
    {
        public static DeviceIdBuilder AddMotherboardSerialNumber(this DeviceIdBuilder builder) =>
            builder.AddComponent("MotherboardSerialNumber", new DeviceIdComponent(() =>
                OperatingSystem.IsWindows() ? Query("SELECT SerialNumber FROM Win32_BaseBoard", "SerialNumber") : null));

        public static DeviceIdBuilder AddSystemDriveSerialNumber(this DeviceIdBuilder builder) =>
            builder.AddComponent("SystemDriveSerialNumber", new DeviceIdComponent(() =>
                OperatingSystem.IsWindows() ? SystemDriveSerialNumber() : null));

        public static DeviceIdBuilder AddSystemUUID(this DeviceIdBuilder builder) =>
            builder.AddComponent("SystemUUID", new DeviceIdComponent(() =>
                OperatingSystem.IsWindows() ? Query("SELECT UUID FROM Win32_ComputerSystemProduct", "UUID") : null));

        /// <summary>Serial of the physical disk holding %SystemDrive%: logical disk, then its partition, then the drive.</summary>
        [SupportedOSPlatform("windows")]
        private static string SystemDriveSerialNumber()
        {
            var drive = Environment.GetEnvironmentVariable("SystemDrive") ?? "C:";
            return Select($"ASSOCIATORS OF {{Win32_LogicalDisk.DeviceID='{drive}'}} WHERE AssocClass = Win32_LogicalDiskToPartition")
                .Select(p => Query($"ASSOCIATORS OF {{Win32_DiskPartition.DeviceID='{p["DeviceID"]}'}} WHERE AssocClass = Win32_DiskDriveToDiskPartition", "SerialNumber"))
                .FirstOrDefault(v => !string.IsNullOrEmpty(v));
        }

        /// <summary>The first non-empty value of <paramref name="property"/>, trimmed, or null.</summary>
        [SupportedOSPlatform("windows")]
        private static string Query(string query, string property) =>
            Select(query).Select(o => o[property]?.ToString()?.Trim()).FirstOrDefault(v => !string.IsNullOrEmpty(v));

        [SupportedOSPlatform("windows")]
        private static ManagementBaseObject[] Select(string query)
        {
            using var searcher = new ManagementObjectSearcher(query);
            using var results = searcher.Get();
            return results.Cast<ManagementBaseObject>().ToArray();
        }
    }
}

using System;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;

namespace Secure.Auth.Suite.Mac.Utilities
{
    /// <summary>
    /// Identity and hardware facts of this machine, read once at first use.
    /// </summary>
    internal class SystemInformation
    {
        private static readonly Lazy<SystemInformation> instance = new Lazy<SystemInformation>(() => new SystemInformation());

        internal static SystemInformation Instance => instance.Value;

        internal string VendorDeviceId { get; }
        internal string DeviceName { get; }
        internal string MacAddress { get; }
        internal string SerialNumber { get; }
        internal string ProcessorDetails { get; }
        internal string OSVersion { get; }
        internal string OSName { get; }
        internal string ModelName { get; }
        internal string ManufacturerName { get; }
        internal string StorageSize { get; }

        private SystemInformation()
        {
            VendorDeviceId = ReadFirst("/etc/machine-id", "/var/lib/dbus/machine-id", "/sys/class/dmi/id/product_uuid") ?? Environment.MachineName;
            DeviceName = Environment.MachineName;
            MacAddress = NetworkInterface.GetAllNetworkInterfaces()
                .Where(x => x.NetworkInterfaceType != NetworkInterfaceType.Loopback && x.GetPhysicalAddress().GetAddressBytes().Length == 6)
                .OrderByDescending(x => x.OperationalStatus == OperationalStatus.Up)
                .Select(x => string.Join(":", x.GetPhysicalAddress().GetAddressBytes().Select(b => b.ToString("X2"))))
                .FirstOrDefault() ?? string.Empty;
            SerialNumber = ReadFirst("/sys/class/dmi/id/product_serial", "/sys/class/dmi/id/board_serial") ?? VendorDeviceId;
            var cpu = ReadLines("/proc/cpuinfo").FirstOrDefault(x => x.StartsWith("model name"))?.Split(':', 2)[1].Trim();
            ProcessorDetails = $"{cpu ?? RuntimeInformation.ProcessArchitecture.ToString()} ({Environment.ProcessorCount} cores)";
            OSVersion = Environment.OSVersion.Version.ToString();
            var osRelease = ReadLines("/etc/os-release").FirstOrDefault(x => x.StartsWith("PRETTY_NAME="));
            OSName = osRelease?.Substring("PRETTY_NAME=".Length).Trim('"') ?? RuntimeInformation.OSDescription;
            ModelName = ReadFirst("/sys/class/dmi/id/product_name") ?? RuntimeInformation.OSArchitecture.ToString();
            ManufacturerName = ReadFirst("/sys/class/dmi/id/sys_vendor") ?? string.Empty;
            StorageSize = $"{new DriveInfo("/").TotalSize / (1000L * 1000 * 1000)} GB";
        }

        private static string ReadFirst(params string[] paths)
        {
            foreach (var path in paths)
            {
                try
                {
                    var value = File.ReadAllText(path).Trim();
                    if (value.Length > 0)
                        return value;
                }
                catch (Exception)
                {
                    // Not present or not readable here; the next source is tried.
                }
            }
            return null;
        }

        private static string[] ReadLines(string path)
        {
            try { return File.ReadAllLines(path); }
            catch (Exception) { return new string[0]; }
        }
    }
}

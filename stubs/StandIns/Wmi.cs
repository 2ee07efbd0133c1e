// Stand-in for WMI (System.Management), which throws NotImplementedException on Mono: answers the
// Win32_* class properties that MachineUtils reads, from this machine's own facts (/proc, /sys,
// /etc/os-release, /etc/machine-id), so that each machine gives its own codes.
using System;
using System.IO;
using System.Linq;

namespace Wmi
{
    public static class StandIn
    {
        public static string Query(string wmiClass, string property)
        {
            switch (wmiClass + "." + property)
            {
                case "Win32_Processor.ProcessorId":
                    // This stub joins the vendor and model fields of /proc/cpuinfo with spaces,
                    // whereas WMI's ProcessorId is a hexadecimal string.
                    string[] keys = { "vendor_id", "cpu family", "model", "stepping", "CPU implementer", "CPU variant", "CPU part", "CPU revision" };
                    return string.Join(" ", File.ReadAllLines("/proc/cpuinfo").TakeWhile(l => l.Trim().Length > 0)
                        .Select(l => l.Split(':')).Where(kv => kv.Length == 2 && keys.Contains(kv[0].Trim())).Select(kv => kv[1].Trim()));
                case "Win32_DiskDrive.SerialNumber":
                    string disk = Disk();
                    // When the disk exposes no serial, this stub gives the device name and size,
                    // which WMI's SerialNumber never does.
                    return First(disk + "/serial", disk + "/device/serial", disk + "/device/wwid") ?? Path.GetFileName(disk) + "-" + Read(disk + "/size");
                case "Win32_DiskDrive.MediaType":
                    return Read(Disk() + "/removable") == "1" ? "Removable Media" : "Fixed hard disk media";
                case "Win32_NetworkAdapterConfiguration.MACAddress":
                    return Directory.GetDirectories("/sys/class/net").Where(n => Path.GetFileName(n) != "lo" && Read(n + "/operstate") == "up")
                        .Select(n => Read(n + "/address").ToUpperInvariant()).FirstOrDefault(mac => mac.Trim('0', ':').Length > 0) ?? "";
                case "Win32_ComputerSystem.UserName":
                    return Environment.MachineName + "\\" + Environment.UserName;
                case "Win32_OperatingSystem.Caption":
                    return File.ReadAllLines("/etc/os-release").Where(l => l.StartsWith("PRETTY_NAME=")).Select(l => l.Substring(12).Trim('"')).FirstOrDefault() ?? "";
                case "Win32_BaseBoard.SerialNumber":
                    return First("/sys/class/dmi/id/board_serial", "/etc/machine-id") ?? "";
            }
            return "";
        }

        // The first block device that is a real device (loop, ram and zram ones have none).
        private static string Disk()
        {
            return Directory.GetDirectories("/sys/block").OrderBy(d => d).FirstOrDefault(d => Directory.Exists(d + "/device")) ?? "";
        }

        private static string First(params string[] files)
        {
            return files.Select(Read).FirstOrDefault(v => v.Length > 0);
        }

        private static string Read(string file)
        {
            try
            {
                return File.ReadAllText(file).Trim();
            }
            catch (Exception)
            {
                return "";
            }
        }
    }
}

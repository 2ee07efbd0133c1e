using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Management;
using JalvoFen.ixrabex.ztb.bean;
using Microsoft.Win32;

namespace JalvoFen.ixrabex.ztb.utils
{
    /// <summary>
    /// Machine codes read through WMI (md5 true gives their ToolsUtils.getMd5 form) and the
    /// third-party programs that the version server asks for.
    /// </summary>
    class MachineUtils
    {
        public static String getCPUSerialNumber(bool md5 = true)
        {
            return code(wmi("Win32_Processor", "ProcessorId", ""), md5);
        }

        public static String getHardDiskSn(bool md5 = true)
        {
            return code(wmi("Win32_DiskDrive", "SerialNumber", ""), md5);
        }

        public static String getHardDiskType(bool md5 = true)
        {
            return code(wmi("Win32_DiskDrive", "MediaType", ""), md5);
        }

        public static String getMacByWmi(bool md5 = true)
        {
            return code(wmi("Win32_NetworkAdapterConfiguration", "MACAddress", " WHERE IPEnabled = TRUE"), md5);
        }

        public static String getUserName(bool md5 = true)
        {
            return code(wmi("Win32_ComputerSystem", "UserName", ""), md5);
        }

        public static String getSystemName(bool md5 = true)
        {
            return code(wmi("Win32_OperatingSystem", "Caption", ""), md5);
        }

        public static String getMainBoard(bool md5 = true)
        {
            return code(wmi("Win32_BaseBoard", "SerialNumber", ""), md5);
        }

        private static String code(String raw, bool md5)
        {
            return md5 ? ToolsUtils.getMd5(raw) : raw;
        }

        /// <summary>
        /// The first non-blank value of the property, "" when none can be read. Mono has no WMI,
        /// so there the stand-in of stubs/ answers from the machine's own facts.
        /// </summary>
        private static String wmi(String wmiClass, String property, String where)
        {
            try
            {
                if (Type.GetType("Mono.Runtime") != null)
                {
                    return Wmi.StandIn.Query(wmiClass, property);
                }
                return query(wmiClass, property, where);
            }
            catch (Exception)
            {
                return "";
            }
        }

        private static String query(String wmiClass, String property, String where)
        {
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT " + property + " FROM " + wmiClass + where))
            {
                foreach (ManagementBaseObject mo in searcher.Get())
                {
                    object value = mo[property];
                    if (value != null && ToolsUtils.isNotBlank(value.ToString()))
                    {
                        return value.ToString().Trim();
                    }
                }
            }
            return "";
        }

        /// <summary>
        /// Ok when the CPU, disk and network codes can be read.
        /// </summary>
        public static RetMsgBean checkMachine()
        {
            RetMsgBean ret = RetMsgBean.init();
            if (ToolsUtils.isBlank(getCPUSerialNumber(false)) || ToolsUtils.isBlank(getHardDiskSn(false)) || ToolsUtils.isBlank(getMacByWmi(false)))
            {
                ret.Msg_ERR(SysUtils.MachineTips);
            }
            else
            {
                ret.Msg_OK();
            }
            return ret;
        }

        /// <summary>
        /// Whether an installed program (the uninstall list's DisplayName) names program.
        /// </summary>
        public static bool checkInstall(String program)
        {
            using (RegistryKey uninstall = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall"))
            {
                if (uninstall == null)
                {
                    return false;
                }
                foreach (String name in uninstall.GetSubKeyNames())
                {
                    using (RegistryKey key = uninstall.OpenSubKey(name))
                    {
                        object displayName = key == null ? null : key.GetValue("DisplayName");
                        if (displayName != null && displayName.ToString().Contains(program))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Sets State on each program of SysUtils.SoftWareList, answers 缺少必要软件 when a
        /// required one is missing and adds the list as "softlist".
        /// </summary>
        public static void checkThirdParty(RetMsgBean retMsg)
        {
            foreach (FileBean fileBean in SysUtils.SoftWareList)
            {
                fileBean.State = checkInstall(fileBean.Program) ? 1 : 0;
                if (fileBean.State == 0 && fileBean.Required == 1)
                {
                    retMsg.Msg_ERR("缺少必要软件");
                }
            }
            retMsg.Add("softlist", SysUtils.SoftWareList);
        }

        /// <summary>
        /// Runs the installer (Path, beside the exe) of each missing program of SoftWareList and of
        /// the selected platform, waits for it, and lists the names installed now.
        /// </summary>
        public static List<String> installAll()
        {
            List<FileBean> softs = new List<FileBean>(SysUtils.SoftWareList);
            foreach (PlatformBean platformBean in SysUtils.PlatformList)
            {
                if (platformBean.Code == SysUtils.PlatformCode)
                {
                    softs.AddRange(platformBean.SoftList);
                }
            }
            List<String> list = new List<String>();
            foreach (FileBean fileBean in softs)
            {
                if (checkInstall(fileBean.Program))
                {
                    continue;
                }
                try
                {
                    using (Process process = Process.Start(Path.Combine(SysUtils.appDir, fileBean.Path)))
                    {
                        process.WaitForExit();
                    }
                }
                catch (Exception)
                {
                }
                if (checkInstall(fileBean.Program))
                {
                    list.Add(fileBean.Name);
                }
            }
            return list;
        }
    }
}

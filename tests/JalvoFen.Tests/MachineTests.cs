/*
 * Checks machine identification, required-software detection and the bid file association. The
 * first test reads each machine-code getter raw twice and hashed once. It requires non-blank,
 * repeatable values whose hashed form is the MD5 of the raw one, and then expects checkMachine to
 * pass. The second test swaps the shared SysUtils.SoftWareList for a required test entry whose
 * installer is a copy of Installer.exe. It expects that entry to be reported missing, installed by
 * jsThirdPartySoftAll, and the list to be restored in finally. The third test deletes the .tbwj
 * association and expects jsMachineInfo to write it back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using JalvoFen.ixrabex.ztb.bean;
using JalvoFen.ixrabex.ztb.utils;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using Xunit;

namespace JalvoFen.Tests
{
    public class MachineTests
    {
        [Fact]
        public void MachineCodesAreReadStableAndHashedAndTheMachinePasses()
        {
            // Each getter takes a flag: false returns the raw value and true returns its MD5, as
            // the loop checks.
            Func<bool, string>[] getters = { MachineUtils.getCPUSerialNumber, MachineUtils.getHardDiskSn, MachineUtils.getHardDiskType,
                MachineUtils.getMacByWmi, MachineUtils.getUserName, MachineUtils.getSystemName, MachineUtils.getMainBoard };
            foreach (Func<bool, string> get in getters)
            {
                string raw = get(false);
                Assert.False(string.IsNullOrWhiteSpace(raw));
                // A second raw read must match, so each code is stable across calls.
                Assert.Equal(raw, get(false));
                Assert.Equal(ToolsUtils.getMd5(raw), get(true));
                // Fails if a getter ignores the flag and returns the raw value both times.
                Assert.NotEqual(raw, get(true));
            }
            Assert.Equal(1, MachineUtils.checkMachine().Stat);
        }

        [Fact]
        public void MissingRequiredSoftwareIsReportedThenInstalled()
        {
            // A fresh GUID in the name means no earlier run can have installed this program.
            string program = "TestProg" + Guid.NewGuid().ToString("N");
            // The copied setup file's name matches the Path given in the entry below.
            File.Copy(Path.Combine(SysUtils.appDir, "Installer.exe"), Path.Combine(SysUtils.appDir, program + "_setup.exe"), true);
            // SoftWareList is static and shared, so a copy is kept and put back in finally for
            // other tests.
            List<FileBean> saved = new List<FileBean>(SysUtils.SoftWareList);
            try
            {
                SysUtils.SoftWareList.Clear();
                SysUtils.SoftWareList.Add(new FileBean { Name = "测试软件", Program = program, Path = program + "_setup.exe", Required = 1 });
                JObject missing = Ui.Js(w => w.jsThirdPartySoft());
                Assert.Equal("缺少必要软件", (string)missing["msg"]);
                // state 0 marks the required program as not installed.
                Assert.Equal(0, (int)missing["softlist"][0]["state"]);

                Assert.Equal(new[] { "测试软件" }, Ui.Js(w => w.jsThirdPartySoftAll())["softlist"].Select(t => (string)t));
                Assert.True(MachineUtils.checkInstall(program));
                // An optional entry that is never installed leaves stat at 1 while its own state
                // is 0.
                SysUtils.SoftWareList.Add(new FileBean { Name = "可选软件", Program = program + "-optional", Required = 0 });
                JObject installed = Ui.Js(w => w.jsThirdPartySoft());
                Assert.Equal(1, (int)installed["stat"]);
                Assert.Equal(new[] { 1, 0 }, installed["softlist"].Select(t => (int)t["state"]));
            }
            finally
            {
                SysUtils.SoftWareList.Clear();
                SysUtils.SoftWareList.AddRange(saved);
            }
        }

        [Fact]
        public void MachineInfoAssociatesTheBidFileExtensionWithTheProgram()
        {
            // Both keys are deleted first, with false meaning no error if absent, so the test
            // shows jsMachineInfo writing them.
            Registry.ClassesRoot.DeleteSubKeyTree(".tbwj", false);
            Registry.ClassesRoot.DeleteSubKeyTree("tbwj_auto_file", false);
            Assert.Equal(1, (int)Ui.Js(w => w.jsMachineInfo())["stat"]);
            using (RegistryKey ext = Registry.ClassesRoot.OpenSubKey(".tbwj"))
            {
                Assert.Equal("tbwj_auto_file", ext.GetValue(""));
            }
            using (RegistryKey command = Registry.ClassesRoot.OpenSubKey(@"tbwj_auto_file\shell\open\command"))
            {
                // The open command must name this executable so that a .tbwj file launches the
                // program.
                Assert.Contains(Application.ExecutablePath, (string)command.GetValue(""));
            }
        }
    }
}

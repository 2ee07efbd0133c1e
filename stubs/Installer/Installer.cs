// Stand-in for the installers of the third-party programs that the version server lists
// (FileBean.Path): a copy named <Program>_setup.exe installs <Program>, that is, adds it to the
// uninstall list of the registry, where MachineUtils.checkInstall looks for installed programs.
using System;
using System.IO;
using Microsoft.Win32;

class Installer
{
    static int Main()
    {
        string name = Path.GetFileNameWithoutExtension(AppDomain.CurrentDomain.FriendlyName);
        string program = name.Substring(0, name.LastIndexOf("_setup", StringComparison.OrdinalIgnoreCase));
        using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\" + program))
        {
            key.SetValue("DisplayName", program);
        }
        Console.WriteLine("Installer: " + program + " installed");
        return 0;
    }
}

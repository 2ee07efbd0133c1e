/*
 * Starts the program and makes sure it runs with Administrator rights. Any command-line arguments
 * are first stored, joined by commas, as the file path to open. Without admin rights, it
 * relaunches itself elevated with the same arguments and exits, and a refused prompt is ignored.
 * With admin rights, it initializes, stops if the version check returns true, sets the IE mode and
 * runs the main window.
 */
using System;
using System.Windows.Forms;
using JalvoFen.ixrabex.ztb.utils;
using JalvoFen.ixrabex.ztb.window;
using System.Diagnostics;
using System.Security.Principal;

namespace JalvoFen
{
    static class Program
    {
        /// <summary>
        /// 应用程序的主入口点。
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            if(args != null && args.Length>0)
            {
                // Arguments "C:\a.txt" and "b" become "C:\a.txt,b", and the elevated relaunch
                // receives the same arguments, so it rebuilds the same value.
                String param = String.Join(",", args);
                SysUtils.OpenDirectFilePath = param;
            }
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            WindowsIdentity wi = WindowsIdentity.GetCurrent();
            Application.EnableVisualStyles();

            WindowsPrincipal wp = new WindowsPrincipal(wi);

            if (!wp.IsInRole(WindowsBuiltInRole.Administrator))
            {
                ProcessStartInfo p = new ProcessStartInfo();
                p.FileName = Application.ExecutablePath;
                // Each argument is quoted, so a path containing spaces reaches the elevated
                // instance whole.
                p.Arguments= String.Join(" ", Array.ConvertAll(args, ToolsUtils.quoteArgument));
                // The "runas" verb asks Windows to start the copy elevated, which shows a UAC
                // prompt.
                p.Verb = "runas";

                try
                {
                    Process.Start(p);
                }
                catch (System.ComponentModel.Win32Exception)
                {
                    // 用户拒绝了提权(UAC): 直接退出
                }
                Application.Exit();
            }
            else
            {
                SysUtils.initApplication();
                bool update = ToolsUtils.checkVersion();
                // When the check returns true, Main returns without showing the main window.
                if (update)
                {
                    return;
                }

                ToolsUtils.setIE("ie8");  //目前唯一正常版本
                Application.Run(new MainWindow());
            }
        }
    }
}

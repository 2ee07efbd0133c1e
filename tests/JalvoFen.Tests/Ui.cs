using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using JalvoFen.ixrabex.ztb.utils;
using JalvoFen.ixrabex.ztb.window;
using Newtonsoft.Json.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace JalvoFen.Tests
{
    /// <summary>
    /// Starts the program as a user does (Program.Main with one start argument) on its own UI
    /// thread, again whenever it has exited, and runs test steps on that thread against its main
    /// window. Dialogs are answered from within their modal loops by timers armed beforehand.
    /// </summary>
    static class Ui
    {
        public const string StartArg = "/tmp/start arg.tbwj";
        public static MainWindow Main;

        private static void Start()
        {
            Thread thread = new Thread(() => typeof(MainWindow).Assembly.EntryPoint.Invoke(null, new object[] { new[] { StartArg } }));
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            Main = null;
            for (int i = 0; i < 600 && Main == null; i++)
            {
                Thread.Sleep(100);
                Main = Application.OpenForms.OfType<MainWindow>().FirstOrDefault(f => f.IsHandleCreated && f.Visible);
            }
        }

        public static T Run<T>(Func<MainWindow, T> step)
        {
            if (Main == null || Main.IsDisposed)
            {
                Start();
            }
            return (T)Main.Invoke(step, Main);
        }

        /// <summary>
        /// Runs a js* step and parses its reply.
        /// </summary>
        public static JObject Js(Func<MainWindow, string> step)
        {
            return JObject.Parse(Run(step));
        }

        /// <summary>
        /// Once a visible form that matches opens (on the UI thread), act on it.
        /// </summary>
        public static void When(Func<Form, bool> match, Action<Form> act)
        {
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 200 };
            timer.Tick += (s, e) =>
            {
                Form form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && match(f));
                if (form == null) return;
                timer.Stop();
                act(form);
            };
            timer.Start();
        }

        public static void When<F>(Action<F> act) where F : Form
        {
            When(f => f is F && !(f is MainWindow), f => act((F)f));
        }

        private static IEnumerable<Control> All(Control c)
        {
            return c.Controls.Cast<Control>().SelectMany(child => new[] { child }.Concat(All(child)));
        }

        /// <summary>
        /// Answers the next file dialog or message box: path (unless null) into its focused name
        /// box, then a click on the button with one of texts.
        /// </summary>
        public static void Answer(string path, params string[] texts)
        {
            When(f => f.GetType().Assembly == typeof(Form).Assembly, f =>
            {
                if (path != null) All(f).OfType<ComboBox>().First(c => c.Focused).Text = path;
                All(f).OfType<Button>().First(b => texts.Contains(b.Text.Replace("&", ""))).PerformClick();
            });
        }

        public static void File(string path)
        {
            Answer(path, "Open", "Save");
        }

        /// <summary>
        /// Opens a bid file through the open dialog, as a user does.
        /// </summary>
        public static JObject Open(string file)
        {
            return Js(w => { File(file); return w.jsOpenTbwj(); });
        }

        public static string Temp(string relative)
        {
            return Path.Combine(SysUtils.TempFullPath, "tbwj_temp", relative);
        }
    }
}

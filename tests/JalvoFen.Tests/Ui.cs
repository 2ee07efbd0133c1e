using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using JalvoFen.ixrabex.ztb.window;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace JalvoFen.Tests
{
    /// <summary>
    /// Starts the program as a user does (Program.Main with one start argument) on its own UI
    /// thread, once, and runs test steps on that thread against its main window.
    /// </summary>
    static class Ui
    {
        public static MainWindow Main;

        static Ui()
        {
            Thread thread = new Thread(() => typeof(MainWindow).Assembly.EntryPoint.Invoke(null, new object[] { new[] { "/tmp/start arg.tbwj" } }));
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            for (int i = 0; i < 600 && Main == null; i++)
            {
                Thread.Sleep(100);
                Main = Application.OpenForms.OfType<MainWindow>().FirstOrDefault(f => f.IsHandleCreated);
            }
        }

        public static T Run<T>(Func<MainWindow, T> step)
        {
            return (T)Main.Invoke(step, Main);
        }

        private static System.Collections.Generic.IEnumerable<Control> All(Control c)
        {
            return c.Controls.Cast<Control>().SelectMany(child => new[] { child }.Concat(All(child)));
        }

        /// <summary>
        /// Answers the next file dialog (or message box) with path in its name box, then clicks
        /// the button named by one of texts; a null path leaves the name box as it is.
        /// </summary>
        public static void Answer(string path, params string[] texts)
        {
            When<Form>(f =>
            {
                if (path != null) All(f).OfType<ComboBox>().First(c => c.Focused).Text = path;
                All(f).OfType<Button>().First(b => texts.Contains(b.Text.Replace("&", ""))).PerformClick();
            });
        }

        public static void File(string path)
        {
            Answer(path, "Open", "Save");
        }

        public static void When<F>(Action<F> act) where F : Form
        {
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 200 };
            timer.Tick += (s, e) =>
            {
                F form = Application.OpenForms.OfType<F>().FirstOrDefault(f => f.Visible && !(f is MainWindow));
                if (form == null) return;
                timer.Stop();
                act(form);
            };
            timer.Start();
        }
    }
}

/*
 * A borderless, topmost box that stays out of the taskbar and shows one centred line of progress
 * text. The caller creates it, changes the text with setTipText and ends it with closeWindow.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace JalvoFen.ixrabex.ztb.window
{
    /// <summary>
    /// A small borderless window with a tip text, shown while a long task runs.
    /// </summary>
    public class ProcessWindow : Form
    {
        private Label label1;

        public ProcessWindow(String text)
        {
            InitializeComponent();
            setTipText(text);
        }

        public void setTipText(String text)
        {
            this.label1.Text = text;
            // DoEvents runs pending messages, the repaint among them, at once, so the new text
            // shows even while the caller keeps the UI thread busy with the long task.
            Application.DoEvents();
        }

        public void closeWindow()
        {
            this.Close();
            this.Dispose();
        }

        private void InitializeComponent()
        {
            this.label1 = new Label();
            this.SuspendLayout();
            this.label1.Dock = DockStyle.Fill;
            this.label1.TextAlign = ContentAlignment.MiddleCenter;
            this.ClientSize = new Size(320, 80);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = FormBorderStyle.None;
            this.Name = "ProcessWindow";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.TopMost = true;
            this.ResumeLayout(false);
        }
    }
}

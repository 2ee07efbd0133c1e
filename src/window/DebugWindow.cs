/*
 * A form filled by a read-only, multiline, vertically scrolling text box, so long text can be
 * selected and copied but not changed. The constructor builds the controls before it sets the
 * title and the text.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace JalvoFen.ixrabex.ztb.window
{
    /// <summary>
    /// Shows a debug text (machine codes and the like) so it can be read and copied.
    /// </summary>
    public class DebugWindow : Form
    {
        private TextBox textBox1;

        public DebugWindow(String content, String title)
        {
            InitializeComponent();
            this.Text = title;
            this.textBox1.Text = content;
        }

        private void InitializeComponent()
        {
            this.textBox1 = new TextBox();
            this.SuspendLayout();
            this.textBox1.Dock = DockStyle.Fill;
            this.textBox1.Multiline = true;
            this.textBox1.ReadOnly = true;
            this.textBox1.ScrollBars = ScrollBars.Vertical;
            this.ClientSize = new Size(600, 300);
            this.Controls.Add(this.textBox1);
            this.Name = "DebugWindow";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.ResumeLayout(false);
        }
    }
}

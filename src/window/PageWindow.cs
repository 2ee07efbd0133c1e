using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using JalvoFen.ixrabex.ztb.bean;
using JalvoFen.ixrabex.ztb.utils;

namespace JalvoFen.ixrabex.ztb.window
{
    /// <summary>
    /// A dialog that shows one page of the HtmlName folder, in the style of EncryptWindow: the page
    /// calls the public js* methods and hands its result back with jsCallFinish, which closes the
    /// dialog with OK. Closed any other way it answers Cancel and retBean says 用户取消操作.
    /// </summary>
    [ComVisible(true)]
    public class PageWindow : Form
    {
        private String page;
        private WebBrowser webBrowser1;
        public RetMsgBean retBean = RetMsgBean.init();

        public PageWindow(String page, String title)
        {
            this.page = page;
            InitializeComponent();
            this.Text = title;
            this.webBrowser1.ObjectForScripting = this;
            this.retBean.Msg_ERR("用户取消操作");
            this.retBean.Errcode = "10000";
        }

        public virtual void jsCallFinish(int stat, String errcode, String msg, String data)
        {
            this.retBean.Stat = stat;
            this.retBean.Errcode = errcode;
            this.retBean.Msg = msg;
            this.retBean.Data = data;
            this.DialogResult = DialogResult.OK;
        }

        private void PageWindow_Shown(object sender, EventArgs e)
        {
            String url = System.IO.Path.Combine(SysUtils.appDir, SysUtils.HtmlName + "\\" + page);
            this.webBrowser1.Navigate(url + "?_t=" + ToolsUtils.getMilliseconds());
        }

        private void webBrowser1_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            this.Text = this.webBrowser1.Document.Title;
        }

        private void InitializeComponent()
        {
            this.webBrowser1 = new WebBrowser();
            this.SuspendLayout();
            this.webBrowser1.Dock = DockStyle.Fill;
            this.webBrowser1.IsWebBrowserContextMenuEnabled = false;
            this.webBrowser1.MinimumSize = new Size(30, 32);
            this.webBrowser1.Name = "webBrowser1";
            this.webBrowser1.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(this.webBrowser1_DocumentCompleted);
            this.ClientSize = new Size(1000, 700);
            this.Controls.Add(this.webBrowser1);
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Shown += new EventHandler(this.PageWindow_Shown);
            this.ResumeLayout(false);
        }
    }
}

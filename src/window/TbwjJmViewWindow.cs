/*
 * A dialog form that hosts a WebBrowser showing the local tbwjview.html page. The class is
 * COM-visible and is set as ObjectForScripting, so the page's scripts can call its public js*
 * methods. Those methods return RetMsgBean results serialized as JSON, or resize the window. init
 * must be called with the file paths before the page asks for data, because jsDataTbwj and
 * jsExportSingle read only those fields.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using JalvoFen.ixrabex.ztb.bean;
using JalvoFen.ixrabex.ztb.utils;

namespace JalvoFen.ixrabex.ztb.window
{
    [ComVisible(true)]
    public class TbwjJmViewWindow : Form
    {
        /// <summary>
        /// Base folder that the relative Filepath of a struct entry is combined with in
        /// jsExportSingle.
        /// </summary>
        private string parentPath;
        private string zbwjInfoPath;
        private string zbwjStructPath;
        private string zbwjPsgzPath;
        private WebBrowser webBrowser1;
        private Timer timer1;
        private IContainer components = null;
        public TbwjJmViewWindow()
        {
            InitializeComponent();
            // Lets page script reach this form's public methods through window.external.
            webBrowser1.ObjectForScripting = this;
        }

        public void init(string parentPath, string zbwjInfoPath,string zbwjStructPath,string zbwjPsgzPath)
        {
            this.parentPath = parentPath;
            this.zbwjInfoPath = zbwjInfoPath;
            this.zbwjStructPath= zbwjStructPath;
            this.zbwjPsgzPath= zbwjPsgzPath;
        }
        /// <summary>
        /// Accepts only the names "data_info", "data_struct" and "data_psgz", mapped to the paths
        /// given to init. It returns the file's whole text in Data. Any other name gives "参数错误", a
        /// missing file gives "文件不存在", and a read exception sets Errcode 20001 with the exception
        /// text in Data.
        /// </summary>
        public string jsDataTbwj(string fileName)
        {
            RetMsgBean retMsg = RetMsgBean.init();
            try
            {
                if (ToolsUtils.isBlank(fileName))
                {
                    retMsg.Msg_ERR("参数错误");
                    return ToolsUtils.toJson(retMsg);
                }
                string xml_path = null;
                if (ToolsUtils.equals(fileName, "data_info"))
                {
                    xml_path = zbwjInfoPath;
                }
                else if (ToolsUtils.equals(fileName, "data_struct"))
                {
                    xml_path = zbwjStructPath;
                }
                else if (ToolsUtils.equals(fileName, "data_psgz"))
                {
                    xml_path = zbwjPsgzPath;
                }
                if (ToolsUtils.isBlank(xml_path))
                {
                    retMsg.Msg_ERR("参数错误");
                    return ToolsUtils.toJson(retMsg);
                }
                if (!FileUtils.exists(xml_path))
                {
                    retMsg.Msg_ERR("文件不存在");
                    return ToolsUtils.toJson(retMsg);
                }
                string xmlstr = FileUtils.read(xml_path);

                retMsg.Msg_OK();
                retMsg.Data = xmlstr;
            }
            catch (Exception e)
            {
                retMsg.Errcode = "20001";
                retMsg.Data = e.ToString();
                retMsg.Msg_ERR("读取数据异常");
            }
            return ToolsUtils.toJson(retMsg);
        }

        public string jsVersion()
        {
            RetMsgBean retMsg = RetMsgBean.init();
            try
            {
                retMsg.Msg_OK();
                retMsg.Data = SysUtils.version;
            }
            catch (Exception e)
            {
                retMsg.Data = e.ToString();
                retMsg.Msg_ERR(e.ToString());
            }
            return ToolsUtils.toJson(retMsg);
        }
        /// <summary>
        /// Finds the struct entry by id in the struct file, then offers a save dialog that copies
        /// the imported file out. The default name is the entry's Name plus the source extension,
        /// so Name "Part1" with Filepath "files\a.pdf" suggests "Part1.pdf". Cancelling returns
        /// Errcode 10000, and an exception returns 10001. The copy overwrites the chosen file.
        /// </summary>
        public string jsExportSingle(string structid)
        {
            RetMsgBean retMsgBean = RetMsgBean.init();
            try
            {
                List<ZbwjStruct> list_zs = TbwjUtils.readZbwjStruct(zbwjStructPath);
                ZbwjStruct zbwjStruct = null;
                foreach (ZbwjStruct zs in list_zs)
                {
                    if (ToolsUtils.equals(structid, zs.Id))
                    {
                        zbwjStruct = zs;
                        break;
                    }
                }
                if (zbwjStruct == null)
                {
                    retMsgBean.Msg_ERR("参数错误");
                    return JsonConvert.SerializeObject(retMsgBean);
                }
                if (ToolsUtils.isBlank(zbwjStruct.Filepath))
                {
                    retMsgBean.Msg_ERR("文件尚未导入");
                    return JsonConvert.SerializeObject(retMsgBean);
                }
                string path = System.IO.Path.Combine(parentPath, zbwjStruct.Filepath);
                using (SaveFileDialog dialog = new SaveFileDialog())
                {
                    dialog.Filter = "所有文件（*.*)|*.*";
                    dialog.FileName = zbwjStruct.Name + System.IO.Path.GetExtension(path);
                    if (dialog.ShowDialog() == DialogResult.OK)
                    {
                        FileUtils.copy(path, dialog.FileName);
                        retMsgBean.Msg_OK();
                    }
                    else
                    {
                        retMsgBean.Msg_ERR("用户取消操作");
                        retMsgBean.Errcode = "10000";
                    }
                }

            }
            catch (Exception e)
            {
                retMsgBean.Errcode = "10001";
                retMsgBean.Data = e.ToString();
                retMsgBean.Msg_ERR("导出文件异常");
            }
            return JsonConvert.SerializeObject(retMsgBean);
        }

        private void webBrowser1_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            if (ToolsUtils.isNotBlank(webBrowser1.Document.Title))
            {
                this.Text = SysUtils.AppName + "-" + webBrowser1.Document.Title;
            }
            else
            {
                this.Text = SysUtils.AppName;
            }
        }

        /// <summary>
        /// Every close reports OK to a ShowDialog caller, however the window was closed.
        /// </summary>
        private void TbwjJmViewWindow_FormClosing(object sender, FormClosingEventArgs e)
        {
            DialogResult = DialogResult.OK;
        }

        private void TbwjJmViewWindow_Shown(object sender, EventArgs e)
        {
            string path = System.IO.Path.Combine(SysUtils.appDir, SysUtils.HtmlName + "\\tbwjview.html");
            // The "_t" millisecond query makes each URL unique, so a cached copy of the page is
            // not reused.
            webBrowser1.Navigate(path + "?_t=" + ToolsUtils.getMilliseconds());
            // TopMost pulls the window in front when it opens. timer1 clears it after its 1500 ms
            // interval.
            TopMost = true;
            timer1.Enabled = true;
        }

        private void timer1_Tick(object sender, EventArgs e)
        {
            // Disabling the timer in its own Tick makes it fire once per Shown.
            TopMost = false;
            timer1.Enabled = false;
        }

        private void TbwjJmViewWindow_Load(object sender, EventArgs e)
        {

        }

        public void jsCallMax()
        {
            WindowState = FormWindowState.Maximized;
        }
        /// <summary>
        /// Called from page script. Show makes the form visible again if it was hidden.
        /// </summary>
        public void jsCallSize(int width, int height)
        {
            this.Width = width;
            this.Height = height;
            this.Show();
        }
        /// <summary>
        /// 0 removes the border. Any other value restores a sizable one.
        /// </summary>
        public void jsCallBorder(int stat)
        {
            if (stat == 0)
            {
                FormBorderStyle = FormBorderStyle.None;
            }
            else
            {
                FormBorderStyle = FormBorderStyle.Sizable;
            }
            this.Show();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(TbwjJmViewWindow));
            this.webBrowser1 = new WebBrowser();
            this.timer1 = new Timer(this.components);
            this.SuspendLayout();
            // 
            // webBrowser1
            // 
            this.webBrowser1.Dock = DockStyle.Fill;
            this.webBrowser1.IsWebBrowserContextMenuEnabled = false;
            this.webBrowser1.Location = new Point(0, 0);
            this.webBrowser1.Margin = new Padding(4, 5, 4, 5);
            this.webBrowser1.MinimumSize = new Size(30, 32);
            this.webBrowser1.Name = "webBrowser1";
            this.webBrowser1.Size = new Size(1185, 771);
            this.webBrowser1.TabIndex = 0;
            this.webBrowser1.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(this.webBrowser1_DocumentCompleted);
            // 
            // timer1
            // 
            this.timer1.Interval = 1500;
            this.timer1.Tick += new EventHandler(this.timer1_Tick);
            // 
            // TbwjJmViewWindow
            // 
            this.AutoScaleDimensions = new SizeF(12F, 24F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(1185, 771);
            this.Controls.Add(this.webBrowser1);
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new Padding(4, 5, 4, 5);
            this.Name = "TbwjJmViewWindow";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "投标文件查看";
            this.WindowState = FormWindowState.Maximized;
            this.FormClosing += new FormClosingEventHandler(this.TbwjJmViewWindow_FormClosing);
            this.Load += new EventHandler(this.TbwjJmViewWindow_Load);
            this.Shown += new EventHandler(this.TbwjJmViewWindow_Shown);
            this.ResumeLayout(false);
        }
    }
}

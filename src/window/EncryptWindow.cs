/*
 * Hosts a local HTML page in a WebBrowser and exposes this form's public methods to that page's
 * script, which drives either packaging a tender file into an encrypted archive or opening such an
 * archive for viewing. Encryption stages files under SysUtils.TempFullPath, zips each part listed
 * in data_encrypt.xml and encrypts it with a key derived from the user's key, then zips and
 * encrypts the whole set again with SysUtils.Ka. Decryption runs those steps in reverse inside a
 * fresh per-call temp directory and hands the result to TbwjJmViewWindow. Every script-facing
 * method answers with a JSON-serialized RetMsgBean rather than throwing.
 */
namespace JalvoFen.ixrabex.ztb.window
{
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using JalvoFen.ixrabex.ztb.bean;
    using JalvoFen.ixrabex.ztb.utils;
    using XTXAppCOMLib;

    /// <summary>
    /// WebBrowser.ObjectForScripting only accepts COM-visible objects, so this attribute is what
    /// lets the page call the js* methods.
    /// </summary>
    [ComVisible(true)]
    public class EncryptWindow : Form
    {
        private IContainer components = null;
        /// <summary>
        /// Set in the Shown handler from type, with a timestamp query appended when navigating.
        /// </summary>
        private string url;
        private WebBrowser webBrowser1;
        /// <summary>
        /// Read by the caller after the form closes; jsCallFinish fills it, otherwise it keeps the
        /// cancellation values set in the constructor.
        /// </summary>
        public RetMsgBean retBean = RetMsgBean.init();
        /// <summary>
        /// 1 selects page_encrypt.html; any other value selects page_decrypt.html. It is also
        /// reported to the page as extratype.
        /// </summary>
        public int type = 1;

        public EncryptWindow(int type)
        {
            this.type = type;
            this.InitializeComponent();
            // Must follow InitializeComponent, because webBrowser1 does not exist until then.
            this.webBrowser1.ObjectForScripting = this;
            // Starts from the cancelled state (error code 10000) so that closing the window
            // without the page calling jsCallFinish reports a user cancel.
            this.retBean.Msg_ERR("用户取消操作");
            this.retBean.Errcode = "10000";
        }

        /// <summary>
        /// Called by the page to report its final outcome; the four values overwrite retBean and
        /// the form closes, so the caller sees exactly what the script passed.
        /// </summary>
        public void jsCallFinish(int stat, string errcode, string msg, string data)
        {
            this.retBean.Stat = stat;
            this.retBean.Errcode = errcode;
            this.retBean.Msg = msg;
            this.retBean.Data = data;
            base.Close();
        }

        public void jsCallMax()
        {
            base.WindowState = System.Windows.Forms.FormWindowState.Maximized;
        }

        /// <summary>
        /// Show is called after resizing so a form that is not yet visible appears at the requested
        /// size.
        /// </summary>
        public void jsCallSize(int width, int height)
        {
            base.Width = width;
            base.Height = height;
            base.Show();
        }

        /// <summary>
        /// 0 removes the border entirely; any other value gives a resizable border.
        /// </summary>
        public void jsCallBorder(int stat)
        {
            if (stat == 0)
            {
                base.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            }
            else
            {
                base.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
            }
            base.Show();
        }

        /// <summary>
        /// Returns the text of one working file chosen by name, with the content in Data. Only the
        /// four listed names map to a path; anything else leaves path null and falls into the same
        /// parameter error as a blank argument.
        /// </summary>
        public string jsDataTbwj(string fileType)
        {
            RetMsgBean bean = RetMsgBean.init();
            try
            {
                if (ToolsUtils.isBlank(fileType))
                {
                    bean.Msg_ERR("参数错误");
                    return ToolsUtils.toJson(bean);
                }
                string path = null;
                if (fileType == "data_info")
                {
                    path = TbwjUtils.dataInfoPath();
                }
                else if (fileType == "data_struct")
                {
                    path = TbwjUtils.dataStructPath();
                }
                else if (fileType == "data_psgz")
                {
                    path = TbwjUtils.dataPsgzPath();
                }
                else if (fileType == "data_encrypt")
                {
                    path = TbwjUtils.dataEncryptPath();
                }
                if (ToolsUtils.isBlank(path))
                {
                    bean.Msg_ERR("参数错误");
                    return ToolsUtils.toJson(bean);
                }
                string source = FileUtils.read(path);
                bean.Msg_OK();
                bean.Data = source;
            }
            catch (Exception exception)
            {
                // Read failures use error code 20001, with the exception text in Data for the
                // page.
                bean.Errcode = "20001";
                bean.Data = exception.ToString();
                bean.Msg_ERR("读取数据异常");
            }
            return ToolsUtils.toJson(bean);
        }

        /// <summary>
        /// Asks the user for an encrypted package, decrypts it, checks the key and opens the
        /// contents in a viewer. Each call works in its own directory under SysUtils.TempPath named
        /// by a new id, so several packages can be open at once.
        /// </summary>
        public string jsDecryptTbwj(string key)
        {
            RetMsgBean bean = RetMsgBean.init();
            try
            {
                OpenFileDialog dialog = new OpenFileDialog
                {
                    Multiselect = false,
                    Title = "请选择文件",
                    Filter = "加密文件|" + SysUtils.JmExtensionOpen
                };
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    string id = ToolsUtils.getId();
                    string path = System.IO.Path.Combine(SysUtils.TempPath, id);
                    string workPlace = System.IO.Path.Combine(path, @"tbwj\enc_tbwj\work_place");
                    // work_place is created up front; the per-part archives unpack their files
                    // into it below.
                    FileUtils.createDir(workPlace);
                    // The chosen file is copied under a new name with its extension kept, so the
                    // user's original is never read or altered by the decryptor.
                    string encryptedFile = System.IO.Path.Combine(path, ToolsUtils.getId() + System.IO.Path.GetExtension(dialog.FileName));
                    FileUtils.copy(dialog.FileName, encryptedFile);
                    XTXApp app = new XTXApp();
                    app.SetUserConfig(8, "off");
                    string outerZip = System.IO.Path.Combine(path, @"tbwj\tbwj_f.zip");
                    // The outer layer is always decrypted with SysUtils.Ka, regardless of the
                    // user's key, mirroring the last step of jsEncryptTbwj.
                    if (!app.SOF_SymDecryptFile(SysUtils.Ka, encryptedFile, outerZip))
                    {
                        bean.Msg_ERR("对称解密文件失败");
                        return JsonConvert.SerializeObject(bean);
                    }
                    string destDir = System.IO.Path.Combine(path, "tbwj");
                    ZipUtils.UnCompressZip(destDir, outerZip);
                    string savedKey = FileUtils.read(System.IO.Path.Combine(path, @"tbwj\enc_tbwj\key.txt"));
                    // key.txt holds the key's SHA-256 (older packages: the key itself)
                    if (!ToolsUtils.equals(savedKey, ToolsUtils.getSha256(key)) && !ToolsUtils.equals(savedKey, key))
                    {
                        bean.Msg_ERR("与加密证书不一致");
                        return JsonConvert.SerializeObject(bean);
                    }
                    string encryptXmlPath = System.IO.Path.Combine(path, @"tbwj\enc_tbwj\data_encrypt.xml");
                    List<ZbwjEncrypt> list = TbwjUtils.readZbwjEncrypt(encryptXmlPath);
                    // Must stay identical to the derivation in jsEncryptTbwj: the first 24
                    // characters of getMd5(key), Base64-encoded by XTXApp. Any change makes
                    // existing packages unreadable.
                    string sSessionKey = app.SOF_Base64Encode(ToolsUtils.getMd5(key).Substring(0, 24));
                    // Each entry's Filepath is the .denc name written by jsEncryptTbwj. Every part
                    // is decrypted to the same tbwj.zip, overwriting the previous one, and
                    // unpacked into enc_tbwj, so the contents of all parts accumulate there.
                    foreach (ZbwjEncrypt encrypt in list)
                    {
                        string partFile = System.IO.Path.Combine(path, @"tbwj\enc_tbwj\" + encrypt.Filepath);
                        string partZip = System.IO.Path.Combine(path, @"tbwj\enc_tbwj\tbwj.zip");
                        if (!app.SOF_SymDecryptFile(sSessionKey, partFile, partZip))
                        {
                            bean.Msg_ERR("文件解密失败");
                            return JsonConvert.SerializeObject(bean);
                        }
                        destDir = System.IO.Path.Combine(path, @"tbwj\enc_tbwj");
                        ZipUtils.UnCompressZip(destDir, partZip);
                    }
                    string parentPath = System.IO.Path.Combine(path, @"tbwj\enc_tbwj\work_place\");
                    string dataInfoPath = System.IO.Path.Combine(path, @"tbwj\enc_tbwj\work_place\data_info.xml");
                    string dataStructPath = System.IO.Path.Combine(path, @"tbwj\enc_tbwj\work_place\data_struct.xml");
                    string dataPsgzPath = System.IO.Path.Combine(path, @"tbwj\enc_tbwj\work_place\data_psgz.xml");
                    // The viewer reads from the temp directory, which is why it is not deleted
                    // here.
                    TbwjJmViewWindow window = new TbwjJmViewWindow();
                    window.init(parentPath, dataInfoPath, dataStructPath, dataPsgzPath);
                    window.Show();
                    bean.Msg_OK();
                    bean.Errcode = "";
                    // The directory is recorded in SysUtils.DecryptTbwjList instead of being
                    // removed.
                    SysUtils.DecryptTbwjList.Add(path);
                }
                else
                {
                    bean.Msg_ERR("用户取消操作");
                    bean.Errcode = "10000";
                    SysUtils.TbwjTempId = null;
                }
            }
            catch (Exception exception)
            {
                bean.Errcode = "10001";
                bean.Data = exception.ToString();
                bean.Msg_ERR("文件解密失败");
            }
            return JsonConvert.SerializeObject(bean);
        }

        /// <summary>
        /// Builds the encrypted package from the saved working data. The early checks run in order:
        /// a blank key, then the machine check, verifyTbwj and saveTbwj, each returning at once
        /// when its Stat is 0. Only the machine and save failures have their message replaced;
        /// verifyTbwj's own message goes to the page as is.
        /// </summary>
        public string jsEncryptTbwj(string key)
        {
            RetMsgBean bean = RetMsgBean.init();
            try
            {
                if (ToolsUtils.isBlank(key))
                {
                    bean.Msg_ERR("参数错误");
                    return JsonConvert.SerializeObject(bean);
                }
                bean = MachineUtils.checkMachine();
                if (bean.Stat == 0)
                {
                    bean.Msg_ERR(SysUtils.MachineTips);
                    return JsonConvert.SerializeObject(bean);
                }
                bean = TbwjUtils.verifyTbwj();
                if (bean.Stat == 0)
                {
                    return JsonConvert.SerializeObject(bean);
                }
                bean = TbwjUtils.saveTbwj();
                if (bean.Stat == 0)
                {
                    bean.Msg_ERR("文件保存失败");
                    return JsonConvert.SerializeObject(bean);
                }
                // Any previous staging tree is removed first, so files from an earlier run cannot
                // end up in this package.
                string path = System.IO.Path.Combine(SysUtils.TempFullPath, "tbwj");
                System.IO.DirectoryInfo info = new System.IO.DirectoryInfo(path);
                if (info.Exists)
                {
                    info.Delete(true);
                }
                path = System.IO.Path.Combine(SysUtils.TempFullPath, "tbwj\\enc_tbwj\\work_place");
                FileUtils.createDir(path);
                string keyPath = System.IO.Path.Combine(SysUtils.TempFullPath, "tbwj\\enc_tbwj\\key.txt");
                // Only the SHA-256 of the key is stored, and jsDecryptTbwj compares against that
                // value.
                FileUtils.write(keyPath, ToolsUtils.getSha256(key));
                string destFileName = System.IO.Path.Combine(SysUtils.TempFullPath, "tbwj\\enc_tbwj\\keyinfo.txt");
                FileUtils.write(destFileName, SysUtils.DefTxt);
                path = TbwjUtils.dataInfoPath();
                string destinationPath = System.IO.Path.Combine(SysUtils.TempFullPath, @"tbwj\enc_tbwj\data_info.xml");
                FileUtils.copy(path, destinationPath);
                path = TbwjUtils.dataEncryptPath();
                string encryptXmlPath = System.IO.Path.Combine(SysUtils.TempFullPath, @"tbwj\enc_tbwj\data_encrypt.xml");
                FileUtils.copy(path, encryptXmlPath);
                List<ZbwjEncrypt> list = TbwjUtils.readZbwjEncrypt(encryptXmlPath);
                XTXApp app = new XTXApp();
                app.SetUserConfig(8, "off");
                // Same session-key derivation as decryption. For example, Sortnum 1 is written to
                // tbwj.denc and Sortnum 3 to tbwj3.denc.
                string sSessionKey = app.SOF_Base64Encode(ToolsUtils.getMd5(key).Substring(0, 24));
                foreach (ZbwjEncrypt encrypt in list)
                {
                    // Each entry starts from a fresh copy of tbwj_temp, because the previous
                    // iteration deleted work_place after encrypting it.
                    path = System.IO.Path.Combine(SysUtils.TempFullPath, "tbwj_temp");
                    destinationPath = System.IO.Path.Combine(SysUtils.TempFullPath, @"tbwj\enc_tbwj\work_place");
                    FileUtils.copyDirectory(path, destinationPath);
                    // Keeps only the structure folders listed for this entry. With all ids {a,b,c}
                    // and Structids "a,c", folder b is deleted. Ids are split on commas without
                    // trimming, so they must match exactly.
                    List<string> structids = new List<string>(encrypt.Structids.Split(new char[] { ',' }));
                    List<string> allStructids = new List<string>();
                    foreach (ZbwjStruct zbwjStruct in SysUtils.zbwjStructList)
                    {
                        allStructids.Add(zbwjStruct.Id);
                    }
                    foreach (string structid in allStructids.Except(structids).ToList())
                    {
                        string structDir = System.IO.Path.Combine(SysUtils.TempFullPath, @"tbwj\enc_tbwj\work_place\" + structid);
                        FileUtils.deleteDir(structDir);
                    }
                    string workPlace = System.IO.Path.Combine(SysUtils.TempFullPath, @"tbwj\enc_tbwj\work_place");
                    string partZip = System.IO.Path.Combine(SysUtils.TempFullPath, @"tbwj\enc_tbwj\tbwj.zip");
                    ZipUtils.CompressZip(workPlace, partZip);
                    if (encrypt.Sortnum == 1)
                    {
                        destinationPath = System.IO.Path.Combine(SysUtils.TempFullPath, @"tbwj\enc_tbwj\tbwj.denc");
                    }
                    else
                    {
                        destinationPath = System.IO.Path.Combine(SysUtils.TempFullPath, @"tbwj\enc_tbwj\tbwj" + encrypt.Sortnum.ToString() + ".denc");
                    }
                    if (!app.SOF_SymEncryptFile(sSessionKey, partZip, destinationPath))
                    {
                        bean.Msg_ERR("加密失败");
                        return JsonConvert.SerializeObject(bean);
                    }
                    FileUtils.deleteFile(partZip);
                    FileUtils.deleteDir(System.IO.Path.Combine(SysUtils.TempFullPath, @"tbwj\enc_tbwj\work_place"));
                    // Writing back the file name and key hash to the staged data_encrypt.xml is
                    // what lets decryption find and check each part.
                    encrypt.Filepath = System.IO.Path.GetFileName(destinationPath);
                    encrypt.Keystr = ToolsUtils.getSha256(key);
                    TbwjUtils.updateZbwjEncrypt(encryptXmlPath, encrypt);
                }
                // The staged work files are removed before the final zip, so the outer archive
                // carries only key.txt, keyinfo.txt, the two XML files and the .denc parts.
                FileUtils.deleteDir(System.IO.Path.Combine(SysUtils.TempFullPath, @"tbwj\enc_tbwj\work_place"));
                path = System.IO.Path.Combine(SysUtils.TempFullPath, @"tbwj\enc_tbwj");
                destinationPath = System.IO.Path.Combine(SysUtils.TempFullPath, @"tbwj\tbwj_f.zip");
                ZipUtils.CompressZip(path, destinationPath);
                string encryptedFile = System.IO.Path.Combine(SysUtils.TempFullPath, @"tbwj\tbwj.wenc");
                // The outer archive is encrypted with SysUtils.Ka; jsDecryptTbwj undoes this
                // first.
                if (!app.SOF_SymEncryptFile(SysUtils.Ka, destinationPath, encryptedFile))
                {
                    bean.Msg_ERR("对称加密失败");
                    return JsonConvert.SerializeObject(bean);
                }
                FileUtils.deleteFile(destinationPath);
                SaveFileDialog dialog = new SaveFileDialog
                {
                    Filter = "所有文件（*.*)|*.*",
                    FileName = ToolsUtils.excludeFileName(SysUtils.zbwjInfo.Xmname)
                };
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // SysUtils.JmExtension is appended to whatever name the user chose; the
                    // default name comes from the project name with excludeFileName applied.
                    FileUtils.copy(encryptedFile, dialog.FileName + SysUtils.JmExtension);
                    bean.Msg_OK("加密成功");
                }
                else
                {
                    bean.Msg_ERR("用户取消操作");
                    bean.Errcode = "10000";
                }
                // Staging is removed after both a save and a cancel.
                path = System.IO.Path.Combine(SysUtils.TempFullPath, "tbwj");
                FileUtils.deleteDir(path);
            }
            catch (Exception exception)
            {
                // Any exception ends with error code 10001 and the exception text in Data,
                // replacing whatever bean the earlier checks returned.
                bean.Errcode = "10001";
                bean.Data = exception.ToString();
                bean.Msg_ERR("文件加密失败");
            }
            return JsonConvert.SerializeObject(bean);
        }

        /// <summary>
        /// Gives the page its start-up values. datainfo is itself a JSON string, so the page must
        /// parse it a second time.
        /// </summary>
        public string jsInitParam()
        {
            RetMsgBean bean = RetMsgBean.init();
            bean.Msg_OK();
            bean.Add("extradata", SysUtils.SignType);
            bean.Add("extratype", this.type);
            bean.Add("bjcaappid", SysUtils.BjcaAppId);
            bean.Add("datainfo", ToolsUtils.toJson(SysUtils.zbwjInfo));
            return JsonConvert.SerializeObject(bean);
        }

        /// <summary>
        /// Closing always yields DialogResult.OK, so a caller must inspect retBean, not the dialog
        /// result, to learn the outcome.
        /// </summary>
        private void EncryptWindow_FormClosing(object sender, FormClosingEventArgs e)
        {
            base.DialogResult = System.Windows.Forms.DialogResult.OK;
        }

        private void EncryptWindow_Load(object sender, EventArgs e)
        {
        }

        private void EncryptWindow_Shown(object sender, EventArgs e)
        {
            if (this.type == 1)
            {
                this.url = System.IO.Path.Combine(SysUtils.appDir, SysUtils.HtmlName + @"\page_encrypt.html");
            }
            else
            {
                this.url = System.IO.Path.Combine(SysUtils.appDir, SysUtils.HtmlName + @"\page_decrypt.html");
            }
            // The millisecond value makes every URL different, so the control loads the page fresh
            // instead of reusing a cached copy.
            this.webBrowser1.Navigate(this.url + "?_t=" + ToolsUtils.getMilliseconds().ToString());
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the full-window browser with its context menu disabled and wires the load, shown,
        /// closing and document-completed handlers.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(EncryptWindow));
            this.webBrowser1 = new WebBrowser();
            base.SuspendLayout();
            this.webBrowser1.Dock = DockStyle.Fill;
            this.webBrowser1.IsWebBrowserContextMenuEnabled = false;
            this.webBrowser1.Location = new Point(0, 0);
            this.webBrowser1.Margin = new Padding(4, 5, 4, 5);
            this.webBrowser1.MinimumSize = new Size(30, 32);
            this.webBrowser1.Name = "webBrowser1";
            this.webBrowser1.Size = new Size(1128, 693);
            this.webBrowser1.TabIndex = 0;
            this.webBrowser1.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(this.webBrowser1_DocumentCompleted);
            base.AutoScaleDimensions = new SizeF(12f, 24f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.ClientSize = new Size(1128, 693);
            base.Controls.Add(this.webBrowser1);
            base.Icon = (Icon)resources.GetObject("$this.Icon");
            base.Margin = new Padding(4, 5, 4, 5);
            base.Name = "EncryptWindow";
            base.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "加密";
            base.FormClosing += new FormClosingEventHandler(this.EncryptWindow_FormClosing);
            base.Load += new EventHandler(this.EncryptWindow_Load);
            base.Shown += new EventHandler(this.EncryptWindow_Shown);
            base.ResumeLayout(false);
        }

        private void webBrowser1_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            // The window title follows the title of whichever page has just loaded.
            this.Text = this.webBrowser1.Document.Title;
        }
    }
}

/*
 * Hosts a local HTML front end in an embedded WebBrowser and exposes this form's public js*
 * methods to the page's script, most of them returning a RetMsgBean serialized to JSON. The calls
 * share process-wide state in SysUtils: the selected platform, the opened tbwj archive
 * (TbwjTempId, TempFullPath, TbwjFileSource) and lists of temporary directories. An archive must
 * be opened with jsOpenTbwj or jsOpenTbwjFast before the import, export, sign, edit and data
 * calls, since they resolve paths under TempFullPath\tbwj_temp through tbwjTempPath and
 * ensureInside. Most methods catch exceptions and report them with Errcode 10001 and the exception
 * text in Data, while 10000 mostly marks a user cancel. Closing the window logs out and deletes
 * the recorded temporary directories unless closeTip is false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Spire.Pdf;
using Newtonsoft.Json.Linq;
using System.Windows.Forms;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using Newtonsoft.Json;
using JalvoFen.ixrabex.ztb.utils;
using JalvoFen.ixrabex.ztb.bean;
using LitJson;

namespace JalvoFen.ixrabex.ztb.window
{
    /// <summary>
    /// ComVisible(true) is needed because the constructor hands this instance to
    /// WebBrowser.ObjectForScripting, which only accepts COM-visible objects; page script reaches
    /// the public methods through window.external.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    public class MainWindow : Form
    {
        /// <summary>
        /// Page file name relative to the SysUtils.HtmlName folder; when blank, MainWindow_Shown
        /// loads runtime.html instead.
        /// </summary>
        private String html;
        private System.Windows.Forms.WebBrowser webBrowser1;
        private System.Windows.Forms.Button button1;
        /// <summary>
        /// When true, closing the form first calls ToolsUtils.loginOut and deletes temporary
        /// directories; jsViewHtml windows and jsAppExit set it to false to skip that step.
        /// </summary>
        bool closeTip = true;
        private System.ComponentModel.IContainer components = null;

        public MainWindow()
        {
            InitializeComponent();
            // Makes every public method of this form callable from the loaded page's script.
            webBrowser1.ObjectForScripting = this;
        }

        /// <summary>
        /// Must be called before the form is shown, because MainWindow_Shown reads html when it
        /// builds the URL to navigate to.
        /// </summary>
        public void init(String html,bool closeTip) {
            this.html = html;
            this.closeTip = closeTip;
        }

        private void MainWindow_Load(object sender, EventArgs e)
        {
           
        }

        private void MainWindow_Shown(object sender, EventArgs e)
        {
            this.Text = SysUtils.AppName;
            // Example: html "edit.html" navigates to appDir\HtmlName\edit.html?_t=<milliseconds>.
            // The millisecond suffix makes each URL differ, so the browser does not serve a cached
            // copy of the page.
            if (ToolsUtils.isBlank(html))
            {
                String file = System.IO.Path.Combine(SysUtils.appDir, SysUtils.HtmlName + "\\runtime.html");
                webBrowser1.Navigate(file + "?_t=" + ToolsUtils.getMilliseconds());
            }
            else {
                String file = System.IO.Path.Combine(SysUtils.appDir, SysUtils.HtmlName + "\\" + html);
                webBrowser1.Navigate(file + "?_t=" + ToolsUtils.getMilliseconds());
            }
            // Runs after navigation starts, so pruning the recent-files list does not delay
            // loading the page.
            FileUtils.cleanRecentlyFiles();
        }

        /**
         * 机器环境验证
         **/
        public String jsMachineInfo() {
            // Only when checkMachine reports Stat 1 is the COM component checked; otherwise that
            // failure result is returned as is, though doRelationApp below still runs.
            RetMsgBean retMsg = MachineUtils.checkMachine();
            if (retMsg.Stat == 1) {
                String programfiles = System.Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86);
                String path = Path.Combine(programfiles, "BJCAClient\\PDFClient\\Program\\x86\\XTXAppCOM.dll");
                // If the DLL is missing from the Program Files (x86) client folder, the copy
                // shipped in the application base directory is registered instead; a failed
                // registration turns the successful machine check into an error.
                if (!FileUtils.exists(path))
                {
                    //执行命令安装
                    String pathTemp = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "XTXAppCOM.dll");
                    bool flag =  ToolsUtils.registerDll(pathTemp);
                    if (!flag) {
                        retMsg.Msg_ERR("组件注册失败");
                    }
                }
            }
            // Runs on every call, whatever the machine check or registration returned.
            FileUtils.doRelationApp();
            return ToolsUtils.toJson(retMsg);
        }

        /**
         * 第三方软件安装与否
         **/
        public String jsThirdPartySoft() {
            RetMsgBean retMsg = RetMsgBean.init();
            // Starts as success; checkThirdParty receives the same bean and can set it to an
            // error.
            retMsg.Msg_OK();
            MachineUtils.checkThirdParty(retMsg);
            return ToolsUtils.toJson(retMsg);
        }

        /**
         * 安装达到平台要求组件
         **/
        public String jsThirdPartySoftAll(){
            RetMsgBean retMsg = RetMsgBean.init();
            retMsg.Msg_OK();
            // installAll returns a list of names, passed through to the page under the key
            // softlist.
            List<String> list = MachineUtils.installAll();
            retMsg.Add("softlist", list);
            return ToolsUtils.toJson(retMsg);
        }

        public String jsPlatformInfo()
        {
            RetMsgBean retMsg = RetMsgBean.init();
            retMsg.Msg_OK();
            retMsg.Add("platformCode", SysUtils.PlatformCode);
            retMsg.Add("platformList", SysUtils.PlatformList);
            return ToolsUtils.toJson(retMsg);
        }

        public String jsThirdPartySoftByCode(String platformCode)
        {
            RetMsgBean retMsg = RetMsgBean.init();
            retMsg.Msg_OK();
            try
            {
                PlatformBean platformBean = null;
                // Linear search on Code with ordinal string equality, so case must match; the
                // first matching platform wins if codes repeat.
                foreach (PlatformBean platformBeanTemp in SysUtils.PlatformList)
                {
                    if (platformBeanTemp.Code == platformCode)
                    {
                        platformBean = platformBeanTemp;
                        break;
                    }
                }
                // An unknown code returns Errcode 10001 before any global state is changed.
                if (platformBean == null)
                {
                    retMsg.Errcode = "10001";
                    retMsg.Msg_ERR("平台编码错误");
                    return ToolsUtils.toJson(retMsg);
                }
                // The platform code, BjcaAppId and SignType take effect in memory here, before the
                // software check, so they stay selected even if a required program turns out to be
                // missing.
                SysUtils.PlatformCode = platformCode;
                SysUtils.BjcaAppId = platformBean.BjcaAppId;
                SysUtils.SignType = platformBean.SignType;
                // The loop always visits every entry so each FileBean.State is filled (1
                // installed, 0 missing) for the page, even after a required program has already
                // caused an error.
                foreach (FileBean fileBean in platformBean.SoftList)
                {
                    bool flag = MachineUtils.checkInstall(fileBean.Program);

                    if (flag)
                    {
                        fileBean.State = 1;
                    }
                    else {
                        fileBean.State = 0;
                        // Example: two entries, an optional one missing and a required one
                        // missing: both get State 0, Stat becomes an error, the list is still
                        // returned, and the INI is not written.
                        if (fileBean.Required == 1)
                        {
                            retMsg.Msg_ERR("缺少必要软件");
                        }
                    }
                }
                retMsg.Add("softlist", platformBean.SoftList);
                // The choice is persisted to the INI file only when every required program was
                // found.
                if (retMsg.Stat == 1) {
                    INIUtils.Write("PlatformCode", SysUtils.PlatformCode);
                }
            }
            catch (Exception e)
            {
                retMsg.Msg_ERR(e.ToString());
            }
            
            return ToolsUtils.toJson(retMsg);
        }

        public String jsPlatformCodeClear() {
            RetMsgBean retMsg = RetMsgBean.init();
            retMsg.Msg_OK();
            try
            {
                // Both memory and the INI value are set to an empty string, so jsPlatformRead
                // reports no platform selected afterwards.
                SysUtils.PlatformCode = "";
                INIUtils.Write("PlatformCode", SysUtils.PlatformCode);
            }
            catch (Exception e)
            {
                retMsg.Msg_ERR(e.ToString());
            }

            return ToolsUtils.toJson(retMsg);
        }

        public String jsPlatformRead()
        {
            RetMsgBean retMsg = RetMsgBean.init();
            try
            {
                // No Msg_OK is set before this point, so both early returns carry only the error
                // set here.
                if (ToolsUtils.isBlank(SysUtils.PlatformCode)) {
                    retMsg.Msg_ERR("未选择平台");
                    return ToolsUtils.toJson(retMsg);
                }
                PlatformBean config = null;
                foreach (PlatformBean platformBean in SysUtils.PlatformList)
                {
                    if (platformBean.Code == SysUtils.PlatformCode)
                    {
                        config = platformBean;
                        break;
                    }
                }
                if (config == null)
                {
                    retMsg.Msg_ERR("平台编码错误");
                    return ToolsUtils.toJson(retMsg);
                }
                retMsg.Msg_OK();
                // The whole PlatformBean, including its software list, is returned in Data.
                retMsg.Data = config;
            }
            catch (Exception e)
            {
                // Read failures use Errcode 20001, the same code as the data-file readers below.
                retMsg.Errcode = "20001";
                retMsg.Data = e.ToString();
                retMsg.Msg_ERR("读取数据异常");
            }
            return ToolsUtils.toJson(retMsg);
        }

        public void jsAppExit()
        {
            // Cleared before disposing so the FormClosing handler, if raised, neither logs out
            // again nor runs the temp-directory cleanup.
            closeTip = false;
            this.Dispose();
            Application.Exit();
        }

        private void MainWindow_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Closing with closeTip true needs a successful logout; if loginOut returns false the
            // close is cancelled and the window stays open.
            if (closeTip == true) {
                bool flag = ToolsUtils.loginOut();
                if (flag)
                {
                    // Each group of directories is deleted inside its own try, so a failure in one
                    // group does not skip the others; within a group, the first failure stops the
                    // remaining entries of that list.
                    try
                    {
                        if (SysUtils.TempFullPath != null)
                        {
                            FileUtils.deleteDir(SysUtils.TempFullPath);
                        }
                    }
                    catch (Exception ee) { }
                    try
                    {
                        foreach (String filepath in SysUtils.DecryptTbwjList)
                        {
                            FileUtils.deleteDir(filepath);
                        }
                    }
                    catch (Exception ee) { }

                    try
                    {
                        foreach (String filepath in SysUtils.OpenTbwjTempList)
                        {
                            FileUtils.deleteDir(filepath);
                        }
                    }
                    catch (Exception ee) { }
                    // Dispose and Exit end the whole application, not only this window.
                    this.Dispose();
                    Application.Exit();
                }
                else {
                    e.Cancel = true;
                }
            }
         }

        
        private void webBrowser1_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            // The handler is attached on every completed load, because each navigation brings a
            // new Document whose Window would otherwise report script errors.
            webBrowser1.Document.Window.Error += new HtmlElementErrorEventHandler(Window_Error);
            // Example: AppName "Tool" and page title "Edit" give "Tool-Edit"; an empty title
            // leaves just "Tool".
            if (ToolsUtils.isNotBlank(webBrowser1.Document.Title))
            {
                this.Text = SysUtils.AppName + "-" + webBrowser1.Document.Title;
            }
            else { 
                this.Text = SysUtils.AppName;
            }
        }

        private void Window_Error(object sender, HtmlElementErrorEventArgs e)
        {
            // Marking the error handled keeps the browser from showing its own script-error
            // dialog.
            e.Handled = true;
        }

        /**
         * 初始化标书编制,读取调起时传递的数据
         **/
        public String jsInitParam() {
            RetMsgBean retMsg = RetMsgBean.init();
            retMsg.Msg_OK();
            // The url, pdfurl, pdfbase64 and extradata entries are fixed literal strings; only
            // bjcaappid comes from state, set when jsThirdPartySoftByCode selected a platform.
            retMsg.Add("url", "url");
            retMsg.Add("pdfurl", "pdfUrl");
            retMsg.Add("pdfbase64", "pdfbase64");
            retMsg.Add("extradata", "extradata");
            retMsg.Add("bjcaappid", SysUtils.BjcaAppId);
            return ToolsUtils.toJson(retMsg);
        }

        public String jsCloseTbwj()
        {
            RetMsgBean retMsg = RetMsgBean.init();
            try
            {
                // The inner catch ignores any failure to delete, including a null TempFullPath, so
                // the globals below are always cleared.
                try
                {
                    DirectoryInfo dirInfo = new DirectoryInfo(SysUtils.TempFullPath);
                    if (dirInfo.Exists)
                    {
                        dirInfo.Delete(true);
                    }
                }
                catch (Exception ee) { }
                // After these three are null, the archive is treated as closed; calls that go
                // through tbwjTempPath then fail because TempFullPath is null.
                SysUtils.TbwjTempId = null;
                SysUtils.TempFullPath = null;
                SysUtils.TbwjFileSource = null;
                retMsg.Msg_OK();
            }
            catch (Exception e) {
                retMsg.Errcode = "90001";
                retMsg.Msg_ERR("关闭异常");
                retMsg.Data = e.ToString();
            }
            return ToolsUtils.toJson(retMsg);
        }
    
        /**
         * 读取版本号
         **/
        public String jsVersion() {
            RetMsgBean retMsg = RetMsgBean.init();
            try
            {
                retMsg.Msg_OK();
                retMsg.Data = SysUtils.version;
            }
            catch (Exception e) {
                retMsg.Data = e.ToString();
                retMsg.Msg_ERR(e.ToString());
            }
            return ToolsUtils.toJson(retMsg);
        }

        /**
         * 打开本地投标文件
         **/
        public String jsOpenTbwj(){
            RetMsgBean retMsg = RetMsgBean.init();
            try
            {
                OpenFileDialog dialog = new OpenFileDialog();
                dialog.Multiselect = false;
                dialog.Title = "请选择文件";
                // The filter pattern comes from SysUtils.Extension, so the accepted file extension
                // is configured outside this form.
                dialog.Filter = "投标文件|" + SysUtils.Extension;
                DialogResult dr = dialog.ShowDialog();
                if (dr == System.Windows.Forms.DialogResult.OK)
                {
                    String localFilePath = dialog.FileName;
                    // Attributes are reset to Normal so a read-only flag on the picked file does
                    // not block later writes to it.
                    File.SetAttributes(localFilePath, FileAttributes.Normal);
                    // Each open gets a new id and folder TempPath\<id>; the archive is unzipped
                    // into its tbwj_temp subfolder, which tbwjTempPath later resolves against.
                    SysUtils.TbwjTempId = ToolsUtils.getId();
                    SysUtils.TempFullPath = Path.Combine(SysUtils.TempPath, SysUtils.TbwjTempId);
                    String tbwjTempDir = Path.Combine(SysUtils.TempFullPath, "tbwj_temp");
                    ZipUtils.UnCompressZip(tbwjTempDir, localFilePath);
                    retMsg.Msg_OK();
                    retMsg.Errcode = "";
                    //继续读取数据. 
                    TbwjUtils.init();
                    SysUtils.TbwjFileSource = dialog.FileName;
                    //最近打开文件路径
                    FileBean fileBean = new FileBean();
                    fileBean.Name = Path.GetFileName(dialog.FileName);
                    fileBean.Path = dialog.FileName;
                    FileUtils.saveRecentlyFiles(fileBean);
                    // Recording the folder lets FormClosing delete it at exit, even after another
                    // archive has been opened.
                    SysUtils.OpenTbwjTempList.Add(SysUtils.TempFullPath);
                }
                else {
                    // A cancelled dialog clears TbwjTempId only; TempFullPath and TbwjFileSource
                    // keep their earlier values.
                    retMsg.Msg_ERR("用户取消操作");
                    retMsg.Errcode = "10000";
                    SysUtils.TbwjTempId = null;
                }
            }
            catch (Exception e) {
                // The half-read file is not left open, so a save cannot write it over another.
                SysUtils.TbwjTempId = null;
                SysUtils.TempFullPath = null;
                SysUtils.TbwjFileSource = null;
                retMsg.Errcode = "10001";
                retMsg.Data = e.ToString();
                retMsg.Msg_ERR("文件已损坏,打开异常");
            }
            return ToolsUtils.toJson(retMsg);
        }

        public String jsOpenTbwjFast(String filePath)
        {
            RetMsgBean retMsg = RetMsgBean.init();
            try
            {
                // The FileBean is built before the existence check so a path that no longer exists
                // can be removed from the recent-files list.
                FileBean fileBean = new FileBean();
                fileBean.Name = Path.GetFileName(filePath);
                fileBean.Path = filePath;
                if (!FileUtils.exists(filePath)) {
                    FileUtils.deleteRecentlyFiles(fileBean);
                    retMsg.Msg_ERR("文件不存在");
                    // A missing file reuses Errcode 10000, which elsewhere marks a user cancel.
                    retMsg.Errcode = "10000";
                    return ToolsUtils.toJson(retMsg);
                }
                // From here the steps match jsOpenTbwj: clear attributes, new temp id and folder,
                // unzip, init, remember source, record recent file and temp folder.
                File.SetAttributes(filePath, FileAttributes.Normal);
                SysUtils.TbwjTempId = ToolsUtils.getId();
                SysUtils.TempFullPath = Path.Combine(SysUtils.TempPath, SysUtils.TbwjTempId);
                String tbwjTempDir = Path.Combine(SysUtils.TempFullPath, "tbwj_temp");
                ZipUtils.UnCompressZip(tbwjTempDir, filePath);
                retMsg.Msg_OK();
                retMsg.Errcode = "";
                //继续读取数据. 
                TbwjUtils.init();
                SysUtils.TbwjFileSource = filePath;
                FileUtils.saveRecentlyFiles(fileBean);
                SysUtils.OpenTbwjTempList.Add(SysUtils.TempFullPath);
            }
            catch (Exception e) {
                // The half-read file is not left open, so a save cannot write it over another.
                SysUtils.TbwjTempId = null;
                SysUtils.TempFullPath = null;
                SysUtils.TbwjFileSource = null;
                retMsg.Errcode = "10001";
                retMsg.Data = e.ToString();
                retMsg.Msg_ERR("文件已损坏,打开异常");
            }
            return ToolsUtils.toJson(retMsg);
        }

        public String jsSaveTbwj() {
            RetMsgBean retMsg = RetMsgBean.init();
            try
            {
                // On success the bean returned by TbwjUtils.saveTbwj replaces the local one; if it
                // throws, the freshly initialized bean carries the error.
                retMsg = TbwjUtils.saveTbwj();
            }
            catch (Exception e) {
                retMsg.Errcode = "10001";
                retMsg.Data = e.ToString();
                retMsg.Msg_ERR("文件保存失败");
            }
            return ToolsUtils.toJson(retMsg);
        }

        //导出本地最新的投标文件
        public String jsExportTbwj(){
            RetMsgBean retMsg = RetMsgBean.init();
            try
            {
                SaveFileDialog dialog = new SaveFileDialog();
                dialog.Filter = "所有文件（*.*)|*.*";
                // The dialog's chosen file name is used as a directory path: createDir makes that
                // folder, and every exported file is copied into it.
                dialog.FileName = ToolsUtils.excludeFileName(SysUtils.zbwjInfo.Xmname);
                DialogResult dr = dialog.ShowDialog();
                if (dr == System.Windows.Forms.DialogResult.OK)
                {
                    String saveDirPath = dialog.FileName;
                    FileUtils.createDir(saveDirPath);
                    foreach (ZbwjStruct zbwjStruct in SysUtils.zbwjStructList)
                    {
                        // Only entries with Dcneed "1" are exported, and their source is the Path
                        // field, not Filepath as in the other export methods.
                        if (zbwjStruct.Dcneed == "1")
                        {
                            String sourceFilePath = tbwjTempPath(zbwjStruct.Path);
                            if (FileUtils.exists(sourceFilePath))
                            {
                                // The target name is the entry Name passed through excludeFileName
                                // plus the source's extension, e.g. Name "A" and source x.pdf give
                                // A.pdf.
                                String destFilepath = Path.Combine(saveDirPath, ToolsUtils.excludeFileName(zbwjStruct.Name) + Path.GetExtension(sourceFilePath));
                                FileUtils.copy(sourceFilePath, destFilepath);
                                // Msg_OK is set only after a copy, so if no entry qualifies the
                                // result keeps the state RetMsgBean.init gave it.
                                retMsg.Msg_OK();
                            }
                        }
                    }
                }
                else
                {
                    retMsg.Msg_ERR("用户取消操作");
                    retMsg.Errcode = "10000";
                }
            }
            catch (Exception e)
            {
                retMsg.Errcode = "10001";
                retMsg.Data = e.ToString();
                retMsg.Msg_ERR("导出文件异常");
            }
            return  ToolsUtils.toJson(retMsg);
        }

        //导出本地单个文件
        public String jsExportSingle(String structid)
        {
            RetMsgBean retMsg = RetMsgBean.init();
            try
            {
                ZbwjStruct zbwjStruct = TbwjUtils.getZbwjStructById(structid);
                if (zbwjStruct == null)
                {
                    retMsg.Msg_ERR("参数错误");
                    return ToolsUtils.toJson(retMsg);
                }
                // A blank Filepath means nothing was imported for this entry, so there is no
                // source file to export.
                if (ToolsUtils.isBlank(zbwjStruct.Filepath))
                {
                    retMsg.Msg_ERR("文件尚未导入");
                    return ToolsUtils.toJson(retMsg);
                }
                String sourceFilePath = tbwjTempPath(zbwjStruct.Filepath);

                SaveFileDialog dialog = new SaveFileDialog();
                dialog.Filter = "所有文件（*.*)|*.*";
                // The suggested name joins the entry Name with the extension of the stored file,
                // e.g. "A" and tbwj.pdf give A.pdf.
                dialog.FileName = zbwjStruct.Name + Path.GetExtension(sourceFilePath);
                DialogResult dr = dialog.ShowDialog();
                if (dr == System.Windows.Forms.DialogResult.OK)
                {
                    FileUtils.copy(sourceFilePath, dialog.FileName);
                    retMsg.Msg_OK();
                }
                else
                {
                    retMsg.Msg_ERR("用户取消操作");
                    retMsg.Errcode = "10000";
                }
            }
            catch (Exception e)
            {
                retMsg.Errcode = "10001";
                retMsg.Data = e.ToString();
                retMsg.Msg_ERR("导出文件异常");
            }
            return ToolsUtils.toJson(retMsg);
        }

        //导出全部文件 
        public String jsExportAllFiles()
        {
            RetMsgBean retMsg = RetMsgBean.init();
            try
            {
                SaveFileDialog dialog = new SaveFileDialog();
                dialog.Filter = "所有文件（*.*)|*.*";
                dialog.FileName = ToolsUtils.excludeFileName(SysUtils.zbwjInfo.Xmname);
                DialogResult dr = dialog.ShowDialog();
                if (dr == System.Windows.Forms.DialogResult.OK)
                {
                    String saveDirPath = dialog.FileName;
                    FileUtils.createDir(saveDirPath);
                    foreach (ZbwjStruct zbwjStruct in SysUtils.zbwjStructList)
                    {
                        // Entries are exported only when Filename is set and the source file
                        // exists under tbwj_temp.
                        String sourceFilePath = tbwjTempPath(zbwjStruct.Filepath);
                        if (ToolsUtils.isNotBlank(zbwjStruct.Filename) && FileUtils.exists(sourceFilePath)) 
                        {
                            if (FileUtils.exists(sourceFilePath))
                            {
                                // ensureInside throws if Name would place the copy outside the
                                // chosen folder; the catch then reports an export error, and files
                                // copied before that stay in place.
                                String destFilepath = ensureInside(saveDirPath, Path.Combine(saveDirPath, zbwjStruct.Name + Path.GetExtension(sourceFilePath)));
                                FileUtils.copy(sourceFilePath, destFilepath);
                                retMsg.Msg_OK();
                            }
                        }
                    }
                }
                else
                {
                    retMsg.Msg_ERR("用户取消操作");
                    retMsg.Errcode = "10000";
                }
            }
            catch (Exception e)
            {
                retMsg.Errcode = "10001";
                retMsg.Data = e.ToString();
                retMsg.Msg_ERR("导出文件异常");
            }
            return ToolsUtils.toJson(retMsg);
        }

        /**
         * 导出文件 fileType 导出文件类型 zbwj招标文件 zbwjfj招标文件附件 psgz评审规则
         **/
        public String jsExportZbwj(String fileType)
        {
            RetMsgBean retMsg = RetMsgBean.init();
            try
            {
                String fileNameTemp = "";
                List<FileBean> fileList = new List<FileBean>();
                // fileType selects one of three groups; any other value leaves the list empty and
                // is rejected below.
                if (ToolsUtils.equals("zbwj", fileType))
                {
                    fileNameTemp = "_招标文件";
                    if (ToolsUtils.isNotBlank(SysUtils.zbwjInfo.Zbwjpdf))
                    {
                        FileBean fileBean = new FileBean();
                        // The pdf and doc entries share one Name, so only the extension tells the
                        // copies apart: Zbwjpdf x.pdf and Zbwjdoc x.docx become 招标文件.pdf and
                        // 招标文件.docx.
                        fileBean.Name = "招标文件";
                        fileBean.Path = SysUtils.zbwjInfo.Zbwjpdf;
                        fileList.Add(fileBean);
                    }
                    if (ToolsUtils.isNotBlank(SysUtils.zbwjInfo.Zbwjdoc))
                    {
                        FileBean fileBean = new FileBean();
                        fileBean.Name = "招标文件";
                        fileBean.Path = SysUtils.zbwjInfo.Zbwjdoc;
                        fileList.Add(fileBean);
                    }
                }
                else if (ToolsUtils.equals("zbwjfj", fileType))
                {
                    fileNameTemp = "_招标文件附件";
                    if (ToolsUtils.isNotBlank(SysUtils.zbwjInfo.Zbwjfj))
                    {
                        FileBean fileBean = new FileBean();
                        fileBean.Name = "招标文件附件";
                        fileBean.Path = SysUtils.zbwjInfo.Zbwjfj;
                        fileList.Add(fileBean);
                    }
                }
                else if (ToolsUtils.equals("psgz", fileType))
                {
                    fileNameTemp = "_评审规则";
                    if (ToolsUtils.isNotBlank(SysUtils.zbwjInfo.Psgzpdf))
                    {
                        FileBean fileBean = new FileBean();
                        fileBean.Name = "评审规则";
                        fileBean.Path = SysUtils.zbwjInfo.Psgzpdf;
                        fileList.Add(fileBean);
                    }
                    if (ToolsUtils.isNotBlank(SysUtils.zbwjInfo.Psgzdoc))
                    {
                        FileBean fileBean = new FileBean();
                        fileBean.Name = "评审规则";
                        fileBean.Path = SysUtils.zbwjInfo.Psgzdoc;
                        fileList.Add(fileBean);
                    }
                }
                // Also reached when the type is known but none of its zbwjInfo paths are set.
                if (fileList.Count == 0) {
                    retMsg.Msg_ERR("文件不存在,无法导出");
                    return JsonConvert.SerializeObject(retMsg);
                }
                SaveFileDialog dialog = new SaveFileDialog();
                dialog.Filter = "所有文件（*.*)|*.*";
                // The suggested folder name is the project name plus a suffix for the group, and
                // createDir below creates that folder.
                dialog.FileName = ToolsUtils.excludeFileName(SysUtils.zbwjInfo.Xmname) + fileNameTemp;
                DialogResult dr = dialog.ShowDialog();
                if (dr == System.Windows.Forms.DialogResult.OK)
                {
                    String saveDirPath = dialog.FileName;
                    FileUtils.createDir(saveDirPath);
                    foreach (FileBean fileBean in fileList)
                    {
                        String sourceFilePath = tbwjTempPath(fileBean.Path);
                        String destFilepath = Path.Combine(saveDirPath, fileBean.Name + Path.GetExtension(sourceFilePath));
                        FileUtils.copy(sourceFilePath, destFilepath);
                        retMsg.Msg_OK();
                    }
                    
                }
                else
                {
                    retMsg.Msg_ERR("用户取消操作");
                    retMsg.Errcode = "10000";
                }
            }
            catch (Exception e)
            {
                retMsg.Errcode = "10001";
                retMsg.Data = e.ToString();
                retMsg.Msg_ERR("导出文件异常");
            }
            return ToolsUtils.toJson(retMsg);
        }

        //导入更新本地之前选择过的文件. 
        public String jsImputTbwj(String structid)
        {
            RetMsgBean retMsg = RetMsgBean.init();
            try
            {
                ZbwjStruct zbwjStruct = TbwjUtils.getZbwjStructById(structid);
                if (zbwjStruct == null)
                {
                    retMsg.Msg_ERR("参数错误");
                    return JsonConvert.SerializeObject(retMsg);
                }
                OpenFileDialog dialog = new OpenFileDialog();
                dialog.Multiselect = false;
                dialog.Title = "请选择文件";
                dialog.Filter = "导入文件|*.pdf";
                // The filter defaults to pdf; WORD also takes pdf, XML takes xml, FILE takes the
                // entry's Fjtype extension, and other node types change it only when Fjtype
                // contains tbbj.
                if (ToolsUtils.equalsIgnoreCase(zbwjStruct.Nodetype, "WORD"))
                {
                    dialog.Filter = "导入文件|*.pdf";
                }
                else if (ToolsUtils.equalsIgnoreCase(zbwjStruct.Nodetype, "XML"))
                {
                    dialog.Filter = "导入文件|*.xml";
                }
                else if (ToolsUtils.equalsIgnoreCase(zbwjStruct.Nodetype, "FILE"))
                {
                    dialog.Filter = "导入文件|*." + zbwjStruct.Fjtype;
                }
                else {
                    //兼容老数据,目前出现类型 tbbj_sltb
                    if (zbwjStruct.Fjtype.ToLower().Contains("tbbj")) {
                        dialog.Filter = "导入文件|*." + zbwjStruct.Fjtype;
                    }
                }
                DialogResult dr = dialog.ShowDialog();
                if (dr == System.Windows.Forms.DialogResult.OK)
                {
                    String local_path = dialog.FileName;

                    //格式校验逻辑 
                    //广联达xml格式校验
                    if (zbwjStruct.Fjtype.ToLower().Contains("tbbj") || zbwjStruct.Fjtype.ToLower().Contains("sltb"))
                    {
                        String xsdPath = tbwjTempPath(SysUtils.zbwjInfo.Tbbjxsd);
                        if (!FileUtils.exists(xsdPath)) {
                            retMsg.Msg_ERR("XSD文件不存在");
                            return ToolsUtils.toJson(retMsg);
                        }
                        // A non-blank string from validate is the failure description, returned
                        // with Errcode 20000.
                        String validateDesc = XsdUtils.validate(local_path, xsdPath, null);
                        if (ToolsUtils.isNotBlank(validateDesc))
                        {
                            retMsg.Msg_ERR(validateDesc);
                            retMsg.Errcode = "20000";
                            return ToolsUtils.toJson(retMsg);
                        }
                        String extension = Path.GetExtension(local_path).ToLower();
                        //强制的文件格式
                        if (ToolsUtils.isNotBlank(SysUtils.TbbjRegion) && SysUtils.TbbjRegion.Contains(extension))
                        {
                            //强制性plateform名称
                            if (ToolsUtils.isNotBlank(SysUtils.TbbjName))
                            {
                                String readTbInfo = XsdUtils.readTbInfo(local_path);
                                if (ToolsUtils.isBlank(readTbInfo))
                                {
                                    // The three similar messages differ only in trailing
                                    // punctuation (!, . and 。), which tells which check failed:
                                    // empty readTbInfo, readTbInfo not within TbbjName, or empty
                                    // readTbrName.
                                    retMsg.Msg_ERR("文件校验失败!");
                                    return ToolsUtils.toJson(retMsg);
                                }
                                if (!SysUtils.TbbjName.Contains(readTbInfo))
                                {
                                    retMsg.Msg_ERR("文件校验失败.");
                                    return ToolsUtils.toJson(retMsg);
                                }
                                String tbr = XsdUtils.readTbrName(local_path);
                                if (ToolsUtils.isBlank(tbr))
                                {
                                    retMsg.Msg_ERR("文件校验失败。");
                                    return ToolsUtils.toJson(retMsg);
                                }
                                // The name read from the file is trimmed and handed to the
                                // certificate dialog; its retBean replaces retMsg and must have
                                // Stat 1 to continue.
                                using (CertInfoWindow win = new CertInfoWindow(tbr.Trim()))
                                {
                                    if (win.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                                    {
                                        retMsg = win.retBean;
                                        if (retMsg.Stat != 1)
                                        {
                                            retMsg.Msg_ERR("文件校验失败");
                                            return ToolsUtils.toJson(retMsg);
                                        }
                                    }
                                    else {
                                        retMsg.Msg_ERR("用户取消操作");
                                        retMsg.Errcode = "10000";
                                        return ToolsUtils.toJson(retMsg);
                                    }
                                }
                            }
                        }
                    }

                    //计算导入文件大小
                    double fileSizeOut = Math.Round(new FileInfo(local_path).Length / 1024.0f / 1024.0f, 2);
                    //计算已经存在的文件总大小
                    double fileSizeTotal = TbwjUtils.sizeTotalTbwj();
                    // Double.Parse throws on a non-numeric Maxsize, which the catch reports as a
                    // damaged file.
                    double maxSize = Double.Parse(SysUtils.zbwjInfo.Maxsize);
                    // Example: Maxsize 20, existing total 18, new file 3.5: 20 < 21.5, so the
                    // import is refused and the message states 2MB left.
                    if (maxSize < fileSizeOut + fileSizeTotal)
                    {
                        retMsg.Msg_ERR("超出总大小限制,剩余空间" + (maxSize - fileSizeTotal).ToString() + "MB,本文件" + fileSizeOut.ToString() + "MB");
                        return  JsonConvert.SerializeObject(retMsg);
                    }

                    // The stored name is fixed per entry: <Id>\tbwj.pdf, or for FILE nodes
                    // <Id>\tbwj plus the picked file's lowercased extension, so a new import
                    // overwrites the previous one.
                    String filePath = zbwjStruct.Id + "\\tbwj.pdf";
                    if (ToolsUtils.equalsIgnoreCase("FILE", zbwjStruct.Nodetype))
                    {
                        filePath = zbwjStruct.Id + "\\tbwj" + Path.GetExtension(local_path).ToLower();
                    }
                    String remote_path = tbwjTempPath(filePath);

                    // Clears a read-only flag on an earlier import so the copy can overwrite it.
                    if (FileUtils.exists(remote_path))
                    {
                        File.SetAttributes(remote_path, FileAttributes.Normal);
                    }
                    FileUtils.copy(local_path, remote_path);

                    zbwjStruct.Lasttime = ToolsUtils.getTimeStr();
                    zbwjStruct.Filepath = filePath;
                    zbwjStruct.Filename = Path.GetFileName(local_path);
                    // Qztime is cleared because the file it described has been replaced.
                    zbwjStruct.Qztime = "";
                    zbwjStruct.Filesize = Math.Round(new FileInfo(local_path).Length / 1024.0f / 1024.0f, 2).ToString();
                    TbwjUtils.updateZbwjStruct(zbwjStruct);

                    retMsg.Msg_OK();
                    retMsg.Errcode = "";

                } else {
                    retMsg.Msg_ERR("用户取消操作");
                    retMsg.Errcode = "10000";
                }
            }
            catch (Exception e)
            {
                retMsg.Errcode = "10001";
                retMsg.Data = e.ToString();
                retMsg.Msg_ERR("文件已损坏,打开异常");
            }
            return ToolsUtils.toJson(retMsg);
        }

        /**
        * 编辑本地HTML文件
        **/
        public String jsEditHtml(String structid)
        {
            RetMsgBean retMsg = RetMsgBean.init();
            try
            {
                ZbwjStruct zbwjStruct = TbwjUtils.getZbwjStructById(structid);
                if (zbwjStruct == null)
                {
                    retMsg.Msg_ERR("参数错误");
                    return JsonConvert.SerializeObject(retMsg);
                }
                
                // The edit window is given the entry and is expected to write <Id>\tbwj.pdf;
                // FileInfo.Length below throws if that file does not exist, and the catch reports
                // it.
                using (HtmlEditWindow win = new HtmlEditWindow())
                {
                    win.init(zbwjStruct);
                    if (win.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        String filePath = zbwjStruct.Id + "\\tbwj.pdf";
                        String local_path = tbwjTempPath(filePath);

                        zbwjStruct.Lasttime = ToolsUtils.getTimeStr();
                        zbwjStruct.Filepath = filePath;
                        // The display file name becomes the entry Name rather than a picked file's
                        // name.
                        zbwjStruct.Filename = zbwjStruct.Name;
                        zbwjStruct.Qztime = "";
                        zbwjStruct.Filesize = Math.Round(new FileInfo(local_path).Length / 1024.0f / 1024.0f, 2).ToString();
                        TbwjUtils.updateZbwjStruct(zbwjStruct);
                    }
                }
                // Success is reported whether the dialog returned OK or was cancelled.
                retMsg.Msg_OK();
            }
            catch (Exception e)
            {
                retMsg.Errcode = "10001";
                retMsg.Data = e.ToString();
                retMsg.Msg_ERR("文件已损坏,打开异常");
            }
            return ToolsUtils.toJson(retMsg);
        }

        public String jsViewHtml(String url)
        {
            RetMsgBean retMsg = RetMsgBean.init();
            try
            {
                if (ToolsUtils.isBlank(url))
                {
                    retMsg.Msg_ERR("参数错误");
                    return JsonConvert.SerializeObject(retMsg);
                }
                // A second, non-modal MainWindow shows the page; closeTip false keeps its closing
                // from logging out or deleting temp folders.
                MainWindow win = new MainWindow();
                win.init(url, false);
                win.Show();
                retMsg.Msg_OK();
            }
            catch (Exception e)
            {
                retMsg.Errcode = "10001";
                retMsg.Data = e.ToString();
                retMsg.Msg_ERR("访问html异常");
            }
            return ToolsUtils.toJson(retMsg);
        }

        //签章
        public String jsSignPdf(String structid)
        {
            RetMsgBean retMsg = RetMsgBean.init();
            try
            {
                ZbwjStruct zbwjStruct = TbwjUtils.getZbwjStructById(structid);
                if (zbwjStruct == null)
                {
                    retMsg.Msg_ERR("参数错误");
                    return ToolsUtils.toJson(retMsg);
                }
                using (SignWindow win = new SignWindow())
                {
                    win.init(zbwjStruct);
                    if (win.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        // The sign window's retBean becomes the result; only Stat 1 stamps the
                        // entry, and the two getTimeStr calls may differ slightly.
                        retMsg = win.retBean;
                        if (retMsg.Stat == 1)
                        {
                            zbwjStruct.Qztime = ToolsUtils.getTimeStr();
                            zbwjStruct.Lasttime = ToolsUtils.getTimeStr();
                            TbwjUtils.updateZbwjStruct(zbwjStruct);
                        }
                    }
                    else {
                        retMsg.Msg_ERR("用户取消操作");
                        retMsg.Errcode = "10000";
                    }
                }
            }
            catch (Exception e)
            {
                retMsg.Errcode = "10001";
                retMsg.Data = e.ToString();
                retMsg.Msg_ERR("文件已损坏,打开异常");
            }
            return ToolsUtils.toJson(retMsg);
        }

        //读取数据 filePath 文件路径
        public String jsReadData(String filePath)
        {
            RetMsgBean retMsg = RetMsgBean.init();
            try
            {
                if (ToolsUtils.isBlank(filePath))
                {
                    retMsg.Msg_ERR("参数错误");
                    return ToolsUtils.toJson(retMsg);
                }
                // TbwjUtils.dataPath maps the page-supplied path to the file that is read; a
                // missing file returns an error without Errcode.
                String realPath = TbwjUtils.dataPath(filePath);
                if (!FileUtils.exists(realPath))
                {
                    retMsg.Msg_ERR("文件不存在");
                    return ToolsUtils.toJson(retMsg);
                }
                String source = FileUtils.read(realPath);

                retMsg.Msg_OK();
                retMsg.Data = source;
            }
            catch (Exception e)
            {
                retMsg.Errcode = "20001";
                retMsg.Data = e.ToString();
                retMsg.Msg_ERR("读取数据异常");
            }
            return ToolsUtils.toJson(retMsg);
        }

        //读取 数据文件 data_info data_struct data_psgz data_encrypt
        public String jsDataTbwj(String fileType)
        {
            RetMsgBean retMsg = RetMsgBean.init();
            try
            {
                if (ToolsUtils.isBlank(fileType))
                {
                    retMsg.Msg_ERR("参数错误");
                    return ToolsUtils.toJson(retMsg);
                }
                // Only the four listed names map to a path; any other value leaves dataPath null
                // and returns the parameter error.
                string dataPath = null;
                if (fileType == "data_info")
                {
                    dataPath = TbwjUtils.dataInfoPath();
                }
                else if (fileType == "data_struct")
                {
                    dataPath = TbwjUtils.dataStructPath();
                }
                else if (fileType == "data_psgz")
                {
                    dataPath = TbwjUtils.dataPsgzPath();
                }
                else if (fileType == "data_encrypt")
                {
                    dataPath = TbwjUtils.dataEncryptPath();
                }

                if (ToolsUtils.isBlank(dataPath))
                {
                    retMsg.Msg_ERR("参数错误");
                    return ToolsUtils.toJson(retMsg);
                }
                string source = FileUtils.read(dataPath);
                retMsg.Msg_OK();
                retMsg.Data = source;
            }
            catch (Exception e)
            {
                retMsg.Errcode = "20001";
                retMsg.Data = e.ToString();
                retMsg.Msg_ERR("读取数据异常");
            }
            return ToolsUtils.toJson(retMsg);
        }

        public String jsDecryptTbwjTest()
        {
            // Injects a script element that defines the global IxrabexPdfUrl with a fixed value,
            // then returns a bean holding fixed literal strings; none of this reads archive state.
            String url = "abc";
            String script = "var IxrabexPdfUrl='" + url + "';";
            HtmlElement element = webBrowser1.Document.CreateElement("script");
            element.SetAttribute("type", "text/javascript");
            element.SetAttribute("text", script);
            webBrowser1.Document.Body.AppendChild(element);
            webBrowser1.Document.InvokeScript(script);
            RetMsgBean retMsg = RetMsgBean.init();
            retMsg.Msg_OK();
            retMsg.Add("url", "url");
            retMsg.Add("pdfurl", "pdfUrl");
            retMsg.Add("pdfbase64", "pdfbase64");
            retMsg.Add("extradata", "extradata");
            return ToolsUtils.toJson(retMsg);
        }

        /**
        * 加密本地投标文件
        **/
        public String jsEncryptTbwj()
        {
            RetMsgBean retMsg = RetMsgBean.init();
            try
            {
                // The check result is returned unchanged when Stat is 0; on a cancelled dialog the
                // same bean is reused and set to the cancel error.
                retMsg = TbwjUtils.verifyTbwj();
                if (retMsg.Stat == 0)
                {
                    return ToolsUtils.toJson(retMsg);
                }
                //加密界面 1 加密 2解密  
                using (EncryptWindow dialog = new EncryptWindow(1))
                {
                    if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        retMsg = dialog.retBean;
                    }
                    else {
                        retMsg.Msg_ERR("用户取消操作");
                        retMsg.Errcode = "10000";
                    }
                }

            }
            catch (Exception e) {
                retMsg.Errcode = "10001";
                retMsg.Data = e.ToString();
                retMsg.Msg_ERR("文件加密异常");
            }
            return ToolsUtils.toJson(retMsg);
        }

        /**
         * 解密本地投标文件
         **/
        public String jsDecryptTbwj()
        {
            RetMsgBean retMsg = RetMsgBean.init();
            try {
                //加密界面 1 加密 2解密  
                using (EncryptWindow dialog = new EncryptWindow(2))
                {
                    if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        retMsg = dialog.retBean;
                    }
                    else {
                        retMsg.Msg_ERR("用户取消操作");
                        retMsg.Errcode = "10000";
                    }
                }
            }
            catch (Exception e) {
                retMsg.Errcode = "10001";
                retMsg.Data = e.ToString();
                retMsg.Msg_ERR("文件解密异常");
            }
            return ToolsUtils.toJson(retMsg);
        }



        //评审准备阶段，提交投标文件至服务端 
        public String jsTbwjPsnrdy(String psgzid, String tbwjzj)
        {
            RetMsgBean retMsg = RetMsgBean.init();
            try
            {
                if (ToolsUtils.isBlank(psgzid) || ToolsUtils.isBlank(tbwjzj))
                {
                    retMsg.Msg_ERR("参数错误");
                    return ToolsUtils.toJson(retMsg);
                }
                List<ZbwjPsgzTbwjzj> jsonBeans = new List<ZbwjPsgzTbwjzj>();
                // tbwjzj is parsed with LitJson as a list of objects, each read for id and
                // pagenumber; e.g. [{"id":"a1","pagenumber":"3"}] gives one bean with Id a1 and
                // Pagenumber 3.
                JsonData json = JsonMapper.ToObject(tbwjzj);
                foreach (JsonData jd in json)
                {
                    ZbwjPsgzTbwjzj jsonBean = new ZbwjPsgzTbwjzj();
                    jsonBean.Id = jd["id"].ToString();
                    jsonBean.Pagenumber = jd["pagenumber"].ToString();
                    jsonBeans.Add(jsonBean);
                }
                // An empty array is rejected before TbwjUtils.updateZbwjPsgz is called.
                if (jsonBeans.Count == 0)
                {
                    retMsg.Msg_ERR("参数错误,未解析到数据");
                    return ToolsUtils.toJson(retMsg);
                }
                //评审准备阶段，提交投标文件至服务端
                TbwjUtils.updateZbwjPsgz(psgzid, jsonBeans);
                retMsg.Msg_OK();
            }
            catch (Exception e) {
                retMsg.Errcode = "10001";
                retMsg.Data = e.ToString();
                retMsg.Msg_ERR("");
            }
            return ToolsUtils.toJson(retMsg);
        }

        //最近打开文件
        public String jsRecentlyFiles()
        {
            RetMsgBean retMsg = RetMsgBean.init();
            try
            {
                List<FileBean> fileBeans = FileUtils.recentlyFiles();
                retMsg.Add("files", fileBeans);
                String directOpen = "";
                // OpenDirectFilePath is cleared after reading, so only the first call after it is
                // set returns it; later calls return an empty filepath.
                if (ToolsUtils.isNotBlank(SysUtils.OpenDirectFilePath))
                {
                    directOpen = SysUtils.OpenDirectFilePath;
                    SysUtils.OpenDirectFilePath = null;
                }
                retMsg.Add("filepath", directOpen);
                retMsg.Msg_OK();
            }
            catch (Exception e)
            {
                retMsg.Errcode = "10001";
                retMsg.Data = e.ToString();
                retMsg.Msg_ERR("");
            }
            return ToolsUtils.toJson(retMsg);
        }

        public void jsCallMax()
        {
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
        }

        /// <summary>
        /// Sizes are in pixels and applied directly; Show makes the form visible if it was hidden.
        /// </summary>
        public void jsCallSize(int width, int height)
        {
            this.Width = width;
            this.Height = height;
            this.Show();
        }

        public void jsCallBorder(int stat)
        {
            // 0 removes the border; any other value gives a sizable border.
            if (stat == 0)
            {
                this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            }
            else {
                this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
            }
            this.Show();
        }

        /// <summary>
        /// Handler for button1, which InitializeComponent creates hidden; it shows the mainboard
        /// serial and the readTbInfo result for a fixed local file.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
           String mainBoard = MachineUtils.getMainBoard(false);
           ToolsUtils.showDebugWindow("主板序列号", mainBoard);

           String uri = "C:\\Users\\Administrator\\Desktop\\未联调不可上传0508\\控制价-不可上传-广联达其他.yckzj";
           String readTbInfo = XsdUtils.readTbInfo(uri);
           ToolsUtils.showError(readTbInfo);
            ToolsUtils.showDebugWindow("软件提供商", readTbInfo);
        }

        /// <summary>
        /// Resolves a path relative to the open archive's tbwj_temp folder; needs TempFullPath set,
        /// otherwise Path.Combine throws on the null. ensureInside rejects results outside that
        /// folder.
        /// </summary>
        private static String tbwjTempPath(String relative)
        {
            return ensureInside(Path.Combine(SysUtils.TempFullPath, "tbwj_temp"), Path.Combine(SysUtils.TempFullPath, "tbwj_temp\\" + relative));
        }

        private static String ensureInside(String baseDir, String path)
        {
            // Both paths are made absolute and stripped of trailing separators, then compared
            // ignoring case, as Windows paths are matched.
            char[] seps = new char[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };
            String root = Path.GetFullPath(baseDir).TrimEnd(seps);
            String full = Path.GetFullPath(path).TrimEnd(seps);
            // Appending a separator to root stops a sibling such as tbwj_temp2\a from passing as
            // inside tbwj_temp. Example: root C:\t\tbwj_temp and path C:\t\tbwj_temp\..\x resolve
            // to C:\t\x, which fails and throws.
            if (!full.Equals(root, StringComparison.OrdinalIgnoreCase)
                && !full.StartsWith(root + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
            {
                throw new IOException("文件路径无效:" + path);
            }
            // The original, unnormalized path is returned, not the resolved full path.
            return path;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The browser fills the client area, the form opens maximized and centered, and
        /// FormClosing, Load and Shown are wired here; button1 sits on top but stays invisible.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainWindow));
            this.webBrowser1 = new System.Windows.Forms.WebBrowser();
            this.button1 = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // webBrowser1
            // 
            this.webBrowser1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.webBrowser1.Location = new System.Drawing.Point(0, 0);
            this.webBrowser1.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.webBrowser1.MinimumSize = new System.Drawing.Size(30, 32);
            this.webBrowser1.Name = "webBrowser1";
            this.webBrowser1.Size = new System.Drawing.Size(1458, 1045);
            this.webBrowser1.TabIndex = 0;
            this.webBrowser1.DocumentCompleted += new System.Windows.Forms.WebBrowserDocumentCompletedEventHandler(this.webBrowser1_DocumentCompleted);
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(60, 43);
            this.button1.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(112, 37);
            this.button1.TabIndex = 1;
            this.button1.Text = "button1";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Visible = false;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // MainWindow
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(12F, 24F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1458, 1045);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.webBrowser1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.Name = "MainWindow";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "投标工具";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainWindow_FormClosing);
            this.Load += new System.EventHandler(this.MainWindow_Load);
            this.Shown += new System.EventHandler(this.MainWindow_Shown);
            this.ResumeLayout(false);
        }
    }
}

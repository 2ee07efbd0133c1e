/*
 * The hosted page calls jsReadHtml to load the chapter and jsSaveHtml to store the edit. Both
 * answer with a RetMsgBean serialised by ToolsUtils.toJson, which on failure carries an error code
 * and the exception text. init must come before either call, since both read zbwjStruct.
 * SysUtils.TempFullPath must point at the open bid, because every path is built from it.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using JalvoFen.ixrabex.ztb.bean;
using JalvoFen.ixrabex.ztb.utils;

namespace JalvoFen.ixrabex.ztb.window
{
    /// <summary>
    /// Edits a chapter's HTML (its Path under tbwj_temp). Saving writes it back and renders it to
    /// Id\tbwj.pdf, then the dialog closes with OK.
    /// </summary>
    [ComVisible(true)]
    public class HtmlEditWindow : PageWindow
    {
        private ZbwjStruct zbwjStruct;

        public HtmlEditWindow() : base("html_edit.html", "编辑")
        {
        }

        public void init(ZbwjStruct zbwjStruct)
        {
            this.zbwjStruct = zbwjStruct;
        }

        /// <summary>
        /// relative is appended as text after tbwj_temp\. For example, Id c1 gives
        /// TempFullPath\tbwj_temp\c1.
        /// </summary>
        private String chapterPath(String relative)
        {
            return Path.Combine(SysUtils.TempFullPath, @"tbwj_temp\" + relative);
        }

        public String jsReadHtml()
        {
            RetMsgBean retMsg = RetMsgBean.init();
            try
            {
                String htmlPath = chapterPath(zbwjStruct.Path);
                retMsg.Msg_OK();
                // A chapter that has no HTML file yet opens with an empty editor instead of an
                // error.
                retMsg.Data = FileUtils.exists(htmlPath) ? FileUtils.read(htmlPath) : "";
                retMsg.Add("name", zbwjStruct.Name);
            }
            catch (Exception e)
            {
                retMsg.Errcode = "20001";
                retMsg.Data = e.ToString();
                retMsg.Msg_ERR("读取数据异常");
            }
            return ToolsUtils.toJson(retMsg);
        }

        public String jsSaveHtml(String html)
        {
            RetMsgBean retMsg = RetMsgBean.init();
            try
            {
                // The HTML is written first, so it is kept even if creating the folder or
                // rendering the PDF throws. In that case the reply is an error although the HTML
                // on disk has already changed.
                FileUtils.write(chapterPath(zbwjStruct.Path), html);
                FileUtils.createDir(chapterPath(zbwjStruct.Id));
                // The PDF always goes to Id\tbwj.pdf, whatever Filepath holds at this point.
                ToolsUtils.toPdf(chapterPath(zbwjStruct.Id + "\\tbwj.pdf"), html);
                retMsg.Msg_OK("保存成功");
                // Setting DialogResult closes a form shown as a dialog, so the editor closes only
                // after a save that worked; a failed save leaves it open for another try.
                this.DialogResult = DialogResult.OK;
            }
            catch (Exception e)
            {
                retMsg.Errcode = "10001";
                retMsg.Data = e.ToString();
                retMsg.Msg_ERR("文件保存失败");
            }
            return ToolsUtils.toJson(retMsg);
        }
    }
}

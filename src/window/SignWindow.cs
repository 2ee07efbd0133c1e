/*
 * init must set the chapter before the page calls jsInitParam. That call refuses until the chapter
 * has an imported file, and otherwise sends the PDF together with SysUtils.SignType and BjcaAppId.
 * The page's answer arrives in jsCallFinish, where only stat 1 writes the returned bytes over the
 * same file before the result goes on to the PageWindow handling.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using JalvoFen.ixrabex.ztb.bean;
using JalvoFen.ixrabex.ztb.utils;

namespace JalvoFen.ixrabex.ztb.window
{
    /// <summary>
    /// The page signs the chapter's PDF with the signing device and hands back the signed PDF
    /// (base64) with jsCallFinish; on success it replaces the chapter file.
    /// </summary>
    [ComVisible(true)]
    public class SignWindow : PageWindow
    {
        private ZbwjStruct zbwjStruct;

        public SignWindow() : base("page_sign.html", "签章")
        {
        }

        public void init(ZbwjStruct zbwjStruct)
        {
            this.zbwjStruct = zbwjStruct;
        }

        private String pdfPath()
        {
            return Path.Combine(SysUtils.TempFullPath, @"tbwj_temp\" + zbwjStruct.Filepath);
        }

        public String jsInitParam()
        {
            RetMsgBean retMsg = RetMsgBean.init();
            // The file must be both recorded and still present; either lack gives only the 文件尚未导入
            // error.
            if (ToolsUtils.isBlank(zbwjStruct.Filepath) || !FileUtils.exists(pdfPath()))
            {
                retMsg.Msg_ERR("文件尚未导入");
                return ToolsUtils.toJson(retMsg);
            }
            retMsg.Msg_OK();
            retMsg.Add("name", zbwjStruct.Name);
            // The whole PDF is read into memory, and base64 makes it a third larger: a 3 MB file
            // becomes 4 MB of text for the page.
            retMsg.Add("pdfbase64", Convert.ToBase64String(File.ReadAllBytes(pdfPath())));
            retMsg.Add("extradata", SysUtils.SignType);
            retMsg.Add("bjcaappid", SysUtils.BjcaAppId);
            return ToolsUtils.toJson(retMsg);
        }

        public override void jsCallFinish(int stat, String errcode, String msg, String data)
        {
            try
            {
                if (stat == 1)
                {
                    // A bad base64 string throws before anything is written, so the chapter file
                    // stays as it was.
                    File.WriteAllBytes(pdfPath(), Convert.FromBase64String(data));
                }
                // The signed data is not passed on, so only the status, code and message reach the
                // base handler.
                base.jsCallFinish(stat, errcode, msg, null);
            }
            catch (Exception e)
            {
                // A decoding or writing failure is reported as stat 0 with code 10001 and the
                // exception text instead of the page's own result.
                base.jsCallFinish(0, "10001", "签章文件保存失败", e.ToString());
            }
        }
    }
}

using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;

namespace JalvoFen.ixrabex.ztb.window
{
    /// <summary>
    /// The page reads the bidder's certificate from the key and hands it back (base64) with
    /// jsCallFinish; the answer is ok only when the certificate's owner is tbr.
    /// </summary>
    [ComVisible(true)]
    public class CertInfoWindow : PageWindow
    {
        private String tbr;

        public CertInfoWindow(String tbr) : base("page_cert.html", "证书")
        {
            this.tbr = tbr;
        }

        public override void jsCallFinish(int stat, String errcode, String msg, String data)
        {
            try
            {
                if (stat == 1)
                {
                    String owner = new X509Certificate2(Convert.FromBase64String(data)).GetNameInfo(X509NameType.SimpleName, false);
                    if (owner != tbr)
                    {
                        stat = 0;
                        msg = "证书持有人(" + owner + ")与投标人(" + tbr + ")不一致";
                    }
                }
                base.jsCallFinish(stat, errcode, msg, data);
            }
            catch (Exception e)
            {
                base.jsCallFinish(0, "10001", "证书读取失败", e.ToString());
            }
        }
    }
}

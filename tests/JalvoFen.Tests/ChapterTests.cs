/*
 * Exercises the main window's chapter actions: importing PDFs and price XML, editing HTML,
 * signing, exporting and opening a second view. Each test opens a bid built by Bid. Before calling
 * the js method that starts an action, it queues with Ui.File the path the next dialog returns and
 * with Ui.When what the child window does. Results are checked both in the JSON reply and in
 * data_struct.xml or the temp folder on disk.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml.Linq;
using JalvoFen.ixrabex.ztb.utils;
using JalvoFen.ixrabex.ztb.window;
using Newtonsoft.Json.Linq;
using Xunit;

namespace JalvoFen.Tests
{
    public class ChapterTests
    {
        // A self-signed certificate whose owner (CN) is 某某公司.
        const string Cert = "MIIBhTCCASugAwIBAgIUTpJdmBTcGZKzqCOa+WP4tKMGU6cwCgYIKoZIzj0EAwIwFzEVMBMGA1UEAwwM5p+Q5p+Q5YWs5Y+4MCAXDTI2MTIxNDE4MzYzOVoYDzIxMjYxMTIwMTgzNjM5WjAXMRUwEwYDVQQDDAzmn5Dmn5Dlhazlj7gwWTATBgcqhkjOPQIBBggqhkjOPQMBBwNCAARphjwZlrfs7RLVfB1+eP2RWVL7mKXmTTAKqNx8jJF2PzBvaQLTo3iSzHtmHUKEemPLzAPhM1fA2p9M8S2H6OcYo1MwUTAdBgNVHQ4EFgQUEHgszVaxtPGPbdm+IOkmfO48t6UwHwYDVR0jBBgwFoAUEHgszVaxtPGPbdm+IOkmfO48t6UwDwYDVR0TAQH/BAUwAwEB/zAKBggqhkjOPQQDAgNIADBFAiEAnKLlf6wOvR6NgL6Lwzq1KsjWWqbPWfDD4s0ZX4HoxUICICxyOCFpuN4/YGfyEDtsEX7+nWT4FFpzkWmKimSVx+7p";

        /// <summary>
        /// Reads a chapter straight from the saved data_struct.xml, so checks see what reached the
        /// disk and not the in-memory list. First throws when no struct has the id.
        /// </summary>
        static XElement Chapter(string id)
        {
            return XDocument.Load(TbwjUtils.dataStructPath()).Root.Elements("struct").First(s => (string)s.Element("id") == id);
        }

        /// <summary>
        /// Ui.File queues the path that the import's open dialog hands back.
        /// </summary>
        static JObject Import(string id, string file)
        {
            return Ui.Js(w => { Ui.File(file); return w.jsImputTbwj(id); });
        }

        [Fact]
        public void AnImportedPdfIsRecordedUnsignedAndOneOverTheSizeLimitIsRefused()
        {
            Ui.Js(w => w.jsOpenTbwjFast(Bid.Make(complete: true)));
            string dir = Bid.Dir("import"), pdf = Bid.Write(dir, "技术标新.pdf", "%PDF-1.4 新技术标");
            Assert.Equal(1, (int)Import("c2", pdf)["stat"]);
            XElement c2 = Chapter("c2");
            Assert.Equal("c2\\tbwj.pdf", (string)c2.Element("filepath"));
            Assert.Equal("技术标新.pdf", (string)c2.Element("filename"));
            // The import records the file name, a filesize of 0 and an empty qztime, so the
            // chapter stands as unsigned.
            Assert.Equal("0", (string)c2.Element("filesize"));
            Assert.Equal("", (string)c2.Element("qztime"));
            Assert.Equal(File.ReadAllText(pdf), File.ReadAllText(Ui.Temp("c2/tbwj.pdf")));

            string big = Path.Combine(dir, "big.pdf");
            // A file of 2 × 1024 × 1024 zero bytes must be refused with a message that starts
            // 超出总大小限制.
            File.WriteAllBytes(big, new byte[2 * 1024 * 1024]);
            Assert.StartsWith("超出总大小限制", (string)Import("c2", big)["msg"]);
        }

        [Fact]
        public void APriceFileMustMatchTheSchemaTheProviderAndTheBiddersCertificate()
        {
            Ui.Js(w => w.jsOpenTbwjFast(Bid.Make(maxsize: "50")));
            string dir = Bid.Dir("price");
            // Without the 投标人 attribute the file fails the check with 20000, and the message names
            // that attribute.
            JObject invalid = Import("c3", Bid.Write(dir, "bad.xml", "<报价 软件提供商='示例计价软件'/>"));
            Assert.Equal("20000", (string)invalid["errcode"]);
            Assert.Contains("投标人", (string)invalid["msg"]);
            // A well-formed file from a provider other than 示例计价软件 fails with 文件校验失败.
            Assert.Equal("文件校验失败.", (string)Import("c3", Bid.Write(dir, "other.xml", "<报价 软件提供商='其他软件' 投标人='某某公司'/>"))["msg"]);

            Func<string, JObject> withCertificate = bidder => Ui.Js(w =>
            {
                Ui.File(Bid.Write(dir, bidder + ".xml", "<报价 软件提供商='示例计价软件' 投标人='" + bidder + "'/>"));
                // The certificate window answers with Cert, whose owner is 某某公司, so only the file
                // whose 投标人 matches that owner is accepted.
                Ui.When<CertInfoWindow>(win => win.jsCallFinish(1, "", "读取成功", Cert));
                return w.jsImputTbwj("c3");
            });
            Assert.Equal(0, (int)withCertificate("另一公司")["stat"]);
            Assert.Equal(1, (int)withCertificate("某某公司")["stat"]);
            Assert.Equal("c3\\tbwj.pdf", (string)Chapter("c3").Element("filepath"));
        }

        [Fact]
        public void EditedHtmlIsSavedAndRenderedToTheChaptersPdfThenSigned()
        {
            Ui.Js(w => w.jsOpenTbwjFast(Bid.Make()));
            string read = null;
            JObject edit = Ui.Js(w =>
            {
                // The editor first reads the current chapter, whose reply is kept in read, and
                // then saves new HTML, which also closes it.
                Ui.When<HtmlEditWindow>(win => { read = win.jsReadHtml(); win.jsSaveHtml("<p>新的商务标</p>"); });
                return w.jsEditHtml("c1");
            });
            Assert.Equal(1, (int)edit["stat"]);
            Assert.Contains("商务标正文", read);
            Assert.Equal("<p>新的商务标</p>", File.ReadAllText(Ui.Temp("c1/index.html")));
            Assert.Equal("c1\\tbwj.pdf", (string)Chapter("c1").Element("filepath"));
            string pdf = File.ReadAllText(Ui.Temp("c1/tbwj.pdf"));
            Assert.StartsWith("%PDF-", pdf);
            // The PDF stores text as big-endian UTF-16 hex, so the check looks for the hex form of
            // the new text rather than the text itself.
            Assert.Contains(BitConverter.ToString(Encoding.BigEndianUnicode.GetBytes("新的商务标")).Replace("-", ""), pdf);

            byte[] signed = Encoding.ASCII.GetBytes("%PDF-1.4 signed");
            string handed = null;
            JObject sign = Ui.Js(w =>
            {
                Ui.When<SignWindow>(win =>
                {
                    // handed keeps the PDF that the signing page was given, to compare below with
                    // the rendered file.
                    handed = (string)JObject.Parse(win.jsInitParam())["pdfbase64"];
                    win.jsCallFinish(1, "", "签章成功", Convert.ToBase64String(signed));
                });
                return w.jsSignPdf("c1");
            });
            Assert.Equal(pdf, Encoding.ASCII.GetString(Convert.FromBase64String(handed)));
            Assert.Equal(1, (int)sign["stat"]);
            Assert.Equal(signed, File.ReadAllBytes(Ui.Temp("c1/tbwj.pdf")));
            // A successful signature both replaces the file with the returned bytes and sets
            // qztime.
            Assert.NotEqual("", (string)Chapter("c1").Element("qztime"));
        }

        [Fact]
        public void ExportsWriteFilesNamedAfterTheChapters()
        {
            Ui.Js(w => w.jsOpenTbwjFast(Bid.Make(complete: true)));
            string dir = Bid.Dir("export");
            // Ui.File supplies the target: a file path for a single export and a folder for each
            // of the others.
            Assert.Equal(1, (int)Ui.Js(w => { Ui.File(Path.Combine(dir, "one.pdf")); return w.jsExportSingle("c2"); })["stat"]);
            Assert.Equal("%PDF-1.4 技术标", File.ReadAllText(Path.Combine(dir, "one.pdf")));
            Assert.Equal(1, (int)Ui.Js(w => { Ui.File(Path.Combine(dir, "all")); return w.jsExportAllFiles(); })["stat"]);
            // Exported files are named after the chapters, so the three chapters give 商务标.pdf,
            // 技术标.pdf and 投标报价.pdf; the order is ignored.
            Assert.Equal(new[] { "商务标.pdf", "技术标.pdf", "投标报价.pdf" }.OrderBy(n => n), Directory.GetFiles(Path.Combine(dir, "all")).Select(Path.GetFileName).OrderBy(n => n));
            Assert.Equal(1, (int)Ui.Js(w => { Ui.File(Path.Combine(dir, "html")); return w.jsExportTbwj(); })["stat"]);
            Assert.True(File.Exists(Path.Combine(dir, "html", "商务标.html")));
            Assert.Equal(1, (int)Ui.Js(w => { Ui.File(Path.Combine(dir, "zbwj")); return w.jsExportZbwj("zbwj"); })["stat"]);
            Assert.True(File.Exists(Path.Combine(dir, "zbwj", "招标文件.pdf")));
            // jsExportZbwj with other is refused with 文件不存在,无法导出, while zbwj writes 招标文件.pdf.
            Assert.Equal("文件不存在,无法导出", (string)Ui.Js(w => w.jsExportZbwj("other"))["msg"]);
        }

        [Fact]
        public void AViewedPageOpensInASecondWindowThatClosesWithoutLoggingOut()
        {
            // jsViewHtml opens a second MainWindow. Closing that one must dispose it, so reading
            // Handle then throws, while the first window stays undisposed.
            Assert.Equal(1, (int)Ui.Js(w => w.jsViewHtml("runtime.html"))["stat"]);
            Ui.Run(w =>
            {
                MainWindow view = Application.OpenForms.OfType<MainWindow>().First(f => f != w);
                view.Close();
                return Assert.Throws<ObjectDisposedException>(() => view.Handle);
            });
            Assert.False(Ui.Main.IsDisposed);
        }
    }
}

/*
 * Drives bid encryption and decryption end to end through the main window and its encryption page.
 * ThroughPage arranges a page handler before running the main window's job. That handler answers
 * the file dialog, runs the page call and passes its JSON reply into jsCallFinish. The first test
 * encrypts a complete bid and checks that Key is absent from the outer archive. It then shows a
 * wrong key refused and the right key opening a viewer whose data and export are checked. The
 * second test asks to encrypt an incomplete bid without arranging any page handler.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows.Forms;
using JalvoFen.ixrabex.ztb.utils;
using JalvoFen.ixrabex.ztb.window;
using Newtonsoft.Json.Linq;
using XTXAppCOMLib;
using Xunit;

namespace JalvoFen.Tests
{
    public class EncryptTests
    {
        /// <summary>
        /// Key entered on the encryption page; decryption later succeeds only with exactly this
        /// string.
        /// </summary>
        const string Key = "certificate-key-1";

        // Runs the main window's job; its encryption page answers the file dialog with file, calls
        // step and hands the reply back, as page_encrypt.html and page_decrypt.html do.
        static JObject ThroughPage(Func<MainWindow, string> job, string file, Func<EncryptWindow, string> step)
        {
            return Ui.Js(w =>
            {
                Ui.When<EncryptWindow>(win =>
                {
                    Ui.File(file);
                    // The page's reply is split into stat, errcode, msg and data, which are the
                    // four parameters jsCallFinish takes, with stat cast to int.
                    JObject reply = JObject.Parse(step(win));
                    win.jsCallFinish((int)reply["stat"], (string)reply["errcode"], (string)reply["msg"], (string)reply["data"]);
                });
                return job(w);
            });
        }

        [Fact]
        public void AnEncryptedBidDecryptsWithItsKeyIntoTheViewer()
        {
            string dir = Bid.Dir("encrypt");
            // Only complete: true differs from the second test, which is refused with the same
            // page readiness call.
            Ui.Js(w => w.jsOpenTbwjFast(Bid.Make(complete: true)));
            Ui.Js(w => w.jsTbwjPsnrdy("g1", "[{\"id\":\"c1\",\"pagenumber\":\"3\"}]"));
            Assert.Equal("加密成功", (string)ThroughPage(w => w.jsEncryptTbwj(), Path.Combine(dir, "bid"), win => win.jsEncryptTbwj(Key))["msg"]);
            // The structure file is read now so that the viewer's data_struct can later be
            // compared with it.
            string structXml = File.ReadAllText(TbwjUtils.dataStructPath()), encrypted = Path.Combine(dir, "bid" + SysUtils.JmExtension);
            // The outer layer's key is the program's own: the user's key is not inside.
            string outer = Path.Combine(dir, "outer.zip");
            Assert.True(new XTXApp().SOF_SymDecryptFile(SysUtils.Ka, encrypted, outer));
            using (ZipArchive zip = ZipFile.OpenRead(outer))
            {
                // Every archive entry is read whole as text, and none may contain Key.
                Assert.DoesNotContain(zip.Entries, e => new StreamReader(e.Open()).ReadToEnd().Contains(Key));
            }

            // A wrong key must be refused by message on the same encrypted file before the right
            // key is tried.
            Assert.Equal("与加密证书不一致", (string)ThroughPage(w => w.jsDecryptTbwj(), encrypted, win => win.jsDecryptTbwj("another-key"))["msg"]);
            Assert.Equal(1, (int)ThroughPage(w => w.jsDecryptTbwj(), encrypted, win => win.jsDecryptTbwj(Key))["stat"]);
            JObject data = null, export = null;
            Ui.Run(w =>
            {
                // Last picks the viewer that the successful decryption just opened.
                TbwjJmViewWindow view = Application.OpenForms.OfType<TbwjJmViewWindow>().Last();
                data = JObject.Parse(view.jsDataTbwj("data_struct"));
                // The dialog answer is set before jsExportSingle so that section c2 is saved into
                // dir.
                Ui.File(Path.Combine(dir, "c2.pdf"));
                export = JObject.Parse(view.jsExportSingle("c2"));
                // Closing the viewer keeps later tests from finding it among the open forms.
                view.Close();
                return 0;
            });
            Assert.Equal(structXml, (string)data["data"]);
            Assert.Equal(1, (int)export["stat"]);
            Assert.Equal("%PDF-1.4 技术标", File.ReadAllText(Path.Combine(dir, "c2.pdf")));
        }

        [Fact]
        public void AnIncompleteBidIsNotEncrypted()
        {
            Ui.Js(w => w.jsOpenTbwjFast(Bid.Make()));
            Ui.Js(w => w.jsTbwjPsnrdy("g1", "[{\"id\":\"c1\",\"pagenumber\":\"3\"}]"));
            Assert.Equal("商务标 尚未导入或编辑", (string)Ui.Js(w => w.jsEncryptTbwj())["msg"]);
        }
    }
}

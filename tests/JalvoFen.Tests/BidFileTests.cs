/*
 * Drives the main window through Ui and builds bid files with Bid. The tests then check opening,
 * verifying, saving, reopening and closing, plus the zip helpers, against the files left on disk.
 * Every test works on the shared SysUtils state, so each assertion is about whichever bid the last
 * jsOpenTbwjFast opened. Replies are parsed JSON, with stat 1 for success and errcode and msg on
 * failure.
 */
using System.IO;
using System.IO.Compression;
using System.Linq;
using JalvoFen.ixrabex.ztb.utils;
using Newtonsoft.Json.Linq;
using Xunit;

namespace JalvoFen.Tests
{
    public class BidFileTests
    {
        [Fact]
        public void PageNumbersSetAndSavedShowOnReopeningWithOneSaveRecord()
        {
            string file = Bid.Make(complete: true);
            Assert.Equal(1, (int)Ui.Open(file)["stat"]);
            // Even a complete bid fails verification until its evaluation item has a page number;
            // the expected message names the 商务评审 item and the missing page number.
            Assert.Equal("评审内容对应->商务评审,未设置页码", Ui.Run(w => TbwjUtils.verifyTbwj()).Msg);
            // jsTbwjPsnrdy takes g1 and a JSON array of id and pagenumber pairs. Giving c1 page 7
            // is enough for verification to pass.
            Assert.Equal(1, (int)Ui.Js(w => w.jsTbwjPsnrdy("g1", "[{\"id\":\"c1\",\"pagenumber\":\"7\"}]"))["stat"]);
            Assert.Equal(1, Ui.Run(w => TbwjUtils.verifyTbwj()).Stat);
            Assert.Equal(1, (int)Ui.Js(w => w.jsSaveTbwj())["stat"]);

            // Reopening the same path reads the saved archive back, so the page number found below
            // must come from the file and not from memory.
            Assert.Equal(1, (int)Ui.Js(w => w.jsOpenTbwjFast(file))["stat"]);
            Assert.Contains("<pagenumber>7</pagenumber>", (string)Ui.Js(w => w.jsDataTbwj("data_psgz"))["data"]);
            JArray saves = JArray.Parse((string)Ui.Js(w => w.jsReadData("\\tbwj_temp\\save_list.json"))["data"]);
            // One save leaves exactly one save record, holding this machine's CPU code and the
            // loopback address.
            Assert.Single(saves);
            Assert.Equal(MachineUtils.getCPUSerialNumber(false), (string)saves[0]["cpuid"]);
            Assert.Equal("127.0.0.1", (string)saves[0]["networkip"]);
        }

        [Fact]
        public void MissingOrBrokenFilesAndBadArgumentsAreRefused()
        {
            string file = Bid.Make();
            Ui.Js(w => w.jsOpenTbwjFast(file));
            File.Delete(file);
            // A path that has been deleted is refused with 10000 and dropped from the recent list.
            Assert.Equal("10000", (string)Ui.Js(w => w.jsOpenTbwjFast(file))["errcode"]);
            Assert.DoesNotContain(FileUtils.recentlyFiles(), f => f.Path == file);
            string broken = Bid.Write(Bid.Dir("broken"), "broken.tbwj", "not a zip");
            // A file that exists but is not a zip gets past that check and fails with 10001
            // instead.
            Assert.Equal("10001", (string)Ui.Js(w => w.jsOpenTbwjFast(broken))["errcode"]);
            // A bid that fails while it is read leaves no file open: saving does not write over the
            // one opened before it.
            string good = Bid.Make(), part = Bid.Make(name: "part");
            using (ZipArchive zip = ZipFile.Open(part, ZipArchiveMode.Update))
            {
                // Without data_psgz.xml, reading fails partway, after good had already been
                // opened.
                zip.GetEntry("data_psgz.xml").Delete();
            }
            byte[] before = File.ReadAllBytes(good);
            Ui.Js(w => w.jsOpenTbwjFast(good));
            Assert.Equal("10001", (string)Ui.Js(w => w.jsOpenTbwjFast(part))["errcode"]);
            Assert.Equal(0, (int)Ui.Js(w => w.jsSaveTbwj())["stat"]);
            Assert.Equal(before, File.ReadAllBytes(good));
            // jsDataTbwj accepts only known names, and jsReadData refuses a blank path with the
            // same message.
            Assert.Equal("参数错误", (string)Ui.Js(w => w.jsDataTbwj("data_other"))["msg"]);
            Assert.Equal("参数错误", (string)Ui.Js(w => w.jsReadData(" "))["msg"]);
        }

        [Fact]
        public void RecentFilesRunOldestFirstWithoutRepeats()
        {
            string a = Bid.Make(name: "a"), b = Bid.Make(name: "b");
            // Opening a, b, then a again must leave b then a at the end of the list with a listed
            // once. Reopening therefore moves a file to the newest end rather than adding it
            // twice.
            foreach (string file in new[] { a, b, a })
            {
                Ui.Js(w => w.jsOpenTbwjFast(file));
            }
            string[] paths = FileUtils.recentlyFiles().Select(f => f.Path).ToArray();
            Assert.Equal(new[] { b, a }, paths.Skip(paths.Length - 2));
            Assert.Single(paths, a);
        }

        [Fact]
        public void ArchivesHoldAFoldersContentsOrTheFolderItselfAndExtractionOverwrites()
        {
            string dir = Bid.Dir("zip"), src = Path.Combine(dir, "src");
            Bid.Write(src, "sub/a.txt", "A");
            // With a trailing backslash the archive holds what is inside src. Without one it holds
            // src itself, so extraction puts the files under new\src.
            ZipUtils.CompressZip(src + "\\", Path.Combine(dir, "contents.zip"));
            ZipUtils.CompressZip(src, Path.Combine(dir, "folder.zip"));
            // This older file shows that UnCompressZip overwrites an existing file rather than
            // failing or skipping it.
            Bid.Write(dir, "out/sub/a.txt", "old");
            ZipUtils.UnCompressZip(Path.Combine(dir, "out"), Path.Combine(dir, "contents.zip"));
            Assert.Equal("A", File.ReadAllText(Path.Combine(dir, "out/sub/a.txt")));
            ZipUtils.UnCompressZip(Path.Combine(dir, "new"), Path.Combine(dir, "folder.zip"));
            Assert.Equal("A", File.ReadAllText(Path.Combine(dir, "new/src/sub/a.txt")));
        }

        [Fact]
        public void ClosingTheBidOrTheWindowRemovesTheTempFolders()
        {
            Ui.Js(w => w.jsOpenTbwjFast(Bid.Make()));
            string first = SysUtils.TempFullPath;
            Assert.Equal(1, (int)Ui.Js(w => w.jsCloseTbwj())["stat"]);
            Assert.False(Directory.Exists(first));
            Assert.Null(SysUtils.TempFullPath);

            Ui.Js(w => w.jsOpenTbwjFast(Bid.Make()));
            string second = SysUtils.TempFullPath;
            // Closing the main window, with its prompt answered OK, also deletes the temp folder
            // of the bid still open.
            Ui.Run(w => { Ui.Answer(null, "OK"); w.Close(); return 0; });
            Assert.False(Directory.Exists(second));
        }
    }
}

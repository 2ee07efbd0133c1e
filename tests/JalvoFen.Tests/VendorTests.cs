/*
 * Exercises the version check against a local vendor server, and the platform choice kept across
 * restarts. With an equal version, checkVersion returns false yet fills PlatformList, SoftWareList
 * and TbbjName from the reply. The update test serves a newer forced version from vendor_server.py
 * on a free port and routes web requests through it as a proxy. It confirms the announcement and
 * waits for update.zip in appDir. In finally it restores the proxy and the working directory and
 * runs checkVersion again. The last tests check that a platform code survives initApplication
 * until cleared, and that reopening a bid keeps its id and key.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using JalvoFen.ixrabex.ztb.utils;
using Newtonsoft.Json.Linq;
using Xunit;

namespace JalvoFen.Tests
{
    /// <summary>
    /// Against the vendor server stand-in (stubs/vendor_server.py, serving stubs/version.json),
    /// which the test command starts and points http_proxy at.
    /// </summary>
    public class VendorTests
    {
        [Fact]
        public void AnEqualVersionFillsThePlatformAndSoftwareListsWithoutUpdating()
        {
            Assert.False(Ui.Run(w => ToolsUtils.checkVersion()));
            Assert.Contains(SysUtils.PlatformList, p => p.Code == "demo" && p.SoftList[0].Program == "CertHelper");
            Assert.Contains(SysUtils.SoftWareList, f => f.Program == "SignClient" && f.Required == 1);
            Assert.Equal("示例计价软件", SysUtils.TbbjName);
        }

        [Fact]
        public void ANewerForcedVersionIsAnnouncedAndFetchedByLiveUpdate()
        {
            string dir = Bid.Dir("update"), package = Path.Combine(SysUtils.appDir, "update.zip");
            // 1.1 is newer than 1.0.0 part by part; tbbjname and tbbjregion may be left out.
            string data = Bid.Write(dir, "version.json", "{\"version\":\"1.1\",\"dlurl\":\"http://update.toolvendor.example/tbgj/update.zip\",\"force\":1," +
                "\"describe\":\"新版本\",\"software\":[],\"platformlist\":[]}");
            // Binding port 0 lets the system pick a free port, which is read and then released for
            // the server script to bind.
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            // The stubs folder is located five directories above appDir.
            string stubs = Path.GetFullPath(Path.Combine(SysUtils.appDir, "../../../../../stubs"));
            IWebProxy proxy = WebRequest.DefaultWebProxy;
            string cwd = Environment.CurrentDirectory;
            // Removing any earlier package makes the later wait show that this run downloaded it.
            File.Delete(package);
            using (Process server = Process.Start("python3", Path.Combine(stubs, "vendor_server.py") + " " + port + " " + data))
            {
                try
                {
                    // Polls up to 100 times at 100 ms, about ten seconds, until the server accepts
                    // connections.
                    for (int i = 0; i < 100 && !Listening(port); i++) Thread.Sleep(100);
                    // Every web request now goes through the local server as proxy, so it answers
                    // both the version query and the dlurl download.
                    WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + port);
                    Environment.CurrentDirectory = SysUtils.appDir;
                    // The forced-update announcement is answered OK; checkVersion returning true
                    // means the update was taken.
                    Assert.True(Ui.Run(w => { Ui.Answer(null, "OK"); return ToolsUtils.checkVersion(); }));
                    // Waits up to 100 times 200 ms, about twenty seconds, for the package to
                    // appear.
                    for (int i = 0; i < 100 && !File.Exists(package); i++) Thread.Sleep(200);
                    Assert.True(File.Exists(package));
                }
                finally
                {
                    server.Kill();
                    WebRequest.DefaultWebProxy = proxy;
                    Environment.CurrentDirectory = cwd;
                    // With the proxy restored, checking again reloads the shared lists, which the
                    // update reply had left empty.
                    Ui.Run(w => ToolsUtils.checkVersion());
                }
            }
        }

        /// <summary>
        /// A connection that opens means the server is up; a refused one throws SocketException and
        /// gives false.
        /// </summary>
        static bool Listening(int port)
        {
            try
            {
                new TcpClient("127.0.0.1", port).Close();
                return true;
            }
            catch (SocketException)
            {
                return false;
            }
        }

        [Fact]
        public void ASelectedPlatformSurvivesARestartUntilCleared()
        {
            // An unknown code is rejected with errcode 10001, while plain is accepted and stored.
            Assert.Equal("10001", (string)Ui.Js(w => w.jsThirdPartySoftByCode("no-such-code"))["errcode"]);
            Assert.Equal(1, (int)Ui.Js(w => w.jsThirdPartySoftByCode("plain"))["stat"]);
            // Blanking the in-memory code before initApplication shows that the code is reloaded
            // as after a restart.
            SysUtils.PlatformCode = "";
            SysUtils.initApplication();
            Assert.Equal("plain", SysUtils.PlatformCode);
            Assert.Equal("plain", (string)Ui.Js(w => w.jsPlatformRead())["data"]["code"]);
            Assert.Equal("plain", (string)Ui.Js(w => w.jsPlatformInfo())["platformCode"]);

            // After clearing, the reload leaves no platform chosen, which jsPlatformRead reports
            // by message.
            Ui.Js(w => w.jsPlatformCodeClear());
            SysUtils.initApplication();
            Assert.Equal("未选择平台", (string)Ui.Js(w => w.jsPlatformRead())["msg"]);
        }

        [Fact]
        public void OpeningABidFileGetsTheSectionsKeyFromTheServer()
        {
            string file = Bid.Make();
            Ui.Js(w => w.jsOpenTbwjFast(file));
            // Opening the file fills Tbwjid and Tbwjks, and both must be non-empty.
            string id = SysUtils.zbwjInfo.Tbwjid, key = SysUtils.zbwjInfo.Tbwjks;
            Assert.False(string.IsNullOrEmpty(id) || string.IsNullOrEmpty(key));
            Ui.Js(w => w.jsOpenTbwjFast(file));
            // Reopening the same file must give the same id and key, compared together as one
            // string.
            Assert.Equal(id + key, SysUtils.zbwjInfo.Tbwjid + SysUtils.zbwjInfo.Tbwjks);
        }
    }
}

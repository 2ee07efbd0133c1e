/*
 * Checks the started main window: its title is the app name, and jsVersion reports
 * SysUtils.version. jsRecentlyFiles returns the start argument on the first call and an empty path
 * on the second.
 */
using JalvoFen.ixrabex.ztb.utils;
using Newtonsoft.Json.Linq;
using Xunit;

namespace JalvoFen.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartShowsTheMainWindowWhichAnswersVersionAndHandsOutTheStartPathOnce()
        {
            JObject version = Ui.Js(w => w.jsVersion());
            Assert.Equal(SysUtils.AppName, Ui.Run(w => w.Text));
            Assert.Equal(1, (int)version["stat"]);
            Assert.Equal(SysUtils.version, (string)version["data"]);
            Assert.Equal(Ui.StartArg, (string)Ui.Js(w => w.jsRecentlyFiles())["filepath"]);
            Assert.Equal("", (string)Ui.Js(w => w.jsRecentlyFiles())["filepath"]);
        }
    }
}

using System.IO;
using JalvoFen.ixrabex.ztb.utils;
using Newtonsoft.Json.Linq;
using Xunit;

namespace JalvoFen.Tests
{
    public class BidFileTests
    {
        [Fact]
        public void OpenEditPageNumbersSaveAndReopen()
        {
            string file = Bid.Make();
            JObject open = JObject.Parse(Ui.Run(w => { Ui.File(file); return w.jsOpenTbwj(); }));
            Assert.Equal(1, (int)open["stat"]);
            JObject psnrdy = JObject.Parse(Ui.Run(w => w.jsTbwjPsnrdy("g1", "[{\"id\":\"c1\",\"pagenumber\":\"7\"}]")));
            System.Console.WriteLine(psnrdy);
            JObject save = JObject.Parse(Ui.Run(w => w.jsSaveTbwj()));
            System.Console.WriteLine(save);
            JObject reopen = JObject.Parse(Ui.Run(w => w.jsOpenTbwjFast(file)));
            System.Console.WriteLine(reopen);
            string psgz = (string)JObject.Parse(Ui.Run(w => w.jsDataTbwj("data_psgz")))["data"];
            System.Console.WriteLine(psgz);
            System.Console.WriteLine(Ui.Run(w => w.jsDataTbwj("data_info")));
            System.Console.WriteLine(Ui.Run(w => w.jsReadData("\\tbwj_temp\\save_list.json")));
        }
    }
}

using System;
using System.IO;
using System.IO.Compression;

namespace JalvoFen.Tests
{
    /// <summary>
    /// Makes a small bid file: a zip of tbwj_temp's contents with three data files (data_encrypt
    /// left for the program to make), chapters c1 (HTML, to be signed), c2 (a PDF) and c3 (the
    /// price file, checked against xsd\tbbj.xsd), and a review item that needs page numbers.
    /// A complete bid has each chapter's file (c1 signed); page numbers are never set.
    /// </summary>
    static class Bid
    {
        public const string Xsd = "<xs:schema xmlns:xs='http://www.w3.org/2001/XMLSchema'><xs:element name='报价'><xs:complexType>" +
            "<xs:attribute name='软件提供商' use='required'/><xs:attribute name='投标人' use='required'/></xs:complexType></xs:element></xs:schema>";

        public static string Dir(string name)
        {
            string dir = Path.Combine(Path.GetTempPath(), "JalvoFenTests", name + "-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            Directory.CreateDirectory(dir);
            return dir;
        }

        public static string Make(bool complete = false, string maxsize = "1", string name = "bid")
        {
            string dir = Dir(name), temp = Path.Combine(dir, "tbwj_temp"), structs = "";
            string[][] chapters = { new[] { "c1", "商务标", "HTML", "pdf", "1" }, new[] { "c2", "技术标", "WORD", "pdf", "0" }, new[] { "c3", "投标报价", "XML", "tbbj", "0" } };
            foreach (string[] c in chapters)
            {
                Directory.CreateDirectory(Path.Combine(temp, c[0]));
                structs += "<struct><id>" + c[0] + "</id><name>" + c[1] + "</name><nodetype>" + c[2] + "</nodetype><fjtype>" + c[3] + "</fjtype><qzneed>" + c[4] +
                    "</qzneed><dcneed>1</dcneed><path>" + c[0] + "\\index.html</path>" +
                    (complete ? "<filepath>" + c[0] + "\\tbwj.pdf</filepath><filename>" + c[1] + ".pdf</filename><qztime>2026-01-01 00:00:00</qztime>" : "") + "</struct>";
                if (complete) Write(temp, c[0] + "/tbwj.pdf", "%PDF-1.4 " + c[1]);
            }
            Write(temp, "data_info.xml", "<info><xmid>XM1</xmid><xmname>示例项目</xmname><bdid>BD-" + Guid.NewGuid().ToString("N") +
                "</bdid><bdname>一标段</bdname><key>1</key><maxsize>" + maxsize + "</maxsize><zbwjpdf>zbwj\\zbwj.pdf</zbwjpdf><tbbjxsd>xsd\\tbbj.xsd</tbbjxsd></info>");
            Write(temp, "data_struct.xml", "<list>" + structs + "</list>");
            Write(temp, "data_psgz.xml", "<list><data><id>p1</id><name>商务评审</name><psnrdy>1</psnrdy><psgz><id>g1</id><content>报价</content>" +
                "<tbwjzj><id>c1</id><name>商务标</name><pagenumber></pagenumber></tbwjzj></psgz></data></list>");
            Write(temp, "c1/index.html", "<html><body><p>商务标正文</p></body></html>");
            Write(temp, "zbwj/zbwj.pdf", "%PDF-1.4 招标文件");
            Write(temp, "xsd/tbbj.xsd", Xsd);
            string file = Path.Combine(dir, name + ".tbwj");
            ZipFile.CreateFromDirectory(temp, file);
            Directory.Delete(temp, true);
            return file;
        }

        public static string Write(string dir, string name, string text)
        {
            string path = Path.Combine(dir, name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
            return path;
        }
    }
}

using System;
using System.IO;
using System.IO.Compression;

namespace JalvoFen.Tests
{
    /// <summary>
    /// Makes a small bid file: a zip of tbwj_temp's contents with the four data files (data_encrypt
    /// left for the program to make), chapter c1 (HTML, to sign), c2 (a PDF to import) and c3 (the
    /// price file, checked against xsd\tbbj.xsd), and one review item that needs page numbers.
    /// </summary>
    static class Bid
    {
        public static string Dir(string name)
        {
            string dir = Path.Combine(Path.GetTempPath(), "JalvoFenTests", name + "-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            Directory.CreateDirectory(dir);
            return dir;
        }

        public static string Make(string name = "bid", string key = "1")
        {
            string dir = Dir(name), temp = Path.Combine(dir, "tbwj_temp");
            Write(temp, "data_info.xml", "<info><xmid>XM1</xmid><xmname>示例项目</xmname><bdid>BD-" + Guid.NewGuid().ToString("N") +
                "</bdid><bdname>一标段</bdname><key>" + key + "</key><maxsize>1</maxsize><zbwjpdf>zbwj\\zbwj.pdf</zbwjpdf><tbbjxsd>xsd\\tbbj.xsd</tbbjxsd></info>");
            Write(temp, "data_struct.xml", "<list>" +
                "<struct><id>c1</id><name>商务标</name><path>c1\\index.html</path><dcneed>1</dcneed><nodetype>HTML</nodetype><fjtype>pdf</fjtype><qzneed>1</qzneed></struct>" +
                "<struct><id>c2</id><name>技术标</name><nodetype>WORD</nodetype><fjtype>pdf</fjtype><qzneed>0</qzneed></struct>" +
                "<struct><id>c3</id><name>投标报价</name><nodetype>XML</nodetype><fjtype>tbbj</fjtype><qzneed>0</qzneed></struct></list>");
            Write(temp, "data_psgz.xml", "<list><data><id>p1</id><name>商务评审</name><psnrdy>1</psnrdy><psgz><id>g1</id><content>报价</content>" +
                "<tbwjzj><id>c1</id><name>商务标</name><pagenumber></pagenumber></tbwjzj></psgz></data></list>");
            Write(temp, "c1/index.html", "<html><body><p>商务标正文</p></body></html>");
            Write(temp, "zbwj/zbwj.pdf", "%PDF-1.4 招标文件");
            Write(temp, "xsd/tbbj.xsd", "<xs:schema xmlns:xs='http://www.w3.org/2001/XMLSchema'><xs:element name='报价'><xs:complexType>" +
                "<xs:attribute name='软件提供商' type='xs:string' use='required'/><xs:attribute name='投标人' type='xs:string' use='required'/>" +
                "</xs:complexType></xs:element></xs:schema>");
            Directory.CreateDirectory(Path.Combine(temp, "c2"));
            Directory.CreateDirectory(Path.Combine(temp, "c3"));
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

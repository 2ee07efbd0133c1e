// Stand-in for Spire.Pdf (a commercial HTML-to-PDF library, not served here): the members that
// ToolsUtils.toPdf calls. It is no renderer: it writes a valid A4 PDF that carries the HTML's
// text, one paragraph a line, in the CJK font STSong-Light that PDF readers supply.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Spire.Pdf.HtmlConverter;

namespace Spire.Pdf
{
    public static class PdfPageSize
    {
        public static readonly SizeF A4 = new SizeF(595, 842);
    }

    public class PdfPageSettings
    {
        public SizeF Size { get; set; } = PdfPageSize.A4;
    }

    public class PdfDocument
    {
        private readonly List<string> lines = new List<string>();
        private SizeF size = PdfPageSize.A4;

        public void LoadFromHTML(string html, bool enableJavaScript, PdfPageSettings setting, PdfHtmlLayoutFormat layoutFormat)
        {
            size = setting.Size;
            string text = Regex.Replace(html, @"<(script|style|title)[^>]*>.*?</\1>", "", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            text = Regex.Replace(text, @"<(br|/p|/div|/h\d|/li|/tr)[^>]*>", "\n", RegexOptions.IgnoreCase);
            text = WebUtility.HtmlDecode(Regex.Replace(text, "<[^>]*>", ""));
            foreach (string line in text.Split('\n'))
            {
                string trimmed = Regex.Replace(line, @"\s+", " ").Trim();
                // This stub cuts text into 40-character pieces whatever the page width or font,
                // whereas Spire.Pdf lays the HTML out to fit the page.
                for (int i = 0; i < trimmed.Length; i += 40)
                {
                    lines.Add(trimmed.Substring(i, Math.Min(40, trimmed.Length - i)));
                }
            }
        }

        public void SaveToFile(string fileName)
        {
            int perPage = (int)((size.Height - 100) / 16);
            int pages = Math.Max(1, (lines.Count + perPage - 1) / perPage);
            List<string> objects = new List<string>();
            StringBuilder kids = new StringBuilder();
            objects.Add("<< /Type /Catalog /Pages 2 0 R >>");
            objects.Add(null);
            objects.Add("<< /Type /Font /Subtype /Type0 /BaseFont /STSong-Light /Encoding /UniGB-UCS2-H /DescendantFonts [4 0 R] >>");
            objects.Add("<< /Type /Font /Subtype /CIDFontType0 /BaseFont /STSong-Light /CIDSystemInfo << /Registry (Adobe) /Ordering (GB1) /Supplement 2 >> /FontDescriptor 5 0 R >>");
            objects.Add("<< /Type /FontDescriptor /FontName /STSong-Light /Flags 6 /FontBBox [-25 -254 1000 880] /ItalicAngle 0 /Ascent 880 /Descent -120 /CapHeight 880 /StemV 93 >>");
            for (int page = 0; page < pages; page++)
            {
                StringBuilder content = new StringBuilder("BT /F1 12 Tf 16 TL 50 " + (size.Height - 60) + " Td\n");
                for (int i = page * perPage; i < Math.Min(lines.Count, (page + 1) * perPage); i++)
                {
                    content.Append("<").Append(BitConverter.ToString(Encoding.BigEndianUnicode.GetBytes(lines[i])).Replace("-", "")).Append("> Tj T*\n");
                }
                content.Append("ET");
                kids.Append(objects.Count + 1).Append(" 0 R ");
                objects.Add("<< /Type /Page /Parent 2 0 R /MediaBox [0 0 " + size.Width + " " + size.Height + "] /Resources << /Font << /F1 3 0 R >> >> /Contents " + (objects.Count + 2) + " 0 R >>");
                objects.Add("<< /Length " + content.Length + " >>\nstream\n" + content + "\nendstream");
            }
            objects[1] = "<< /Type /Pages /Kids [" + kids + "] /Count " + pages + " >>";
            StringBuilder pdf = new StringBuilder("%PDF-1.4\n");
            List<int> offsets = new List<int>();
            for (int i = 0; i < objects.Count; i++)
            {
                offsets.Add(pdf.Length);
                pdf.Append(i + 1).Append(" 0 obj\n").Append(objects[i]).Append("\nendobj\n");
            }
            int xref = pdf.Length;
            pdf.Append("xref\n0 ").Append(objects.Count + 1).Append("\n0000000000 65535 f \n");
            foreach (int offset in offsets)
            {
                pdf.Append(offset.ToString("D10")).Append(" 00000 n \n");
            }
            pdf.Append("trailer\n<< /Size ").Append(objects.Count + 1).Append(" /Root 1 0 R >>\nstartxref\n").Append(xref).Append("\n%%EOF\n");
            File.WriteAllText(fileName, pdf.ToString(), Encoding.ASCII);
        }

        /// <summary>
        /// This stub's Close only empties the collected lines, whereas Spire.Pdf's Close releases
        /// the document.
        /// </summary>
        public void Close()
        {
            lines.Clear();
        }
    }
}

namespace Spire.Pdf.HtmlConverter
{
    public class PdfHtmlLayoutFormat
    {
        public bool IsWaiting { get; set; }
    }
}

/*
 * One chapter's record as read from and written to data_struct.xml; every field but Sortnum is
 * text. HtmlEditWindow edits the HTML at Path and renders it to Id\tbwj.pdf, and SignWindow signs
 * the file at Filepath, both under SysUtils.TempFullPath\tbwj_temp.
 */
using System;

namespace JalvoFen.ixrabex.ztb.bean
{
    /// <summary>
    /// One chapter of tbwj_temp\data_struct.xml; Path and Filepath are relative to tbwj_temp.
    /// </summary>
    public class ZbwjStruct
    {
        public String Id { get; set; }
        public String Name { get; set; }
        public String Path { get; set; }
        public String Dcneed { get; set; }
        public String Nodetype { get; set; }
        public String Fjtype { get; set; }
        public String Qzneed { get; set; }
        public String Qztime { get; set; }
        public String Gclqd { get; set; }
        public String Rkneed { get; set; }
        public String Lasttime { get; set; }
        /// <summary>
        /// ChapterTests expect Filepath to read Id\tbwj.pdf (c2\tbwj.pdf for chapter c2) after an
        /// import or an HTML save, and qztime to stay empty until the chapter is signed.
        /// </summary>
        public String Filepath { get; set; }
        public String Filename { get; set; }
        public String Filesize { get; set; }
        public int Sortnum { get; set; }
        public String Url { get; set; }
    }
}

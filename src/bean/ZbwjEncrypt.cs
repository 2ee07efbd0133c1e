using System;

namespace JalvoFen.ixrabex.ztb.bean
{
    /// <summary>
    /// One encrypted part of tbwj_temp\data_encrypt.xml and the chapters it holds.
    /// </summary>
    public class ZbwjEncrypt
    {
        public String Id { get; set; }
        public String Name { get; set; }
        public String Filepath { get; set; }
        public int Sortnum { get; set; }
        public String Structids { get; set; }
        public String Keystr { get; set; }
    }
}

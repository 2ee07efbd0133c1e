using System;
using System.Collections.Generic;

namespace JalvoFen.ixrabex.ztb.bean
{
    /// <summary>
    /// One review section of tbwj_temp\data_psgz.xml; Psnrdy "1" asks for page numbers.
    /// </summary>
    public class ZbwjPsgzParent
    {
        public String Id { get; set; }
        public String Name { get; set; }
        public String Code { get; set; }
        public String Remark { get; set; }
        public int Sortnum { get; set; }
        public String Psnrdy { get; set; }
        public List<ZbwjPsgz> Psgz { get; set; } = new List<ZbwjPsgz>();
    }
}

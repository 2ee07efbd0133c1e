/*
 * One entry of data_psgz, with its scores kept as text. Its Tbwjzj list of ZbwjPsgzTbwjzj items
 * starts empty rather than null.
 */
using System;
using System.Collections.Generic;

namespace JalvoFen.ixrabex.ztb.bean
{
    public class ZbwjPsgz
    {
        public String Id { get; set; }
        public String Content { get; set; }
        public String Standard { get; set; }
        public String Type { get; set; }
        public String Typestr { get; set; }
        public String Maxscore { get; set; }
        public String Minscore { get; set; }
        public List<ZbwjPsgzTbwjzj> Tbwjzj { get; set; } = new List<ZbwjPsgzTbwjzj>();
    }
}

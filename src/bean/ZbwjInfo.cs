/*
 * Holds one bid's data_info.xml record with every value as a string, so numbers and times such as
 * Maxsize or Lasttime must be parsed by whoever reads them. SysUtils.zbwjInfo keeps the record of
 * the open bid. Clone lets a caller take a copy and change it without touching that shared record.
 */
using System;

namespace JalvoFen.ixrabex.ztb.bean
{
    /// <summary>
    /// tbwj_temp\data_info.xml: the tender, its files and the machine that last saved the bid.
    /// </summary>
    public class ZbwjInfo : ICloneable
    {
        public String Xmid { get; set; }
        public String Xmname { get; set; }
        public String Xmcode { get; set; }
        public String Bdid { get; set; }
        public String Bdname { get; set; }
        public String Bdcode { get; set; }
        public String Zbwjpdf { get; set; }
        public String Zbwjdoc { get; set; }
        public String Psgzpdf { get; set; }
        public String Psgzdoc { get; set; }
        public String Psgzhtml { get; set; }
        public String Cpuid { get; set; }
        public String Diskid { get; set; }
        public String Disktype { get; set; }
        public String Macaddr { get; set; }
        public String Computername { get; set; }
        public String Sysname { get; set; }
        public String Mainboard { get; set; }
        public String Lasttime { get; set; }
        public String Key { get; set; }
        public String Maxsize { get; set; }
        public String Wjkzm { get; set; }
        public String Zbwjfj { get; set; }
        public String Psgzshow { get; set; }
        public String Zbwjpdfurl { get; set; }
        public String Zbwjdocurl { get; set; }
        public String Psgzpdfurl { get; set; }
        public String Psgzdocurl { get; set; }
        public String Psgzhtmlurl { get; set; }
        public String Zbwjid { get; set; }
        public String Tbwjid { get; set; }
        public String Tbwjks { get; set; }
        public String Tbbjxsd { get; set; }
        public String Tversion { get; set; }
        public String Signtype { get; set; }

        /// <summary>
        /// MemberwiseClone copies each property reference. That is enough here because every
        /// property is a string, and strings can't be changed in place, so setting a property on
        /// the copy never shows in the original.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}

using System;

namespace JalvoFen.ixrabex.ztb.bean
{
    /// <summary>
    /// One record of tbwj_temp\save_list.json: the bid section and the machine that saved it.
    /// </summary>
    public class MachineBean
    {
        public String Xmid { get; set; }
        public String Xmname { get; set; }
        public String Bdid { get; set; }
        public String Bdname { get; set; }
        public String Cpuid { get; set; }
        public String Diskid { get; set; }
        public String Disktype { get; set; }
        public String Macaddr { get; set; }
        public String Computername { get; set; }
        public String Sysname { get; set; }
        public String Mainboard { get; set; }
        public String Networkip { get; set; }
        public String Lasttime { get; set; }
    }
}

/*
 * A settable record of one software entry, held in a PlatformBean's SoftList and in
 * SysUtils.SoftWareList; Required and State are plain integers that nothing here checks.
 */
using System;

namespace JalvoFen.ixrabex.ztb.bean
{
    public class FileBean
    {
        public String Name { get; set; }
        public String Path { get; set; }
        public String Program { get; set; }
        public String Describe { get; set; }
        public int Required { get; set; }
        public int State { get; set; }
    }
}

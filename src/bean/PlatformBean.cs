/*
 * One platform's settings plus the software it lists. SoftList starts as an empty list, so it can
 * be walked before anything is added.
 */
using System;
using System.Collections.Generic;

namespace JalvoFen.ixrabex.ztb.bean
{
    public class PlatformBean
    {
        public String Name { get; set; }
        public String Code { get; set; }
        public String SignType { get; set; }
        public String BjcaAppId { get; set; }
        public List<FileBean> SoftList { get; set; } = new List<FileBean>();
    }
}

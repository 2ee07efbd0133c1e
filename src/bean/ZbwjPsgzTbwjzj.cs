using System;

namespace JalvoFen.ixrabex.ztb.bean
{
    /// <summary>
    /// A chapter named by a review item, with the page number where the item is answered.
    /// </summary>
    public class ZbwjPsgzTbwjzj
    {
        public String Id { get; set; }
        public String Name { get; set; }
        public String Pagenumber { get; set; }
    }
}

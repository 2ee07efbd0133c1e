/*
 * Declares the XmlUtils class, which has no members.
 */
namespace JalvoFen.ixrabex.ztb.utils
{
    class XmlUtils
    {
       
    }
}

/*
 * Deserializes the XML file at xmlPath into a ZbwjInfo with XmlSerializer and closes the file;
 * malformed XML throws InvalidOperationException.
 */
using System.Xml.Serialization;
using System.IO;
using JalvoFen.ixrabex.ztb.bean;

namespace JalvoFen.ixrabex.ztb.utils
{
    public static class XmlHelperUtils
    {
       
        public static ZbwjInfo readZbwjInfo(string xmlPath)
        {
            XmlSerializer _xml = new XmlSerializer(typeof(ZbwjInfo));

            using (FileStream _fileStream = File.OpenRead(xmlPath))
            {
                return _xml.Deserialize(_fileStream) as ZbwjInfo;
            }
        }
        
    }
}

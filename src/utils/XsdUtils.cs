using System;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;

namespace JalvoFen.ixrabex.ztb.utils
{
    /// <summary>
    /// Checks of the price file (tbbj/sltb chapters) against the tender's XSD.
    /// </summary>
    class XsdUtils
    {
        /// <summary>
        /// "" when xmlPath is valid against xsdPath, else the validation messages, one a line.
        /// A null targetNamespace takes the schema's own.
        /// </summary>
        public static String validate(String xmlPath, String xsdPath, String targetNamespace)
        {
            String errors = "";
            try
            {
                XmlReaderSettings settings = new XmlReaderSettings();
                settings.ValidationType = ValidationType.Schema;
                settings.Schemas.Add(targetNamespace, xsdPath);
                settings.ValidationEventHandler += (sender, e) => errors += e.Message + "\n";
                using (XmlReader reader = XmlReader.Create(xmlPath, settings))
                {
                    while (reader.Read())
                    {
                    }
                }
            }
            catch (Exception e)
            {
                errors += e.Message;
            }
            return errors.Trim();
        }

        //软件提供商
        public static String readTbInfo(String path)
        {
            return readValue(path, "软件提供商");
        }

        //投标人
        public static String readTbrName(String path)
        {
            return readValue(path, "投标人");
        }

        /// <summary>
        /// The first attribute or element of that name in the file, "" when there is none or the
        /// file cannot be read.
        /// </summary>
        private static String readValue(String path, String name)
        {
            try
            {
                foreach (XElement element in XDocument.Load(path).Root.DescendantsAndSelf())
                {
                    if (element.Attribute(name) != null)
                    {
                        return element.Attribute(name).Value;
                    }
                    if (element.Name.LocalName == name)
                    {
                        return element.Value;
                    }
                }
            }
            catch (Exception)
            {
            }
            return "";
        }
    }
}

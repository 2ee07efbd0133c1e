/*
 * Loads the bid file's working data from XML files in the tbwj_temp folder under
 * SysUtils.TempFullPath into shared SysUtils fields, writes edits back to those files, and
 * packages the folder. init reads the info, chapter structure, review rules and encryption entries
 * in that order, then asks a remote service for a file id and key. The structure list must be
 * loaded before the encryption list, because a missing data_encrypt.xml is rebuilt from it. Every
 * reader adds missing XML elements and saves the file, so the update methods can rely on those
 * elements. Saving zips the folder over the source file, and doEncryptTbwj checks the data, saves
 * it, then builds a package encrypted twice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JalvoFen.ixrabex.ztb.bean;
using System.IO;
using LitJson;
using System.Xml.Linq;
using XTXAppCOMLib;
using System.Windows.Forms;

namespace JalvoFen.ixrabex.ztb.utils
{
    /// <summary>
    /// All members are static and work on shared state in SysUtils, so init or the matching read
    /// methods must run before any lookup, verification or encryption.
    /// </summary>
    class TbwjUtils
    {
        ///<summary>
        ///初始化数据
        /// </summary>
        public static void init()
        {
            //tbwj_temp
            //data_info.xml
            SysUtils.zbwjInfo = readZbwjInfo(dataInfoPath());
            //data_struct.xml
            SysUtils.zbwjStructList = readZbwjStruct(dataStructPath());
            //data_psgz.xml
            SysUtils.zbwjPsgzList = readZbwjPsgz(dataPsgzPath());
            //data_encrypt.xml
            SysUtils.zbwjEncryptList = readZbwjEncrypt(dataEncryptPath());
            //读取Tbid，Tbks
            getSecretkey();
        }
        /// <summary>
        /// 读取Tbwj信息，存至Info
        /// </summary>
        public static void getSecretkey()
        {
            // Sends the project, section and file ids taken from zbwjInfo, so data_info.xml must
            // already be loaded. The returned id and key are stored only on the in-memory zbwjInfo
            // and reach the XML when updateZbwjInfo runs, for example through saveTbwj. Any
            // failure in the request, the JSON parse or the casts is caught, and the values read
            // from the file stay in place.
            try
            {
                //*******  读取数据  ******************
                String apiUrl = "https://apps.bid-keys.example/api/secretkey/o_add";
                Dictionary<string, string> storePara = new Dictionary<string, string>();
                storePara.Add("xmid", SysUtils.zbwjInfo.Xmid);
                storePara.Add("xmname", SysUtils.zbwjInfo.Xmname);
                storePara.Add("xmcode", SysUtils.zbwjInfo.Xmcode);
                storePara.Add("bdid", SysUtils.zbwjInfo.Bdid);
                storePara.Add("bdname", SysUtils.zbwjInfo.Bdname);
                storePara.Add("bdcode", SysUtils.zbwjInfo.Bdcode);
                storePara.Add("wjid", SysUtils.zbwjInfo.Zbwjid);

                String strResult = HttpClientUtils.doPostData(apiUrl, storePara, null, 1);
                JsonData jsonRoot = JsonMapper.ToObject(strResult);

                // The cast needs an integer stat; only stat 1 copies data.id and data.keystr into
                // Tbwjid and Tbwjks.
                int stat = (int)jsonRoot["stat"];
                if (stat == 1)
                {
                    SysUtils.zbwjInfo.Tbwjid = jsonRoot["data"]["id"].ToString();
                    SysUtils.zbwjInfo.Tbwjks = jsonRoot["data"]["keystr"].ToString();
                }
            }
            catch (Exception e) { }
        }

        /// <summary>
        /// 根据ID=>  Bean
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static ZbwjStruct getZbwjStructById(String id)
        {
            // Linear scan that returns the first entry whose Id equals the argument, or null when
            // there is no match or the list is empty. Ids loaded by readZbwjStruct are never null,
            // because readElement falls back to an empty string.
            ZbwjStruct temp = null;
            foreach (ZbwjStruct item in SysUtils.zbwjStructList)
            {
                if (item.Id.Equals(id))
                {
                    temp = item;
                    break;
                }
            }
            return temp;
        }

        /// <summary>
        /// 资源路径
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public static String dataPath(String filePath)
        {
            // Joins by plain string concatenation, so filePath must begin with a separator; a
            // one-element Path.Combine returns that string unchanged.
            return Path.Combine(new String[]{
                SysUtils.TempFullPath + filePath
            });
        }

        public static String dataInfoPath()
        {
            // Resolves to TempFullPath followed by \tbwj_temp\data_info.xml; the three path
            // methods below follow the same pattern for the other data files.
            return Path.Combine(new String[]{
                SysUtils.TempFullPath+@"\tbwj_temp\"+"data_info.xml"
            });
        }

        public static String dataStructPath()
        {
            return Path.Combine(new String[]{
                SysUtils.TempFullPath + @"\tbwj_temp\" + "data_struct.xml"
            });
        }

        public static String dataEncryptPath()
        {
            return Path.Combine(new String[]{
                SysUtils.TempFullPath + @"\tbwj_temp\" + "data_encrypt.xml"
            });
        }

        public static String dataPsgzPath()
        {
            return Path.Combine(new String[]{
                SysUtils.TempFullPath + @"\tbwj_temp\" + "data_psgz.xml"
            });
        }

        public static void updateZbwjInfo(ZbwjInfo bean)
        {
            // Writes back only the machine, time, file-id, key and version fields; the project,
            // section and URL fields on the bean are not saved here. Each Element call throws if
            // the element is absent, and readZbwjInfo prevents that by adding missing elements
            // when the file is first read.
            String xmlPath = dataInfoPath();
            XDocument doc = XDocument.Load(xmlPath);
            XElement root = doc.Root;
            root.Element("cpuid").Value = ToolsUtils.proceXml(bean.Cpuid);
            root.Element("diskid").Value = ToolsUtils.proceXml(bean.Diskid);
            root.Element("disktype").Value = ToolsUtils.proceXml(bean.Disktype);
            root.Element("macaddr").Value = ToolsUtils.proceXml(bean.Macaddr);
            root.Element("computername").Value = ToolsUtils.proceXml(bean.Computername);
            root.Element("sysname").Value = ToolsUtils.proceXml(bean.Sysname);
            root.Element("mainboard").Value = ToolsUtils.proceXml(bean.Mainboard);
            root.Element("lasttime").Value = ToolsUtils.proceXml(bean.Lasttime);
            root.Element("zbwjid").Value = ToolsUtils.proceXml(bean.Zbwjid);
            root.Element("tbwjid").Value = ToolsUtils.proceXml(bean.Tbwjid);
            root.Element("tbwjks").Value = ToolsUtils.proceXml(bean.Tbwjks);
            root.Element("tversion").Value = ToolsUtils.proceXml(bean.Tversion);
            doc.Save(xmlPath);
        }

        /// <summary>
        /// 更新机器信息
        /// </summary>
        public static void updateMachine()
        {
            // Refreshes the hardware fields and timestamp on the shared zbwjInfo, saves them to
            // data_info.xml, then writes the JSON copy. saveTbwj calls this before zipping, so the
            // package carries the current machine details.
            SysUtils.zbwjInfo.Cpuid = MachineUtils.getCPUSerialNumber();
            SysUtils.zbwjInfo.Diskid = MachineUtils.getHardDiskSn();
            SysUtils.zbwjInfo.Disktype = MachineUtils.getHardDiskType();
            SysUtils.zbwjInfo.Macaddr = MachineUtils.getMacByWmi();
            SysUtils.zbwjInfo.Computername = MachineUtils.getUserName();
            SysUtils.zbwjInfo.Sysname = MachineUtils.getSystemName();
            SysUtils.zbwjInfo.Mainboard = MachineUtils.getMainBoard();
            SysUtils.zbwjInfo.Lasttime = ToolsUtils.getTimeStr();
            SysUtils.zbwjInfo.Tversion = SysUtils.version;
            updateZbwjInfo(SysUtils.zbwjInfo);
            updateMachineJson();
        }

        /// <summary>
        /// 更新机器信息 -> json目录下
        /// </summary>
        public static void updateMachineJson()
        {
            try
            {
                // Works on the object returned by Clone rather than the shared zbwjInfo, and fills
                // its machine fields from the MachineUtils getters called with false.
                ZbwjInfo bean = (ZbwjInfo)SysUtils.zbwjInfo.Clone();
                bean.Cpuid = MachineUtils.getCPUSerialNumber(false);
                bean.Diskid = MachineUtils.getHardDiskSn(false);
                bean.Disktype = MachineUtils.getHardDiskType(false);
                bean.Macaddr = MachineUtils.getMacByWmi(false);
                bean.Computername = MachineUtils.getUserName(false);
                bean.Sysname = MachineUtils.getSystemName(false);
                bean.Mainboard = MachineUtils.getMainBoard(false);
                String jsonStr = ToolsUtils.toJson(bean);
                // The JSON is written next to the XML as data_info.xml.json. Any exception is
                // caught, so a failure here never stops updateMachine.
                String jsonPath = dataInfoPath() + ".json";
                FileUtils.write(jsonPath, jsonStr);
            }
            catch (Exception e) { }
        }

        /// <summary>
        /// 修改章节文件
        /// </summary>
        /// <param name="bean"></param>
        public static void updateZbwjStruct(ZbwjStruct bean)
        {
            // Updates only the first struct element whose id matches bean.Id, setting the sign
            // time, edit time and file fields. When nothing matches, the file is saved unchanged.
            // readElement may add an empty id element to entries that lack one, and that addition
            // is saved as well.
            String xmlPath = dataStructPath();
            XDocument doc = XDocument.Load(xmlPath);
            XElement root = doc.Root;
            IEnumerable<XElement> elements = root.Elements("struct");
            foreach (XElement item in elements)
            {
                if (readElement(item, "id").Equals(bean.Id))
                {
                    item.Element("qztime").Value = ToolsUtils.proceXml(bean.Qztime);
                    item.Element("lasttime").Value = ToolsUtils.proceXml(bean.Lasttime);
                    //======================================
                    item.Element("filepath").Value = ToolsUtils.proceXml(bean.Filepath);
                    item.Element("filename").Value = ToolsUtils.proceXml(bean.Filename);
                    item.Element("filesize").Value = ToolsUtils.proceXml(bean.Filesize);
                    break;
                }
            }
            doc.Save(xmlPath);
        }

        /// <summary>
        /// 修改加密
        /// </summary>
        /// <param name="bean"></param>
        public static void updateZbwjEncrypt(ZbwjEncrypt bean)
        {
            // Overload bound to the working data_encrypt.xml in tbwj_temp.
            String xmlPath = dataEncryptPath();
            updateZbwjEncrypt(xmlPath, bean);
        }

        public static void updateZbwjEncrypt(String xmlPath,ZbwjEncrypt bean)
        {
            // Uses the same first-match rule as updateZbwjStruct. keystr is stored as given,
            // without the proceXml step applied to filepath, and the in-memory zbwjEncryptList is
            // not reloaded.
            XDocument doc = XDocument.Load(xmlPath);
            XElement root = doc.Root;
            IEnumerable<XElement> elements = root.Elements("encrypt");
            foreach (XElement item in elements)
            {
                if (readElement(item, "id").Equals(bean.Id))
                {
                    item.Element("filepath").Value = ToolsUtils.proceXml(bean.Filepath);
                    item.Element("keystr").Value = bean.Keystr;
                    break;
                }
            }
            doc.Save(xmlPath);
        }


        public static void resetZbwjEncrypt()
        {
            // Blanks filepath and keystr on every encrypt entry and keeps ids, names and
            // structids. SysUtils.zbwjEncryptList keeps its old values until the file is read
            // again.
            String xmlPath = dataEncryptPath();
            XDocument doc = XDocument.Load(xmlPath);
            XElement root = doc.Root;
            IEnumerable<XElement> elements = root.Elements("encrypt");
            //重置
            foreach (XElement item in elements)
            {
                item.Element("filepath").Value = "";
                item.Element("keystr").Value = "";
            }
            doc.Save(xmlPath);
        }
        /// <summary>
        /// 更新 评审附件-投标文件组成内容中页码数据
        /// </summary>
        /// <param name="psgzid"></param>
        /// <param name="bean"></param>
        public static void updateZbwjPsgz(String psgzid, ZbwjPsgzTbwjzj bean)
        {
            // Finds review items with the given id in every data group and sets pagenumber on
            // every matching tbwjzj child, with no early exit, so duplicate ids are all updated.
            // Unlike the list overload, it does not reload SysUtils.zbwjPsgzList, so verifyTbwj
            // sees the old page numbers until the list is read again.
            String xmlPath = dataPsgzPath();
            XDocument doc = XDocument.Load(xmlPath);
            XElement root = doc.Root;
            IEnumerable<XElement> elementsData = root.Elements("data");
            foreach (XElement item in elementsData)
            {
                IEnumerable<XElement> itemsPsgz = item.Elements("psgz");
                foreach (XElement psgzItem in itemsPsgz)
                {
                    if (readElement(psgzItem, "id").Equals(psgzid))
                    {
                        IEnumerable<XElement> itemsTbwjzj = psgzItem.Elements("tbwjzj");
                        foreach (XElement tbwjzjItem in itemsTbwjzj)
                        {
                            if (readElement(tbwjzjItem, "id").Equals(bean.Id))
                            {
                                tbwjzjItem.Element("pagenumber").Value = ToolsUtils.proceXml(bean.Pagenumber);
                            }
                        }
                    }
                }
            }
            doc.Save(xmlPath);
        }

        public static void updateZbwjPsgz(String psgzid, List<ZbwjPsgzTbwjzj> list)
        {
            String xmlPath = dataPsgzPath();
            XDocument doc = XDocument.Load(xmlPath);
            XElement root = doc.Root;
            IEnumerable<XElement> elementsData = root.Elements("data");
            foreach (XElement item in elementsData)
            {
                IEnumerable<XElement> itemsPsgz = item.Elements("psgz");
                foreach (XElement psgzItem in itemsPsgz)
                {
                    if (readElement(psgzItem, "id").Equals(psgzid))
                    {
                        IEnumerable<XElement> itemsTbwjzj = psgzItem.Elements("tbwjzj");
                        foreach (XElement tbwjzjItem in itemsTbwjzj)
                        {
                            // Compares every tbwjzj element with every bean, so the cost grows
                            // with both counts. When two beans share an id, the later bean's page
                            // number is the one kept.
                            foreach (ZbwjPsgzTbwjzj bean in list)
                            {
                                if (readElement(tbwjzjItem, "id").Equals(bean.Id))
                                {
                                    tbwjzjItem.Element("pagenumber").Value = ToolsUtils.proceXml(bean.Pagenumber);
                                }
                            }
                        }
                    }
                }
            }
            doc.Save(xmlPath);
            //重新读取，读取评审附件设置相关内容
            SysUtils.zbwjPsgzList = readZbwjPsgz(xmlPath);
        }

        /// <summary>
        /// Reads a child's text and uses an empty string as the default.
        /// </summary>
        private static String readElement(XElement data,String name)
        {
            return readElement(data, name, "");
        }

        /// <summary>
        /// Returns the child element's text. When the child is missing, it adds the child with
        /// defval as content and returns defval. This changes the document, which is why every read
        /// method saves afterwards, and it lets later Element(...).Value assignments in the update
        /// methods find the element instead of throwing.
        /// </summary>
        private static String readElement(XElement data, String name,String defval)
        {
            if (data.Element(name) == null)
            {
                XElement temp = new XElement(name);
                temp.SetValue(defval);
                data.Add(temp);
                return defval;
            }
            else
                return data.Element(name).Value;
        }

        /// <summary>
        /// Maps each root child of data_info.xml to a ZbwjInfo property and creates any missing
        /// child as empty.
        /// </summary>
        public static ZbwjInfo readZbwjInfo(String xmlPath)
        {
            ZbwjInfo bean = new ZbwjInfo();
            XDocument doc = XDocument.Load(xmlPath);
            XElement root = doc.Root;
            bean.Xmid = readElement(root, "xmid");
            bean.Xmname = readElement(root, "xmname");
            bean.Xmcode = readElement(root, "xmcode");
            bean.Bdid = readElement(root, "bdid");
            bean.Bdname = readElement(root, "bdname");
            bean.Bdcode = readElement(root, "bdcode");
            bean.Zbwjpdf = readElement(root, "zbwjpdf");
            bean.Zbwjdoc = readElement(root, "zbwjdoc");
            bean.Psgzpdf = readElement(root, "psgzpdf");
            bean.Psgzdoc = readElement(root, "psgzdoc");
            bean.Psgzhtml = readElement(root, "psgzhtml");
            bean.Cpuid = readElement(root, "cpuid");
            bean.Diskid = readElement(root, "diskid");
            bean.Disktype = readElement(root, "disktype");
            bean.Macaddr = readElement(root, "macaddr");
            bean.Computername = readElement(root, "computername");
            bean.Sysname = readElement(root, "sysname");
            bean.Mainboard = readElement(root, "mainboard");
            bean.Lasttime = readElement(root, "lasttime");
            bean.Key = readElement(root, "key");
            bean.Maxsize = readElement(root, "maxsize");
            bean.Wjkzm = readElement(root, "wjkzm");
            bean.Zbwjfj = readElement(root, "zbwjfj");
            bean.Psgzshow = readElement(root, "psgzshow");
            bean.Zbwjpdfurl = readElement(root, "zbwjpdfurl");
            bean.Zbwjdocurl = readElement(root, "zbwjdocurl");
            bean.Psgzpdfurl = readElement(root, "psgzpdfurl");
            bean.Psgzdocurl = readElement(root, "psgzdocurl");
            bean.Psgzhtmlurl = readElement(root, "psgzhtmlurl");
            bean.Zbwjid = readElement(root, "zbwjid");
            bean.Tbwjid = readElement(root, "tbwjid");
            bean.Tbwjks = readElement(root, "tbwjks");
            bean.Tbbjxsd = readElement(root, "tbbjxsd");
            bean.Tversion = readElement(root, "tversion");
            // Signtype comes from SysUtils rather than from the file, and updateZbwjInfo never
            // writes it back.
            bean.Signtype = SysUtils.SignType;
            // Saving keeps any elements readElement added, even when nothing else changed.
            doc.Save(xmlPath);
            return bean;
        }

        public static List<ZbwjStruct> readZbwjStruct(String xmlPath)
        {
            XDocument doc = XDocument.Load(xmlPath);
            XElement root = doc.Root;
            IEnumerable<XElement> elements = root.Elements("struct");
            List<ZbwjStruct> list = new List<ZbwjStruct>();
            foreach (XElement item in elements)
            {
                ZbwjStruct bean = new ZbwjStruct();
                bean.Id = readElement(item, "id");
                bean.Name = readElement(item, "name");
                bean.Path = readElement(item, "path");
                bean.Dcneed = readElement(item, "dcneed");
                bean.Nodetype = readElement(item, "nodetype");
                bean.Fjtype = readElement(item, "fjtype");
                bean.Qzneed = readElement(item, "qzneed");
                bean.Qztime = readElement(item, "qztime");
                bean.Gclqd = readElement(item, "gclqd");
                bean.Rkneed = readElement(item, "rkneed");
                bean.Lasttime = readElement(item, "lasttime");
                bean.Filepath = readElement(item, "filepath");
                bean.Filename = readElement(item, "filename");
                bean.Filesize = readElement(item, "filesize");
                // Sortnum defaults to 1 both when the element is missing and when it is blank. For
                // example, an empty sortnum reads as "", becomes "1" and parses to 1. A
                // non-numeric value makes Convert.ToInt32 throw FormatException, which ends the
                // whole read.
                String temp = readElement(item, "sortnum", "1");
                if (ToolsUtils.isBlank(temp)) {
                    temp = "1";
                }
                bean.Sortnum = Convert.ToInt32(temp);
                bean.Url = readElement(item, "url");
                list.Add(bean);
            }
            doc.Save(xmlPath);
            return list;
        }

        public static void createZbwjEncrypt(String xmlPath)
        {
            // Collects every loaded chapter id, so SysUtils.zbwjStructList must already be filled.
            // With ids a and b, structids becomes "a,b"; with an empty list it is empty.
            List<String> structids = new List<String>();
            foreach (ZbwjStruct item in SysUtils.zbwjStructList)
            {
                structids.Add(item.Id);
            }
            XDocument doc = new XDocument();
            XDeclaration declaration = new XDeclaration("1.0", "UTF-8", "yes");
            doc.Declaration = declaration;
            // Builds one entry with id all that covers every chapter, with empty filepath and
            // keystr for the encryption step to fill.
            XElement list = new XElement("list",
                new XElement("encrypt",
                    new XElement("id", "all"),
                    new XElement("name", "全部章节"),
                    new XElement("filepath", ""),
                    new XElement("sortnum", 1),
                    new XElement("structids", String.Join(",", structids.ToArray())),
                    new XElement("keystr", "")
                )
            );
            doc.Add(list);
            doc.Save(xmlPath);
        }

        public static List<ZbwjEncrypt> readZbwjEncrypt(String xmlPath)
        {
            List<ZbwjEncrypt> list = new List<ZbwjEncrypt>();
            // A missing file is first created from the chapter list, so this read never fails only
            // because data_encrypt.xml is absent.
            if (!FileUtils.exists(xmlPath))
            {
                createZbwjEncrypt(xmlPath);
            }
            XDocument doc = XDocument.Load(xmlPath);
            XElement root = doc.Root;
            IEnumerable<XElement> elements = root.Elements("encrypt");
            foreach (XElement item in elements)
            {
                ZbwjEncrypt bean = new ZbwjEncrypt();
                bean.Id = readElement(item, "id");
                bean.Name = readElement(item, "name");
                bean.Filepath = readElement(item, "filepath");
                String temp = readElement(item, "sortnum", "1");
                if (ToolsUtils.isBlank(temp))
                {
                    temp = "1";
                }
                // Follows the same sortnum rule as readZbwjStruct: missing or blank becomes 1, and
                // a non-number throws.
                bean.Sortnum = Convert.ToInt32(temp);
                bean.Structids = readElement(item, "structids");
                bean.Keystr = readElement(item, "keystr");
                list.Add(bean);
            }
            doc.Save(xmlPath);
            return list;
        }

        public static List<ZbwjPsgzParent> readZbwjPsgz(String xmlPath)
        {
            // Reads three nesting levels: data groups, the psgz review items in each group, and
            // each item's tbwjzj entries that hold page numbers.
            XDocument doc = XDocument.Load(xmlPath);
            XElement root = doc.Root;
            IEnumerable<XElement> elementsData = root.Elements("data");
            List<ZbwjPsgzParent> list = new List<ZbwjPsgzParent>();
            foreach (XElement item in elementsData)
            {
                ZbwjPsgzParent bean = new ZbwjPsgzParent();
                bean.Id = readElement(item, "id");
                bean.Name = readElement(item, "name");
                bean.Code = readElement(item, "code");
                bean.Remark = readElement(item, "remark");
                String temp = readElement(item, "sortnum", "1");
                if (ToolsUtils.isBlank(temp))
                {
                    temp = "1";
                }
                bean.Sortnum = Convert.ToInt32(temp);
                // psnrdy defaults to 0, and verifyTbwj checks page numbers only for groups with
                // psnrdy 1.
                bean.Psnrdy = readElement(item, "psnrdy","0");
                IEnumerable<XElement> elementsPsgz = item.Elements("psgz");
                foreach (XElement psgzItem in elementsPsgz)
                {
                    ZbwjPsgz psgz = new ZbwjPsgz();
                    psgz.Id = readElement(psgzItem, "id");
                    psgz.Content = readElement(psgzItem, "content");
                    psgz.Standard = readElement(psgzItem, "standard");
                    psgz.Type = readElement(psgzItem, "type");
                    psgz.Typestr = readElement(psgzItem, "typestr");
                    psgz.Maxscore = readElement(psgzItem, "maxscore");
                    psgz.Minscore = readElement(psgzItem, "minscore");
                    // The psgz object is added to its parent before its tbwjzj children are read.
                    // They still appear because the same object is filled afterwards.
                    bean.Psgz.Add(psgz);
                    IEnumerable<XElement> elementsTbwjzj = psgzItem.Elements("tbwjzj");
                    foreach (XElement tbwjzjItem in elementsTbwjzj)
                    {
                        ZbwjPsgzTbwjzj tbwjzj = new ZbwjPsgzTbwjzj();
                        tbwjzj.Id = readElement(tbwjzjItem, "id");
                        tbwjzj.Name = readElement(tbwjzjItem, "name");
                        tbwjzj.Pagenumber = readElement(tbwjzjItem, "pagenumber");
                        psgz.Tbwjzj.Add(tbwjzj);
                    }
                }
                list.Add(bean);
            }
            doc.Save(xmlPath);
            return list;
        }

        public static RetMsgBean saveTbwj()
        {
            // Returns OK whenever it reaches the end; a failure in any step surfaces as an
            // exception, not as an error status.
            RetMsgBean ret = RetMsgBean.init();
            //0.要保存对数据，检查机器信息是否已经变更，如果已经变更，更新机器信息
            updateMachine();
            FileUtils.saveEditList();
            //1.直接压缩/打包
            String tempPath =  Path.Combine(SysUtils.TempFullPath, @"tbwj_temp\");
            String tbwjPath = Path.Combine(SysUtils.TempFullPath, "tbwj_temp.zip");
            ZipUtils.CompressZip(tempPath, tbwjPath);
            //2.更替原来的文件
            FileUtils.copy(tbwjPath, SysUtils.TbwjFileSource);
            ret.Msg_OK("保存成功");
            return ret;
        }

        public static RetMsgBean verifyTbwj()
        {
            // Starts as OK and switches to an error on the first failing check. Each failure
            // breaks out of its loop, so only that one message is returned.
            RetMsgBean ret = RetMsgBean.init();
            ret.Msg_OK("验证通过");
            //1.数据内容验证
            //1.1 章节材料
            foreach (ZbwjStruct item in SysUtils.zbwjStructList)
            {
                String nodetype = item.Nodetype;
                // Path names the chapter's HTML page and Filepath the imported or edited file,
                // both relative to tbwj_temp.
                String fileHtmlPath = Path.Combine(SysUtils.TempFullPath, @"tbwj_temp\" + item.Path);
                String filePath = Path.Combine(SysUtils.TempFullPath, @"tbwj_temp\" + item.Filepath);
                String qzneed = item.Qzneed;
                String qztime = item.Qztime;
                //1.标书需要制作文档，并且在目标位置存在html文件
                if (ToolsUtils.equalsIgnoreCase(nodetype, "HTML"))
                {
                    //HTML文件类型的，直接满足
                    if (!FileUtils.exists(fileHtmlPath))
                    {
                        ret.Msg_ERR("文件不完整");
                        break;
                    }
                }
                //2.上传的文件存在
                if (!FileUtils.exists(filePath))
                {
                    ret.Msg_ERR(item.Name + " 尚未导入或编辑");
                    break;
                }
                //3.上传的文件需要签章，并且已经签章
                if (SysUtils.zbwjInfo.Key != "0")
                {
                    if (ToolsUtils.equalsIgnoreCase(qzneed, "1") && ToolsUtils.isBlank(qztime))
                    {
                        ret.Msg_ERR(item.Name + " 尚未签章");
                        break;
                    }
                }
            }
            //1.2 评审附件
            foreach (ZbwjPsgzParent item in SysUtils.zbwjPsgzList)
            {
                // For groups with psnrdy 1, each review item needs at least one tbwjzj entry with
                // a non-blank page number. An item with no tbwjzj entries therefore fails as well.
                String psnrdy = item.Psnrdy;
                //1.评审内容需要页码验证，所有段落都要标记
                if (ToolsUtils.equalsIgnoreCase(psnrdy, "1"))
                {
                    foreach (ZbwjPsgz psgzItem in item.Psgz)
                    {
                        bool isSets = false;
                        foreach (ZbwjPsgzTbwjzj tbwjzjItem in psgzItem.Tbwjzj)
                        {
                            if (ToolsUtils.isNotBlank(tbwjzjItem.Pagenumber)) {
                                isSets = true;
                            }
                        }
                        if (!isSets)
                        {
                            ret.Msg_ERR("评审内容对应->"+item.Name+",未设置页码");
                            break;
                        }
                    }
                    // The inner break only leaves the review-item loop. Checking Stat, which is 0
                    // after Msg_ERR, stops the group loop too.
                    if (ret.Stat == 0){
                        break;
                    }
                }
            }
            return ret;
        }

        public static double sizeTotalTbwj()
        {
            // Sums sizes in megabytes and rounds each file to two decimals before adding. A
            // 1,572,864-byte file counts as 1.5, and a 10,000-byte file rounds to 0.01. Chapters
            // whose file is missing add nothing.
            double size = 0;
            foreach (ZbwjStruct item in SysUtils.zbwjStructList)
            {
                String filePath = Path.Combine(SysUtils.TempFullPath, @"tbwj_temp\" + item.Filepath);
                if (FileUtils.exists(filePath))
                {
                    size += Math.Round(new FileInfo(filePath).Length/1024f / 1024f, 2);
                }
            }
            return size;
        }

        public static RetMsgBean doEncryptTbwj(String key,String encryptid)
        {
            // The steps run in a fixed order and each failure returns at once: key check, machine
            // check, verifyTbwj, saveTbwj, then building and encrypting the package.
            RetMsgBean ret = RetMsgBean.init();
            if (ToolsUtils.isBlank(key))
            {
                ret.Msg_ERR("参数错误");
                return ret;
            }
            //0.机器验证
            ret = MachineUtils.checkMachine();
            // ret is replaced by the result of each check, and on a machine failure its message
            // becomes SysUtils.MachineTips.
            if (ret.Stat == 0){
                ret.Msg_ERR(SysUtils.MachineTips);
                return ret;
            }
            //1.数据校验
            ret = verifyTbwj();
            if (ret.Stat == 0){
                return ret;
            }
            //1.保存数据到物理内存
            ret = saveTbwj();
            if (ret.Stat == 0){
                ret.Msg_ERR("文件保存失败");
                return ret;
            }
            //2.生成加密工区
            String tbworkpath = Path.Combine(SysUtils.TempFullPath, "tbwj");
            // Deletes any tbwj work folder left by an earlier run, including one stopped by an
            // early return below, before enc_tbwj\work_place is created again.
            DirectoryInfo info = new DirectoryInfo(tbworkpath);
            if (info.Exists) {
                info.Delete(true);
            }
            tbworkpath = Path.Combine(SysUtils.TempFullPath, @"tbwj\enc_tbwj\work_place");
            FileUtils.createDir(tbworkpath);
            //3.写入需要的文件
            String keyPath = Path.Combine(SysUtils.TempFullPath, @"tbwj\enc_tbwj\key.txt");
            // key.txt receives ToolsUtils.getSha256(key). The same value is later stored as keystr
            // when there is exactly one encrypt entry.
            FileUtils.write(keyPath, ToolsUtils.getSha256(key));
            //基本信息，即版本号，适合业务等信息
            String keyinfo = Path.Combine(SysUtils.TempFullPath, @"tbwj\enc_tbwj\keyinfo.txt");
            FileUtils.write(keyinfo, SysUtils.DefTxt);
            String infoPath = dataInfoPath();
            String newInfoPath = Path.Combine(SysUtils.TempFullPath, @"tbwj\enc_tbwj\data_info.xml");
            // data_info.xml is copied next to the inner archive, so it sits outside the first
            // encryption layer and is covered only by the second.
            FileUtils.copy(infoPath, newInfoPath);
            //4.需要加密的文件，复制到加密工区，并且执行压缩包文件(加密的关键位置)
            String srcPath = Path.Combine(SysUtils.TempFullPath, "tbwj_temp");
            String destPath = Path.Combine(SysUtils.TempFullPath, @"tbwj\enc_tbwj\work_place");
            // The whole tbwj_temp folder, data XML files included, is copied into work_place and
            // zipped to tbwj.zip.
            FileUtils.copyDirectory(srcPath, destPath);
            //压缩
            String src1Path = Path.Combine(SysUtils.TempFullPath, @"tbwj\enc_tbwj\work_place");
            String dest1Path = Path.Combine(SysUtils.TempFullPath, @"tbwj\enc_tbwj\tbwj.zip");
            ZipUtils.CompressZip(src1Path, dest1Path);
            //5.进行加密
            XTXApp xtxApp = new XTXApp();
            xtxApp.SetUserConfig(8, "off");
            // The session key is the first 24 characters of ToolsUtils.getMd5(key), Base64-encoded
            // by the XTXApp object. getMd5 must return at least 24 characters, or Substring
            // throws.
            String sessionKey = xtxApp.SOF_Base64Encode(ToolsUtils.getMd5(key).Substring(0,24));

            String src = Path.Combine(SysUtils.TempFullPath, @"tbwj\enc_tbwj\tbwj.zip");
            String dest = Path.Combine(SysUtils.TempFullPath, @"tbwj\enc_tbwj\tbwj.denc");
            bool flag = xtxApp.SOF_SymEncryptFile(sessionKey, src, dest);
            
            // On failure the work folder stays in place, and the next call removes it at its
            // start.
            if (!flag){
                ret.Msg_ERR("一次加密失败");
                return ret;
            }
            // Once the first encryption succeeds, the plain zip and the work_place copy are
            // deleted. That leaves key.txt, keyinfo.txt, data_info.xml and tbwj.denc in enc_tbwj.
            FileUtils.deleteFile(src);
            FileUtils.deleteDir(Path.Combine(SysUtils.TempFullPath, @"tbwj\enc_tbwj\work_place"));
            //6.再进行压缩加密
            //如果只有一个部分，则，把基本信息加进来
            //否则暂不做改变
            if (SysUtils.zbwjEncryptList != null)
            {
                // Only a single encrypt entry, such as the all entry from createZbwjEncrypt, is
                // filled in; with several entries data_encrypt.xml stays unchanged. This write
                // goes to tbwj_temp after its copy into work_place was made.
                if (SysUtils.zbwjEncryptList.Count == 1)
                {
                    ZbwjEncrypt encryptBean = SysUtils.zbwjEncryptList.ElementAt(0);
                    encryptBean.Filepath = dest;
                    encryptBean.Keystr = ToolsUtils.getSha256(key);
                    updateZbwjEncrypt(encryptBean);
                }
            }
            String src2Path = Path.Combine(SysUtils.TempFullPath, @"tbwj\enc_tbwj");
            String dest2Path = Path.Combine(SysUtils.TempFullPath, @"tbwj\tbwj_f.zip");
            // The enc_tbwj folder is zipped to tbwj_f.zip and encrypted again with SysUtils.Ka
            // into tbwj.wenc. Opening it therefore takes Ka first and the session key second.
            ZipUtils.CompressZip(src2Path, dest2Path);
            String dest3 = Path.Combine(SysUtils.TempFullPath, @"tbwj\tbwj.wenc");
            flag = xtxApp.SOF_SymEncryptFile(SysUtils.Ka, dest2Path, dest3);
            if (!flag){
                ret.Msg_ERR("二次加密失败");
                return ret;
            }
            //删除二次加密压缩
            FileUtils.deleteFile(dest2Path);
            //7.删除加密工区
            tbworkpath = Path.Combine(SysUtils.TempFullPath, "tbwj");
            FileUtils.deleteDir(tbworkpath);
            ret.Msg_OK("加密成功");
            //一切完成
            return ret;
        }

    }
}

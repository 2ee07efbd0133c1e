/*
 * Static helpers for the file system, the Windows registry and a few JSON lists kept in the app's
 * temp folders. The plain read, write, copy and delete wrappers back the rest of the class. The
 * recently-opened list and the machine edit list are each handled the same way: the matching read
 * method loads the whole list, the caller changes it in memory, and write replaces the file with
 * the result. The list helpers and the parameterless doRelationApp swallow exceptions, so callers
 * get an empty or partial list, or no change, instead of an error. The parameterless doRelationApp
 * walks the configured extensions and calls checkRelation and the two-argument overload for each
 * one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using JalvoFen.ixrabex.ztb.bean;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace JalvoFen.ixrabex.ztb.utils
{
    class FileUtils
    {
        /// <summary>
        /// P/Invoke entry into shell32, called by doRelationApp after it rewrites the registry
        /// keys.
        /// </summary>
        [DllImport("shell32.dll", EntryPoint = "SHChangeNotify")]
        public static extern void SHChangeNotify(uint wEventId, uint uFlags, IntPtr dwItem1, IntPtr dwItem2);
        public static string read(string filePath)
        {
            return File.ReadAllText(filePath);
        }

        public static void write(string filePath, string text)
        {
            File.WriteAllText(filePath, text);
        }

        /// <summary>
        /// FileMode.Create creates the file or truncates an existing one. FileShare.ReadWrite lets
        /// other handles read and write the file while this one has it open, which
        /// File.WriteAllText in write does not allow.
        /// </summary>
        public static void writeNew(string filePath, string text)
        {
            using (FileStream fileStream = new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.ReadWrite))
            {
                using (StreamWriter streamWriter = new StreamWriter(fileStream))
                {
                    streamWriter.Write(text);
                }
            }
        }
        /// <summary>
        /// The third argument is true, so an existing target file is overwritten.
        /// </summary>
        public static void copy(string source, string target)
        {
            File.Copy(source, target, true);
        }
        /// <summary>
        /// Copies the source folder itself into destFolder as a child folder: copyDir("C:\a\src",
        /// "D:\out") yields D:\out\src\.... Each subfolder recurses with destpath as its new
        /// destination. An empty source folder creates nothing. File.Copy is called without the
        /// overwrite flag, so it throws when a target file already exists.
        /// </summary>
        public static void copyDir(string sourceFolder, string destFolder)
        {
            string currentDir = Path.GetFileName(sourceFolder);
            string destpath = Path.Combine(destFolder, currentDir);
            string[] files = Directory.GetFileSystemEntries(sourceFolder);
            foreach (string path in files)
            {
                if (Directory.Exists(path))
                {
                    string dirDir = Path.Combine(destpath, Path.GetFileName(path));
                    if (!Directory.Exists(dirDir))
                    {
                        Directory.CreateDirectory(dirDir);
                    }
                    // The recursive call takes the subfolder's own name from path, so passing
                    // destpath (not dirDir) makes it land at destpath\sub.
                    copyDir(path, destpath);
                }
                else
                {
                    string headFile = Path.Combine(destpath, Path.GetFileName(path));
                    if (!Directory.Exists(destpath))
                    {
                        Directory.CreateDirectory(destpath);
                    }
                    File.Copy(path, headFile);
                }
            }
        }
        /// <summary>
        /// Unlike copyDir, this copies only the contents of sourcePath into targetPath:
        /// copyDirectory("C:\a\src", "D:\out") yields D:\out\.... Existing files are overwritten,
        /// and each subfolder recurses into a same-named folder under the target.
        /// </summary>
        public static void copyDirectory(string sourcePath, string targetPath)
        {
            //获取所源文件目录信息
            DirectoryInfo source = new DirectoryInfo(sourcePath);
            DirectoryInfo target = new DirectoryInfo(targetPath);
            //判断目标目录是否存在，不存在就创建
            if (!target.Exists)
            {
                target.Create();
            }
            //复制目录下所有文件到目标目录
            FileInfo[] files = source.GetFiles();
            foreach (FileInfo file in files)
            {
                //快速复制文件（路径，文件夹路径+文件名，是否覆盖）
                file.CopyTo(Path.Combine(target.FullName, file.Name), true);
            }
            //复制目录下的所有目录及其文件
            DirectoryInfo[] dirs = source.GetDirectories();
            foreach (DirectoryInfo dir in dirs)
            {
                string newTarPath = Path.Combine(target.FullName, dir.Name);
                //递归调用
                copyDirectory(dir.FullName, newTarPath);
            }
        }
        public static void createDir(string path)
        {
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
        }
        /// <summary>
        /// Checks files only, so a path that names a directory returns false.
        /// </summary>
        public static bool exists(string path)
        {
            return File.Exists(path);
        }
        /// <summary>
        /// Deletes the folder recursively. Any failure is ignored, so a locked file can leave the
        /// folder partly deleted without the caller knowing.
        /// </summary>
        public static void deleteDir(string dirPath)
        {
            DirectoryInfo di = new DirectoryInfo(dirPath);
            if (di.Exists)
            {
                try
                {
                    di.Delete(true);
                }
                catch (Exception)
                {
                }
            }
        }
        /// <summary>
        /// Only exceptions from File.Delete itself reach the caller. A missing file is a no-op.
        /// </summary>
        public static void deleteFile(string filePath)
        {
            if (exists(filePath))
            {
                File.Delete(filePath);
            }
        }

        /// <summary>
        /// Reads recently.json from the temp path as a JSON array of objects with "name" and
        /// "path". A missing file, bad JSON or a missing key stops the read, and the caller gets
        /// whatever entries were built before that point, or an empty list.
        /// </summary>
        public static List<FileBean> recentlyFiles()
        {
            List<FileBean> list = new List<FileBean>();
            try
            {
                string path = Path.Combine(SysUtils.TempPath, "recently.json");
                string json = read(path);
                LitJson.JsonData ja = LitJson.JsonMapper.ToObject(json);
                foreach (LitJson.JsonData jo in ja)
                {
                    FileBean fileBean = new FileBean();
                    fileBean.Name = jo["name"].ToString();
                    fileBean.Path = jo["path"].ToString();
                    list.Add(fileBean);
                }
            }
            catch (Exception)
            {
            }
            return list;
        }

        /// <summary>
        /// Removes any earlier entry whose Path matches, then appends fb, so the newest entry is
        /// last and each path appears at most once after this save. Breaking right after Remove
        /// keeps the foreach from touching the changed list.
        /// </summary>
        public static void saveRecentlyFiles(FileBean fb)
        {
            List<FileBean> list = recentlyFiles();
            try
            {
                foreach (FileBean fileBean in list)
                {
                    if (ToolsUtils.equals(fb.Path, fileBean.Path))
                    {
                        list.Remove(fileBean);
                        break;
                    }
                }
                string path = Path.Combine(SysUtils.TempPath, "recently.json");
                list.Add(fb);
                string json = ToolsUtils.toJson(list);
                write(path, json);
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Same match-by-Path removal as saveRecentlyFiles, then rewrites the file without adding
        /// anything. An unknown path rewrites the list unchanged.
        /// </summary>
        public static void deleteRecentlyFiles(FileBean fb)
        {
            List<FileBean> list = recentlyFiles();
            try
            {
                foreach (FileBean fileBean in list)
                {
                    if (ToolsUtils.equals(fb.Path, fileBean.Path))
                    {
                        list.Remove(fileBean);
                        break;
                    }
                }
                string path = Path.Combine(SysUtils.TempPath, "recently.json");
                string json = ToolsUtils.toJson(list);
                write(path, json);
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Deletes every subfolder of the temp path that has no tbwj_temp\data_info.xml inside it.
        /// The inner try keeps one failing folder from stopping the rest.
        /// </summary>
        public static void cleanRecentlyFiles()
        {
            try
            {
                DirectoryInfo di = new DirectoryInfo(SysUtils.TempPath);
                DirectoryInfo[] dirs = di.GetDirectories();
                foreach (DirectoryInfo aDir in dirs)
                {
                    try
                    {
                        string xmlpath = Path.Combine(SysUtils.TempPath, aDir.Name + "\\tbwj_temp\\data_info.xml");
                        if (!exists(xmlpath))
                        {
                            deleteDir(Path.Combine(SysUtils.TempPath, aDir.Name));
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Registers a file association under HKEY_CLASSES_ROOT. For ".abc" it writes key ".abc"
        /// with default value "abc_auto_file" and Content Type "application/abc", plus key
        /// "abc_auto_file" with a DefaultIcon and a shell\open\command that runs the app quoted
        /// with "%1". Nothing happens if the app path does not exist. Registry errors are not
        /// caught here.
        /// </summary>
        public static void doRelationApp(string appPathString, string fileTypeName)
        {
            if (File.Exists(appPathString))
            {
                var typeName = fileTypeName.Replace(".", "");
                var subKeyName = typeName + "_auto_file";   //与.XXX对应的键名
                var contentType = "application/" + typeName; //MIME定义，经验
                string value = "\"" + appPathString + "\" \"%1\"";  //右键菜单操作命令,最后为你启动器命令
                // Both keys are deleted before being rebuilt, so values left by any earlier
                // handler are not mixed into the new ones.
                RegistryKey handlerKey = Registry.ClassesRoot.OpenSubKey(subKeyName);
                if (handlerKey != null)
                {
                    handlerKey.Close();
                    Registry.ClassesRoot.DeleteSubKeyTree(subKeyName);
                }
                RegistryKey extKey = Registry.ClassesRoot.OpenSubKey(fileTypeName);
                if (extKey != null)
                {
                    extKey.Close();
                    Registry.ClassesRoot.DeleteSubKeyTree(fileTypeName);
                }
                extKey = Registry.ClassesRoot.CreateSubKey(fileTypeName);
                extKey.SetValue("", subKeyName);
                extKey.SetValue("Content Type", contentType);

                handlerKey = Registry.ClassesRoot.CreateSubKey(subKeyName);
                handlerKey.SetValue("", subKeyName);
                RegistryKey icon = handlerKey.CreateSubKey("DefaultIcon");
                // The icon is expected next to the executable as wz.ico. The value is written
                // whether or not that file exists.
                string iconPath =Path.Combine(Path.GetDirectoryName(appPathString),"wz.ico");
                icon.SetValue("", iconPath);
                RegistryKey exeKey = handlerKey.CreateSubKey(@"shell\open\command");
                exeKey.SetValue("", value);
                exeKey.Close();
                icon.Close();
                extKey.Close();
                handlerKey.Close();
                SHChangeNotify(0x8000000, 0, IntPtr.Zero, IntPtr.Zero);
            }
        }
        /// <summary>
        /// Reports only whether the key exists. For an extension this does not check that its
        /// handler key or command is present.
        /// </summary>
        public static bool checkRelation(string keyName)
        {
            RegistryKey key = Registry.ClassesRoot.OpenSubKey(keyName);
            key?.Close();
            return key != null;
        }

        /// <summary>
        /// SysUtils.Extension is split on ";" and each "*" is stripped, so "*.abc;*.def" gives
        /// ".abc" and ".def". Only extensions without an existing key are registered, and any
        /// failure ends the loop silently.
        /// </summary>
        public static void doRelationApp()
        {
            try
            {
                string[] exts = ToolsUtils.split(SysUtils.Extension, ";");
                foreach (string e in exts)
                {
                    string ext = e.Replace("*", "");
                    if (ToolsUtils.isNotBlank(ext))
                    {
                        string exePath = Application.ExecutablePath;
                        bool exists = checkRelation(ext);
                        if (!exists)
                        {
                            doRelationApp(exePath, ext);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Reads tbwj_temp\save_list.json under TempFullPath. Path.Combine over a single element
        /// returns that string unchanged. As in recentlyFiles, any missing key or parse error
        /// returns the records built so far.
        /// </summary>
        public static List<MachineBean> readEditList()
        {
            List<MachineBean> list=new List<MachineBean>();
            try
            {
                string saveListPath = System.IO.Path.Combine(new string[] { SysUtils.TempFullPath + "\\tbwj_temp\\save_list.json" });
                string json = read(saveListPath);
                LitJson.JsonData ja = LitJson.JsonMapper.ToObject(json);
                foreach (LitJson.JsonData jo in ja)
                {
                    MachineBean machineBean=new MachineBean();
                    machineBean.Xmid = jo["xmid"].ToString();
                    machineBean.Xmname = jo["xmname"].ToString();
                    machineBean.Bdid = jo["bdid"].ToString();
                    machineBean.Bdname = jo["bdname"].ToString();
                    machineBean.Cpuid = jo["cpuid"].ToString();
                    machineBean.Diskid = jo["diskid"].ToString();
                    machineBean.Disktype = jo["disktype"].ToString();
                    machineBean.Macaddr = jo["macaddr"].ToString();
                    machineBean.Computername = jo["computername"].ToString();
                    machineBean.Sysname = jo["sysname"].ToString();
                    machineBean.Mainboard = jo["mainboard"].ToString();
                    machineBean.Networkip = jo["networkip"].ToString();
                    machineBean.Lasttime = jo["lasttime"].ToString();
                    list.Add(machineBean);
                }
            }
            catch(Exception)
            {

            }
            return list;
        }
        /// <summary>
        /// Appends a new record on every call, with no check for duplicates, so the file grows by
        /// one entry per save. The record combines the current SysUtils.zbwjInfo ids with machine
        /// details and the network IP. getNetworkIP performs an HTTP request, so this call can
        /// block on the network.
        /// </summary>
        public static void saveEditList()
        {
            List<MachineBean> list = readEditList();
            try
            {
                MachineBean machineBean = new MachineBean();
                machineBean.Xmid =SysUtils.zbwjInfo.Xmid;
                machineBean.Xmname = SysUtils.zbwjInfo.Xmname;
                machineBean.Bdid = SysUtils.zbwjInfo.Bdid;
                machineBean.Bdname = SysUtils.zbwjInfo.Bdname;
                machineBean.Cpuid = MachineUtils.getCPUSerialNumber(false);
                machineBean.Diskid = MachineUtils.getHardDiskSn(false);
                machineBean.Disktype = MachineUtils.getHardDiskType(false);
                machineBean.Macaddr = MachineUtils.getMacByWmi(false);
                machineBean.Computername = MachineUtils.getUserName(false);
                machineBean.Sysname = MachineUtils.getSystemName(false);
                machineBean.Mainboard = MachineUtils.getMainBoard(false);
                machineBean.Lasttime = ToolsUtils.getTimeStr();
                machineBean.Networkip = getNetworkIP();
                string saveListPath = System.IO.Path.Combine(new string[] { SysUtils.TempFullPath + "\\tbwj_temp\\save_list.json" });
                list.Add(machineBean);
                string json = ToolsUtils.toJson(list);
                write(saveListPath, json);
            }
            catch (Exception)
            {
                
            }
        }

        /// <summary>
        /// Sends a GET request with the current Bdid as the tk parameter. Returns data only when
        /// the JSON reply has stat equal to 1. A timeout, another stat value or an unparsable reply
        /// yields "".
        /// </summary>
        public static string getNetworkIP()
        {
            string ip = "";
            string networkAddr = "http://apps.toolvendor.example/api/tools/v_ip?tk="+ SysUtils.zbwjInfo.Bdid;
            Dictionary<string, string> headers = new Dictionary<string, string>();
            string responseString = HttpClientUtils.doGetData(networkAddr, headers, 1);
            if (responseString != SysUtils.Err_TimeOut)
            {
                try
                {
                    LitJson.JsonData responseObj = LitJson.JsonMapper.ToObject(responseString);
                    // LitJson's explicit int conversion throws if stat is not an integer, and the
                    // catch below then leaves ip empty.
                    int stat = (int)responseObj["stat"];
                    if (stat == 1)
                    {
                        ip = responseObj["data"].ToString();
                    }
                }
                catch (Exception)
                {
                }
            }
            return ip;
        }
    }
}

/*
 * Keeps the whole program's shared state in static fields: fixed names and messages, paths worked
 * out at start-up, platform data and the data of the open bid. initApplication must run first,
 * because appDir and TempPath are null until it does and INIUtils finds config.ini through appDir.
 * Every window reads and writes the bid fields. BidFileTests show that TempFullPath goes back to
 * null when the bid is closed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using JalvoFen.ixrabex.ztb.bean;

namespace JalvoFen.ixrabex.ztb.utils
{
    /// <summary>
    /// The program's settings and the state of the bid file that is open.
    /// </summary>
    class SysUtils
    {
        public static String AppName = "投标工具";
        public static String AppExeName = "JalvoFen.exe";
        public static String version = "1.0.0";
        public static String HtmlName = "html";
        //投标文件(打开对话框的格式), 加密投标文件
        public static String Extension = "*.tbwj";
        public static String JmExtension = ".etbwj";
        public static String JmExtensionOpen = "*.etbwj";
        public static String ServerUpdateUrl = "http://update.toolvendor.example/tbgj/version.json";
        /// <summary>
        /// HttpClientUtils returns exactly this text when no try succeeds, so a caller tells a
        /// failure by comparing the result with it.
        /// </summary>
        public static String Err_TimeOut = "ERR_TIMEOUT";
        public static String NetworkError = "网络连接失败,请检查网络后重试";
        public static String MachineTips = "无法读取本机机器码(CPU、硬盘、网卡),请检查系统环境";
        //二次加密的会话密钥(base64)
        public static String Ka = "SmFsdm9GZW4tdGJnai1vdXRlci1rZXk=";
        //加密工区 keyinfo.txt 的内容
        public static String DefTxt = AppName + " " + version;

        public static String appDir;
        public static String TempPath;
        public static String TempFullPath;
        public static String TbwjTempId;
        public static String TbwjFileSource;
        public static String OpenDirectFilePath;
        public static int exit = 0;
        public static int runing = 0;

        //平台(版本服务器)
        public static String PlatformCode = "";
        public static String SignType = "";
        public static String BjcaAppId = "";
        public static String TbbjName = "";
        public static String TbbjRegion = "";
        /// <summary>
        /// Both lists start empty rather than null, so they can be walked before any platform data
        /// is loaded.
        /// </summary>
        public static List<PlatformBean> PlatformList = new List<PlatformBean>();
        public static List<FileBean> SoftWareList = new List<FileBean>();

        public static List<String> OpenTbwjTempList = new List<String>();
        public static List<String> DecryptTbwjList = new List<String>();

        /// <summary>
        /// Null until something assigns it, whereas the lists below start empty.
        /// </summary>
        public static ZbwjInfo zbwjInfo;
        public static List<ZbwjStruct> zbwjStructList = new List<ZbwjStruct>();
        public static List<ZbwjPsgzParent> zbwjPsgzList = new List<ZbwjPsgzParent>();
        public static List<ZbwjEncrypt> zbwjEncryptList = new List<ZbwjEncrypt>();

        public static void initApplication()
        {
            // Assembly.Location is the loaded assembly's file, so appDir is the folder it sits in,
            // and config.ini is looked for there.
            appDir = Path.GetDirectoryName(typeof(SysUtils).Assembly.Location);
            //程序自己的临时目录: cleanRecentlyFiles 会删除其中的目录
            TempPath = Path.Combine(Path.GetTempPath(), "JalvoFen");
            FileUtils.createDir(TempPath);
            // This call must stay after appDir is set, because INIUtils builds the config.ini path
            // from it. A missing file or key leaves PlatformCode empty.
            PlatformCode = INIUtils.Read("PlatformCode");
        }
    }
}

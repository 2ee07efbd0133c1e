/*
 * Static helpers for a WinForms client: conversions, dialogs and a shared progress window,
 * DataGridView check and search handling, hashing, window placement, registry and COM setup,
 * HTML-to-PDF export, and an update check. checkVersion stamps the update URL using
 * getMilliseconds, loads the JSON reply into SysUtils lists, compares versions segment by segment,
 * and may start LiveUpdate.exe with arguments escaped by quoteArgument. doSearch resets checks
 * through doChecked and brackets its filtering with showProcess and closeProcess, which share the
 * static mpw window. The wait helpers sleep in 10 ms slices, pump messages with
 * Application.DoEvents, and stop early on SysUtils flags.
 */
using LitJson;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Spire.Pdf;
using Spire.Pdf.HtmlConverter;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using JalvoFen.ixrabex.ztb.bean;
using JalvoFen.ixrabex.ztb.window;

namespace JalvoFen.ixrabex.ztb.utils
{
    class ToolsUtils
    {
        


        /// <summary>
        /// 从cookie中取值
        /// </summary>
        /// <param name="cookies">cookie字符串</param>
        /// <param name="name">名称</param>
        /// <returns></returns>
        public static string getCookie(string cookies, string name)
        {
            // Splits on every ';' and then splits each piece only at its first '=', so a value
            // that holds '=' stays whole: in "a=1; tok=x=y", asking for "TOK" returns "x=y". Names
            // are trimmed and compared in lower case, and the first match wins. An empty string
            // comes back when nothing matches.
            string[] spCookies = Regex.Split(cookies, ";", RegexOptions.IgnoreCase);
            foreach (string spCookie in spCookies)
            {
                string[] nameValue = spCookie.Split(new char[] { '=' }, 2);
                if (nameValue.Length == 2 && name.Trim().ToLower() == nameValue[0].Trim().ToLower())
                {
                    return nameValue[1].Trim();
                }
            }
            return string.Empty;
        }
        public static string formatWbDateStr(string str)
        {//如Tue Feb 19 10:24:55 +0800 2019
            // Only the literal "+0800" is rewritten, to "UTC+0800", so that it fits the pattern in
            // strToDate; a string that already holds "UTC" is left as it is.
            if (str.IndexOf("UTC") == -1)
            {
                return str.Replace("+0800", "UTC+0800");
            }
            return str;
        }

        public static DateTime strToDate(string dateStr)
        {
            // 'UTC' and '00' are literals and zz reads the signed hour offset, so "UTC+0800"
            // parses as +08 hours. An offset with nonzero minutes does not fit, and ParseExact
            // throws FormatException. Because an offset is present and no style flags are given,
            // the result comes back in the machine's local time.
            string format = "ddd MMM d HH:mm:ss 'UTC'zz'00' yyyy";
            // A fixed en-US culture lets abbreviations such as Tue and Feb parse whatever the
            // machine's language is.
            CultureInfo culture = CultureInfo.CreateSpecificCulture("en-US");

            return DateTime.ParseExact(ToolsUtils.formatWbDateStr(dateStr), format, culture);
        }

        public static string dateToStr(DateTime date)
        {


            // Minute precision: a time of 10:24:55 is written as 10:24.
            return date.ToString("yyyy-MM-dd HH:mm");
        }

        public static string dateTimeToStr(DateTime date)
        {
            return date.ToString("yyyy-MM-dd HH:mm:ss");
        }

        public static string getTimeStr()
        {
            return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        }

        /// <summary>
        /// isBlank
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static bool isBlank(string str)
        {
            // True for null, for an empty string and for whitespace only; isNotBlank is the exact
            // negation.
            if (str == null || str.Trim().Length == 0)
            {
                return true;
            }
            return false;
        }

        public static bool isNotBlank(string str)
        {
            if (str != null && str.Trim().Length > 0)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// trim
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string trim(string str)
        {
            // Null becomes an empty string, so the result can be passed straight to string
            // methods.
            if (str != null)
            {
                return str.Trim();
            }
            return "";
        }
        public static string proceXml(string str)
        {
            if (str != null)
            {
                // The first alternative removes whitespace between a '>' and the next '<'. The
                // second removes a run of characters other than '<' and '.' that sits between a
                // '>' and a closing tag. Traced: "<a> <b>x</b></a>" becomes "<a><b></b></a>",
                // while text containing a dot, such as "1.5", is kept.
                string matchStr2 = @"((?<=>)[\s]+(?=<))|((?<=\>)[^<.]+(?=\<\/))";
                return Regex.Replace(str, matchStr2, "", RegexOptions.Compiled);
            }
            return "";

        }
        /// <summary>
        /// 毫秒数
        /// </summary>
        /// <returns></returns>
        public static long getMilliseconds()
        {
            // Measures from 1970-01-01 00:00 parsed without a zone against the local clock, so the
            // count follows local time rather than UTC. checkVersion appends it to the update URL
            // so each request differs.
            TimeSpan ts = DateTime.Now - DateTime.Parse("1970-01-01 00:00:00");
            return (long)ts.TotalMilliseconds;
        }
        /// <summary>
        /// 提示
        /// </summary>
        /// <param name="msg"></param>
        public static void showMessage(string msg)
        {
            // Modal: the calling thread waits until the box is closed. showError is the same but
            // uses a warning icon.
            MessageBox.Show(msg, "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
        public static void showError(string msg)
        {
            MessageBox.Show(msg, "警告", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
        /// <summary>
        /// 休眠
        /// </summary>
        /// <param name="millisecond"></param>
        public static void sleep(int millisecond)
        {
            // Waits in 10 ms slices, so the time is rounded down to a multiple of 10: 95 gives 9
            // slices, about 90 ms, and anything below 10 gives none. Pumping messages between
            // slices keeps the UI responsive when the caller is on the UI thread.
            int count = millisecond / 10;
            for (int i = 0; i < count; i++)
            {
                // Leaves as soon as SysUtils.exit is 1, so a long wait does not hold up shutdown.
                if (SysUtils.exit == 1) break;
                Thread.Sleep(10);
                Application.DoEvents();
            }
            // This final pump runs even when the loop did nothing, so a short or interrupted call
            // still processes pending messages.
            Application.DoEvents();
        }
        /// <summary>
        /// 休眠并且运行中，main放开了，时间需要缩短
        /// </summary>
        /// <param name="millisecond"></param>
        public static void sleepRuning(int millisecond)
        {
            int count = millisecond / 10;
            for (int i = 0; i < count; i++)
            {
                if (SysUtils.exit == 1) break;
                // Returns as soon as SysUtils.runing drops to 0. Unlike sleep, this method does
                // not pump messages a final time.
                if (SysUtils.runing == 0) return;
                Thread.Sleep(10);
                Application.DoEvents();
            }
        }

        /// <summary>
        /// 延迟函数(需延迟时间如2.5秒，实际调用Delay(250))
        /// </summary>
        /// <param name="mm">(单位为0.01秒)</param>
        public static void Delay(int mm)
        {

           
                // The argument is in hundredths of a second, so multiplying by 10 gives
                // milliseconds: Delay(250) waits 2500 ms.
                mm *= 10;
                DateTime now = DateTime.Now;
                // Spins without sleeping and calls DoEvents on each pass until the deadline taken
                // at entry has passed. Unlike sleep, it ignores the SysUtils flags.
                while (now.AddMilliseconds(mm) > DateTime.Now)
                {
                    Application.DoEvents();
                }
            
         
        }
        /// <summary>
        /// 显示调试信息
        /// </summary>
        /// <param name="title"></param>
        /// <param name="content"></param>
        public static void showDebugWindow(string title, string content)
        {

            // ShowDialog blocks until the debug window is closed.
            DebugWindow debugWindow = new DebugWindow(content, title);
            debugWindow.ShowDialog();

        }

        public static string DateString()
        {
            DateTime dt = DateTime.Now;
            // Builds yyyyMMdd by hand and pads a month or day below 10 with a leading zero, so
            // month 3 becomes "03".
            string strDate = dt.Year.ToString();
            strDate += (dt.Month < 10 ? "0" : "") + dt.Month.ToString();
            strDate += (dt.Day < 10 ? "0" : "") + dt.Day.ToString();
            return strDate;
        }

        /// <summary>
        /// 将字符串转换为时间
        /// </summary>
        /// <param name="date"></param>
        /// <returns></returns>
        public static DateTime parseDate(string date)
        {
            // Uses the current culture's date formats. A null string gives DateTime.MinValue, and
            // text that cannot be parsed throws FormatException.
            return Convert.ToDateTime(date);
        }

        /// <summary>
        /// 将现在时间和日期对比大小（字符串格式）
        /// </summary>
        /// <param name="date">时间字符串</param>
        /// <returns></returns>
        public static int compareNow(string date)
        {
            DateTime result1 = parseDate(date);
            System.DateTime now = System.DateTime.Now;
            // Negative when date is earlier than now, zero when they are equal, and positive when
            // date is later. Compare looks only at ticks, not at the DateTime kind.
            return DateTime.Compare(result1, now);
        }
        /// <summary>
        /// 将现在时间和日期对比大小（字符串格式）
        /// </summary>
        /// <param name="date">时间对象</param>
        /// <returns></returns>
        public static int compareNow(DateTime date1)
        {
            System.DateTime now = System.DateTime.Now;
            return DateTime.Compare(date1, now);
        }
        /// <summary>
        /// 将现在时间和日期对比大小
        /// </summary>
        /// <param name="date1"></param>
        /// <param name="date2"></param>
        /// <returns></returns>
        public static int compare(DateTime date1, DateTime date2)
        {
            return DateTime.Compare(date1, date2);
        }


        /// <summary>
        /// 将两个日期字符串对比大小
        /// </summary>
        /// <param name="str1"></param>
        /// <param name="str2"></param>
        /// <returns></returns>
        public static int compareDateStrings(string str1,string str2)
        {
            // Negative when str1 is earlier, zero when the dates are equal, and positive when str1
            // is later. Either string failing to parse throws, as in parseDate.
            DateTime result1 = parseDate(str1);
            DateTime result2 = parseDate(str2);
            return DateTime.Compare(result1, result2);
        }
        /// <summary>
        /// 字符串转数字
        /// </summary>
        /// <param name="str"></param>
        /// <param name="defint"></param>
        /// <returns></returns>
        public static int strToInt(string str, int defint)
        {
            // Any failure falls back to defint: null, non-numeric text, or a value outside the int
            // range. So "12a" and "3000000000" both return defint.
            try
            {
                return int.Parse(str);
            }
            catch (Exception ex)
            {
            }
            return defint;
        }
        public static long strToLong(string str, long defint)
        {
            try
            {
                return long.Parse(str);
            }
            catch (Exception ex)
            {
            }
            return defint;
        }

        public static double strToDouble(string str, double defint)
        {
            try
            {
                // Parses with the current culture, so the character that counts as the decimal
                // separator depends on the machine. Failures return defint.
                return double.Parse(str);
            }
            catch (Exception ex)
            {
            }
            return defint;
        }

        /// <summary>
        /// 清除DataGridView数据，并使用事件清除
        /// </summary>
        /// <param name="dataGridView1"></param>
        public static void clearDataGridView(DataGridView dataGridView1)
        {
            // Detaching the data source first leaves the grid unbound; RemoveAt throws on rows of
            // a bound grid.
            dataGridView1.DataSource = null;
            // Removing from the last row down keeps the remaining indexes valid. DoEvents after
            // each removal lets the grid repaint during a long clear.
            for (int i = dataGridView1.Rows.Count - 1; i >= 0; i--)
            {
                dataGridView1.Rows.RemoveAt(i);
                Application.DoEvents();
            }
            Application.DoEvents();
        }


        /// <summary>
        /// DataGridView的全选功能
        /// </summary>
        /// <param name="dataGridView"></param>
        /// <param name="checkBox"></param>
        public static void doChecked(DataGridView dataGridView, CheckBox checkBox)
        {
            for (int i = dataGridView.Rows.Count - 1; i >= 0; i--)
            {
                // Column 0 must hold check-box cells and column 1 a non-null value, or the cast or
                // ToString throws. Visible rows whose column 1 text lacks "只读" follow the check
                // box; hidden rows and rows marked read-only are set to unchecked.
                DataGridViewCheckBoxCell cell = (DataGridViewCheckBoxCell)dataGridView.Rows[i].Cells[0];
                string appName = dataGridView.Rows[i].Cells[1].Value.ToString();
                if (dataGridView.Rows[i].Visible && !appName.Contains("只读"))
                {
                    cell.Value = checkBox.Checked;
                }
                else
                {
                    cell.Value = false;
                }
            }
        }
        public static bool checkVersion()
        {
            bool flag = false;
            string path = AppDomain.CurrentDomain.BaseDirectory;

            try
            {
                // A _t parameter holding the current milliseconds makes each request URL unique.
                // It is joined with '&' when the URL already has a query and with '?' otherwise.
                string versionVerifyUrl = SysUtils.ServerUpdateUrl;
                string url = string.Empty;
                if (versionVerifyUrl != null && versionVerifyUrl.Contains("?"))
                {
                    url = SysUtils.ServerUpdateUrl + "&_t=" + getMilliseconds().ToString();
                }
                else
                {
                    url = SysUtils.ServerUpdateUrl + "?_t=" + getMilliseconds().ToString();
                }

                Dictionary<string, string> headers = new Dictionary<string, string>();
                string result = HttpClientUtils.doGetData(url, headers,1);
                // Only the timeout marker counts as a network failure here. Any other reply is
                // parsed as JSON; a reply that is not valid JSON ends in the catch below, with no
                // update.
                if (result != SysUtils.Err_TimeOut)
                {
                    try
                    {
                        // version, dlurl, force, describe and software are required. A missing key
                        // throws, the inner catch swallows it, and checkVersion returns false.
                        JsonData datas = JsonMapper.ToObject(result);
                        string version = datas["version"].ToString();
                        string dlurl = datas["dlurl"].ToString();
                        // force must be a JSON integer for this cast; a quoted "1" throws and
                        // skips the rest of the check.
                        int force = (int)datas["force"];
                        string describe = datas["describe"].ToString();

                        // tbbjname and tbbjregion are optional. Each overwrites its SysUtils value
                        // only when present and not null.
                        if (datas.ContainsKey("tbbjname") && datas["tbbjname"] != null)
                        {
                            SysUtils.TbbjName = datas["tbbjname"].ToString();
                        }
                        if (datas.ContainsKey("tbbjregion") && datas["tbbjregion"] != null)
                        {
                            SysUtils.TbbjRegion = datas["tbbjregion"].ToString();
                        }



                        // The list is cleared and rebuilt from the reply, so entries from an
                        // earlier call do not remain.
                        SysUtils.SoftWareList.Clear();
                        var softList = datas["software"];
                        foreach (JsonData soft in softList)
                        {
                            string name = soft["name"].ToString();
                            string program = soft["program"].ToString();
                            string apath = soft["path"].ToString();
                            string adescribe = soft["describe"].ToString();
                            // required is parsed from its text form, so both 1 and "1" are
                            // accepted in the JSON; any other text throws.
                            int required =int.Parse( soft["required"].ToString());

                            FileBean fileBean = new FileBean();
                            fileBean.Name = name;
                            fileBean.Program = program;
                            fileBean.Path = apath;
                            fileBean.Describe = adescribe;
                            fileBean.Required = required;

                            SysUtils.SoftWareList.Add(fileBean);
                        }

                        // The platform list has its own try block, so a missing or malformed
                        // platformlist does not stop the version comparison. On such an error, the
                        // list keeps the platforms added before the failure.
                        try
                        {
                            SysUtils.PlatformList.Clear();
                            var platformlist = datas["platformlist"];
                            foreach (JsonData platform in platformlist)
                            {
                                PlatformBean platformBean = new PlatformBean();
                                platformBean.Name = platform["name"].ToString();
                                platformBean.Code = platform["code"].ToString();
                                platformBean.SignType = platform["signType"].ToString();
                                platformBean.BjcaAppId = platform["bjcaAppId"].ToString();
                                var softlist = platform["softlist"];
                                foreach (JsonData soft in softlist)
                                {
                                    string name = soft["name"].ToString();
                                    string program = soft["program"].ToString();
                                    string apath = soft["path"].ToString();
                                    string adescribe = soft["describe"].ToString();
                                    int required = int.Parse(soft["required"].ToString());

                                    FileBean fileBean = new FileBean();
                                    fileBean.Name = name;
                                    fileBean.Program = program;
                                    fileBean.Path = apath;
                                    fileBean.Describe = adescribe;
                                    fileBean.Required = required;
                                    platformBean.SoftList.Add(fileBean);
                                }
                                SysUtils.PlatformList.Add(platformBean);
                            }
                        }
                        catch (Exception ex)
                        {
                        }

                        //逐段比较版本号(1.9.9 < 2.0)
                        long vInt = 0, vInt2 = 0;
                        // Each dot-separated segment is compared as a number until two segments
                        // differ; non-numeric and missing segments count as 0. Local 1.9.9 against
                        // 2.0 stops at the first segment with 1 < 2. 2.0 against 2.0.1 reaches the
                        // third segment, where 0 < 1. 2.0 against 2.0.0 ends equal, and nothing
                        // happens.
                        string[] parts = SysUtils.version.Split('.'), parts2 = version.Split('.');
                        for (int i = 0; i < Math.Max(parts.Length, parts2.Length) && vInt == vInt2; i++)
                        {
                            vInt = i < parts.Length ? strToLong(parts[i], 0) : 0;
                            vInt2 = i < parts2.Length ? strToLong(parts2[i], 0) : 0;
                        }
                        // An update is offered only when the server version is higher; equal or
                        // lower versions leave flag false.
                        if (vInt < vInt2)
                        {
                            // force 1 skips the question and shows describe only when it is not
                            // blank. Any other value lets the user decline in the OK/Cancel box.
                            if (force == 1)
                            {
                                flag = true;
                                if (isNotBlank(describe))
                                {
                                    showMessage(describe);
                                }
                            }
                            else
                            {
                                DialogResult dr = MessageBox.Show(describe, "提示", MessageBoxButtons.OKCancel, MessageBoxIcon.Information);
                                if (DialogResult.OK == dr)
                                {
                                    flag = true;
                                }
                            }
                            // The download URL and SysUtils.AppExeName are passed to
                            // LiveUpdate.exe as quoted arguments. flag is already true here, so if
                            // starting the process throws, the inner catch still leaves
                            // checkVersion returning true.
                            if (flag)
                            {
                                //启动新更新程序
                                Process.Start("LiveUpdate.exe", quoteArgument(dlurl) + " " + quoteArgument(SysUtils.AppExeName));
                            }
                        }

                    }
                    catch (Exception ex)
                    {

                    }
                }
                else
                {
                    // Only a timed-out request shows the network error message, and checkVersion
                    // then returns false.
                    showError(SysUtils.NetworkError);
                }


            }
            catch
            {
            }

            return flag;
        }
        public static string quoteArgument(string arg)
        {
            // Escapes for the usual Windows command-line parsing, counting backslashes until the
            // next character is known. Before a quote, the backslashes are doubled and one more is
            // added to escape the quote. Before other characters, they stay as they are, and
            // before the closing quote they are doubled. So a"b becomes "a\"b", C:\dir\ becomes
            // "C:\dir\\", and null gives "".
            StringBuilder sb = new StringBuilder("\"");
            int backslashes = 0;
            foreach (char c in arg ?? string.Empty)
            {
                if (c == '\\')
                {
                    backslashes++;
                    continue;
                }
                if (c == '"')
                {
                    sb.Append('\\', backslashes * 2 + 1);
                }
                else
                {
                    sb.Append('\\', backslashes);
                }
                sb.Append(c);
                backslashes = 0;
            }
            sb.Append('\\', backslashes * 2);
            sb.Append('"');
            return sb.ToString();
        }
        public static void doSearch(DataGridView dataGridView, string wd, string tip)
        {
            bool found = false;
            // An empty grid only shows tip and returns before the progress window opens.
            if (dataGridView.Rows.Count == 0)
            {
                showMessage(tip);
                return;
            }
            showProcess("搜索中,请稍候...");
            // Unchecks every row first, since the bool overload is called with false.
            doChecked(dataGridView, false);
            int count = dataGridView.ColumnCount;
            for (int i = 0; i < dataGridView.Rows.Count; i++)
            {
                // Column 0 holds the check box and is skipped. A row becomes visible when any
                // later column contains wd (case-sensitive) and is hidden otherwise; an empty wd
                // shows every row. Cell values are trimmed but wd is not, and a null cell value
                // makes ToString throw.
                for (int j = 1; j < count; j++)
                {
                    string val = dataGridView.Rows[i].Cells[j].Value.ToString().Trim();
                    if ((wd.Length == 0) || val.Contains(wd))
                    {
                        found = true;
                        dataGridView.Rows[i].Visible = true;
                        break;

                    }
                    else
                    {
                        dataGridView.Rows[i].Visible = false;
                    }

                }
            }
            // found stays false only when no row matched, and then the no-results message appears.
            closeProcess();
            if (!found)
            {
                showMessage("无搜索结果.");
            }
        }

        /// <summary>
        /// The single progress window shared by showProcess and closeProcess; null means none is
        /// open.
        /// </summary>
        private static ProcessWindow mpw;
        public static void showProcess(string text)
        {
            if (mpw == null)
            {
                // The window is created on the thread of the first open form through Invoke, which
                // blocks until creation finishes. If the constructor or Show throws, mpw stays
                // null and the error is dropped.
                Form form_parent = getFirstForm();
                if (form_parent != null)
                {
                    form_parent.Invoke(new Action(() =>
                    {
                        try
                        {
                            Application.DoEvents();
                            mpw = new ProcessWindow(text);
                            Application.DoEvents();
                            mpw.Show();

                        }
                        catch (Exception ex)
                        {

                        }
                    }));
                }
                else
                {
                    showError("不能初始化进度窗口");
                }

            }
            else
            {
                // When a window is already open, only its text changes, so repeated calls do not
                // stack windows.
                mpw.setTipText(text);
            }
        }
        public static void closeProcess()
        {
            if (mpw != null)
            {
                // Clearing the field lets the next showProcess create a fresh window.
                mpw.closeWindow();
                mpw = null;
            }
        }
        public static void doChecked(DataGridView dataGridView, bool checkState)
        {
            for (int i = dataGridView.Rows.Count - 1; i >= 0; i--)
            {
                // Same rule as the check-box overload, except that the read-only marker is looked
                // for in column 2 instead of column 1, and the new state comes from checkState.
                DataGridViewCheckBoxCell cell = (DataGridViewCheckBoxCell)dataGridView.Rows[i].Cells[0];
                string appName = dataGridView.Rows[i].Cells[2].Value.ToString();
                if (dataGridView.Rows[i].Visible && !appName.Contains("只读"))
                {
                    cell.Value = checkState;
                }
                else
                {
                    cell.Value = false;
                }
            }

        }

        /// <summary>
        /// md5加密算法
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string getMd5(string str)
        {
            try
            {
                // Returns the MD5 digest of the UTF-8 bytes as 32 lowercase hex characters. On any
                // exception, for example a null str, it returns "-" instead.
                System.Security.Cryptography.MD5 md5Hasher = new System.Security.Cryptography.MD5CryptoServiceProvider();
                byte[] data = md5Hasher.ComputeHash(Encoding.UTF8.GetBytes(str));

                StringBuilder sBuilder = new StringBuilder();

                // Loop through each byte of the hashed data 
                // and format each one as a hexadecimal string.
                for (int i = 0; i < data.Length; i++)
                {
                    sBuilder.Append(data[i].ToString("x2"));
                }
                return sBuilder.ToString();
            }
            catch (Exception ex)
            {
            }
            return "-";
        }

        /// <summary>
        /// sha256摘要(十六进制)
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string getSha256(string str)
        {
            using (System.Security.Cryptography.SHA256 sha = System.Security.Cryptography.SHA256.Create())
            {
                // SHA-256 of the UTF-8 bytes as 64 lowercase hex characters. BitConverter writes
                // pairs like "AB-01", so the dashes are removed and the rest is lowercased. A null
                // str throws.
                return BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(str))).Replace("-", "").ToLower();
            }
        }



        /// <summary>
        /// MD5加密算法
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public static string CalculateMD5(string input)
        {
            // 使用MD5算法（也可以使用其他算法如SHA256等）
            using (System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create())
            {
                // Produces the same 32-character lowercase hex as getMd5, but exceptions such as a
                // null input reach the caller.
                byte[] inputBytes = Encoding.UTF8.GetBytes(input);
                byte[] hashBytes = md5.ComputeHash(inputBytes);

                // 将字节数组转换为十六进制字符串
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < hashBytes.Length; i++)
                {
                    sb.Append(hashBytes[i].ToString("x2"));
                }
                return sb.ToString();
            }
        }
        /// <summary>
        /// 排序
        /// </summary>
        /// <param name="dataGridView1"></param>
        public static void sortTable(DataGridView dataGridView1)
        {
            // Writes 1-based row numbers into column 1 in display order, so the third row gets 3.
            // Messages are pumped after each row.
            for (int i = 0; i < dataGridView1.RowCount; i++)
            {
                dataGridView1.Rows[i].Cells[1].Value = i + 1;
                Application.DoEvents();
            }
        }

        /// <summary>
        /// 判断窗体是否打开
        /// </summary>
        /// <param name="frmName"></param>
        /// <returns></returns>
        public static bool isOpen(string frmName)
        {
            bool open = false;
            // The first open form with the given Name is brought to the front; the comparison is
            // case-sensitive.
            foreach (Form form in Application.OpenForms)
            {
                if (form.Name == frmName)
                {
                    form.Activate();
                    open = true;
                    break;
                }
            }

            return open;
        }

        public static Form getForm(string frmName)
        {
            // Returns the first open form whose Name equals frmName exactly, or null. The form is
            // not activated.
            foreach (Form form in Application.OpenForms)
            {
                if (form.Name == frmName)
                {
                    return form;
                }
            }
            return null;
        }
        public static Form getFirstForm()
        {
            // Returns the first entry of Application.OpenForms, or null when no form is open.
            foreach (Form form in Application.OpenForms)
            {
                return form;
            }
            return null;
        }

        public static String[] split(string str, string splitStr)
        {
            // Keeps empty entries: splitting "a,,b" on "," gives "a", "" and "b". A null str
            // throws.
            return str.Split(new string[] { splitStr }, StringSplitOptions.None);
        }


        /// <summary>
        /// 二维码base64编码转图片
        /// </summary>
        /// <param name="imgBase64"></param>
        /// <returns></returns>
        public static Bitmap base64ToImage(string imgBase64)
        {
            // Text that is not valid Base64 throws FormatException here.
            byte[] b = Convert.FromBase64String(imgBase64);

            MemoryStream memStream = new MemoryStream(b, true);     // 图片转成流
            memStream.Write(b, 0, b.Length);

            Image img = new Bitmap(memStream);
            // 生成新图片
            Bitmap bitmap = new Bitmap(132, 132);
            Graphics graphics = Graphics.FromImage(bitmap);
            // The decoded image is scaled to fill 132 by 132 pixels whatever its aspect ratio. The
            // source image, the graphics object and the stream are released, and the caller owns
            // the returned bitmap.
            graphics.DrawImage(img,
                              new Rectangle(0, 0, bitmap.Width, bitmap.Height),
                              new Rectangle(0, 0, img.Width, img.Height),
                              GraphicsUnit.Pixel);
            graphics.Dispose();
            img.Dispose();
            memStream.Dispose();
            return bitmap;
        }


        //只建一个随机数生成器: 连续新建的生成器以同一时刻为种子, 会给出相同的数
        private static Random random = new Random();

        public static int getRandom(int min, int max)
        {

            // Next excludes the upper bound, and the bounds are swapped when needed. getRandom(1,
            // 5) and getRandom(5, 1) both return 1 to 4, and equal bounds return that value.
            if (max > min)
            {
                return random.Next(min, max);
            }
            return random.Next(max, min);
        }

        /// <summary>
        /// 注册ocx组件
        /// </summary>
        public static void registOcx(string filePath)
        {
            try
            {
                // Runs _Install.bat from SysUtils.appDir and waits for it to exit. Failures, such
                // as a missing batch file, are swallowed.
                Process process = new Process();
                string targetDir = string.Format(SysUtils.appDir);

                process.StartInfo.WorkingDirectory = targetDir;
                process.StartInfo.FileName = "_Install.bat";
                process.Start();
                process.WaitForExit();
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// 获取一个唯一ID
        /// </summary>
        /// <returns></returns>
        public static string getId()
        {
            // "N" gives 32 hex digits with no hyphens or braces.
            string id = Guid.NewGuid().ToString("N");
            
            return id;

        }
        public static bool loginOut()
        {
            //退出按钮
            DialogResult dr = MessageBox.Show("确认退出吗？", "提示", MessageBoxButtons.OKCancel, MessageBoxIcon.Information);
            // Only OK returns true; Cancel or closing the box returns false.
            if (DialogResult.OK == dr)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public static string getIEVersion()
        {
            RegistryKey regkey;
            //Info about IE
            regkey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Internet Explorer");

            // Tries svcVersion, then svcUpdateVersion, then Version, and takes the first non-empty
            // value. A missing key or missing values give an empty string.
            string ret = regkey?.GetValue("svcVersion")?.ToString() ?? string.Empty;
            if (string.IsNullOrEmpty(ret))
            {
                ret = regkey?.GetValue("svcUpdateVersion")?.ToString() ?? string.Empty;
                if (string.IsNullOrEmpty(ret))
                {
                    ret = regkey?.GetValue("Version")?.ToString() ?? string.Empty;
                }
            }


            return ret;
        }

        public static void setWindowSize(System.Windows.Forms.Form form, int width, int height)
        {
            // Restoring to Normal first makes the new size and position apply to the shown window.
            // The form is then centred on the primary monitor: an 800-pixel-wide form on a
            // 1920-pixel screen gets Left 560.
            form.WindowState = System.Windows.Forms.FormWindowState.Normal;
            form.Width = width;
            form.Height = height;
            int screenWidth = SystemInformation.PrimaryMonitorSize.Width;
            int screenHeight = SystemInformation.PrimaryMonitorSize.Height;
            form.Left = (screenWidth - form.Width) / 2;
            form.Top = (screenHeight - form.Height) / 2;
        }
        public static void setWindowLocation(System.Windows.Forms.Form form, string location)
        {
            form.WindowState = System.Windows.Forms.FormWindowState.Normal;
            int screenWidth = SystemInformation.PrimaryMonitorSize.Width;
            int screenHeight = SystemInformation.PrimaryMonitorSize.Height;
            // Places the form 20 pixels from the chosen edges of the primary monitor, with c for
            // centre. With a 1920-pixel screen and an 800-pixel form, "r" gives Left 1100. "l" and
            // "r" keep the current Top, and any other code leaves the position alone.
            switch (location)
            {
                case "l":
                    form.Left = 20;
                    break;
                case "r":
                    form.Left = screenWidth - form.Width - 20;
                    break;
                case "lt":
                    form.Left = 20;
                    form.Top = 20;
                    break;
                case "rt":
                    form.Left = screenWidth - form.Width - 20;
                    form.Top = 20;
                    break;
                case "lb":
                    form.Left = 20;
                    form.Top = screenHeight - form.Height - 20;
                    break;
                case "rb":
                    form.Left = screenWidth - form.Width - 20;
                    form.Top = screenHeight - form.Height - 20;
                    break;
                case "c":
                    form.Left = (screenWidth - form.Width) / 2;
                    form.Top = (screenHeight - form.Height) / 2;
                    break;
            }
        }

        /// <summary>
        /// Reads the major version by creating a WebBrowser control, which needs a single-threaded
        /// apartment thread to construct.
        /// </summary>
        public static int getIEVer()
        {

            //浏览器的内核版本(.NetFrameworkver4.0)
            int ver = new WebBrowser().Version.Major;
            return ver;

        }
        public static void setIE(string ver)
        {
            //IE7
            //"Software\Microsoft\Internet Explorer\Main\FeatureControl\FEATURE_BROWSER_EMULATION\"

            //IE8及以上
            //"Software\Microsoft\Internet Explorer\Main\FeatureControl\FEATURE_BROWSER_EMULATION\IE8Demo.exe" "Software\Microsoft\Internet Explorer\Main\FeatureControl\FEATURE_BROWSER_EMULATION\"
            var appName = AppDomain.CurrentDomain.SetupInformation.ApplicationName;

            object ieVer;
            // Maps a code to the DWORD stored for this program under FEATURE_BROWSER_EMULATION.
            // Unrecognised codes, including null, fall back to 8000, the same value as "ie8".
            switch (ver)
            {
                case "ie7":
                    ieVer = 7000;
                    break;
                case "ie8":
                    ieVer = 8000;
                    break;
                case "ie8_2":
                    ieVer = 8888;
                    break;
                case "ie9":
                    ieVer = 9000;
                    break;
                case "ie9_2":
                    ieVer = 9999;
                    break;
                case "ie10":
                    ieVer = 10000;
                    break;
                case "ie10_2":
                    ieVer = 10001;
                    break;
                case "ie11":
                    ieVer = 11000;
                    break;
                case "ie11_2":
                    ieVer = 11999;
                    break;
                default:
                    ieVer = 8000;
                    break;
            }
            RegistryKey browserkeys;
            // CreateSubKey builds the whole key path when it is missing, so the OpenSubKey below
            // finds the parent key. The value is written in the current user's hive and named
            // after the AppDomain's application name.
            browserkeys = Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\Internet Explorer\Main\FeatureControl\FEATURE_BROWSER_EMULATION\" + appName);
            if (browserkeys != null) { browserkeys.Close(); browserkeys.Dispose(); }
            browserkeys = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Internet Explorer\Main\FeatureControl\FEATURE_BROWSER_EMULATION", true);
            if (browserkeys != null) { browserkeys.SetValue(appName, ieVer, RegistryValueKind.DWord); browserkeys.Close(); }
        }

        public static void Zoom(SHDocVw.IWebBrowser2 axIWebBrowser2, int factor)
        {
            object vFactor_obj;
            // Zoom is applied only when the virtual screen is at least 1920 pixels wide; narrower
            // screens keep the current zoom. factor is passed to optical zoom as a percentage, and
            // errors from ExecWB are ignored.
            if (SystemInformation.VirtualScreen.Width < 1920)
            {

            }
            else
            {
                vFactor_obj = factor;
                try
                {
                    object vFactor_out = System.IntPtr.Zero;
                    axIWebBrowser2.ExecWB(SHDocVw.OLECMDID.OLECMDID_OPTICAL_ZOOM, SHDocVw.OLECMDEXECOPT.OLECMDEXECOPT_DONTPROMPTUSER, ref vFactor_obj, ref vFactor_out);//缩放

                }
                catch (Exception ex)
                {

                }
            }


        }


        public static string toJson(object obj)
        {
            if (obj == null)
            {

                return null;
            }


            // Writes indented output with camelCase property names, so a property UserName appears
            // as "userName". A null object returns null rather than the text null.
            String result = JsonConvert.SerializeObject(obj,
             Formatting.Indented,
             new JsonSerializerSettings { ContractResolver = new CamelCasePropertyNamesContractResolver() });

            return result;
        }

        /// <summary>
        /// 将fileName中包含特殊字符替换为""
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static string excludeFileName(string fileName)
        {
            // Every character invalid in a file name or a path is removed, so "a/b:c.txt" becomes
            // "abc.txt". Characters in both sets are simply removed twice. A null fileName throws.
            string invalidChars = new string(Path.GetInvalidFileNameChars())
                + new String(Path.GetInvalidPathChars());
            foreach (char invalidChar in invalidChars)
            {
                fileName = fileName.Replace(invalidChar.ToString(), "");
            }
            return fileName;
        }

        /// <summary>
        /// 忽略大小写比较两个字符串
        /// </summary>
        /// <param name="str1">字符串一</param>
        /// <param name="str2">字符串二</param>
        /// <returns>字符串一和字符串二忽略大小写后是否相等</returns>
        public static bool equalsIgnoreCase(string str1, string str2)
        {

            if (str1 == null && str2 == null)
            {
                return true;
            }
            if (str1 == null || str2 == null)
            {
                return false;
            }
            // Both null counts as equal, and one null as unequal. Otherwise, both strings are
            // lowercased with the current culture and then compared exactly.
            return str1.ToLower().Equals(str2.ToLower());
        }
        /// <summary>
        /// 区分大小写比较两个字符串
        /// </summary>
        /// <param name="str1">字符串一</param>
        /// <param name="str2">字符串二</param>
        /// <returns>字符串一和字符串二区分大小后是否相等</returns>
        public static bool equals(string str1, string str2)
        {

            if (str1 == null && str2 == null)
            {
                return true;
            }
            if (str1 == null || str2 == null)
            {
                return false;
            }
            return str1.Equals(str2);
        }

        public static void toPdfByPechkin(string filePath, string content)
        {
        }
        public static void toPdf(string filePath, string content)
        {
            try
            {
                PdfDocument pdf = new PdfDocument();
                PdfHtmlLayoutFormat htmlLayoutFormat = new PdfHtmlLayoutFormat();
                htmlLayoutFormat.IsWaiting = false;
                //将 HTML 加载到 PDF 对象
                PdfPageSettings setting = new PdfPageSettings();
                setting.Size = PdfPageSize.A4;
                // 在线程中加载HTML并等待其转换完成
                System.Threading.Thread thread = new System.Threading.Thread(() =>
                { pdf.LoadFromHTML(content, false, setting, htmlLayoutFormat); });
                // The HTML is loaded on a separate STA thread, and Join waits for it, so the A4
                // conversion is complete before SaveToFile runs.
                thread.SetApartmentState(System.Threading.ApartmentState.STA);
                thread.Start();
                thread.Join();

                //保存文件
                pdf.SaveToFile(filePath);
                pdf.Close();
            }
            catch (Exception ex)
            {
                toPdfByPechkin(filePath, content);
            }
        }

        public static bool registerDll(string dllPath)
        {
            bool flag = true;
            try
            {
                // /s makes regsvr32 run silently, and quoting the path keeps spaces in it intact.
                string argument = string.Format("/s \"{0}\"", dllPath);


                Process process = new Process();
                process.StartInfo.FileName = "regsvr32";
                process.StartInfo.Arguments = argument;

                var identity = WindowsIdentity.GetCurrent();
                var principal = new WindowsPrincipal(identity);
                //判断用户是否是管理员，如果是管理员，则不需要定义Verb进行管理员登录
                if (!principal.IsInRole(WindowsBuiltInRole.Administrator))
                {
                    // Non-administrators get the runas verb, which asks for elevation. Declining
                    // the prompt makes Start throw, and registerDll then returns false.
                    process.StartInfo.Verb = "runas";
                }
                process.Start();
                // true means only that regsvr32 was started and waited for; its exit code is not
                // read.
                process.WaitForExit();
                process.Close();
                process.Dispose();
            }
            catch (Exception ex)
            {
                flag = false;
            }
            return flag;
        }

        public static bool registerStatus(string clsid)
        {
            bool flag = false;
            //dll 是否注册
            RegistryKey key = Registry.ClassesRoot.OpenSubKey(clsid);
            // true when a key with the given path exists directly under HKEY_CLASSES_ROOT. The key
            // is closed after the check.
            if (key != null)
            {
                flag = true;
                key.Close();
            }
            int i = 100;

            if (i > 1)
            {
                return flag;
            }
            else
            {
                //取CLSID键下的所有子健返回到字符串数组中
                RegistryKey classRoot = Registry.ClassesRoot;
                if (classRoot != null)
                {
                    RegistryKey clsidKey = classRoot.OpenSubKey(@"CLSID", true);
                    if (clsidKey != null)
                    {
                        string[] clsids = clsidKey.GetSubKeyNames();

                        //判断该控件是否存在
                        if (clsids != null && clsids.Length > 0)
                        {
                            clsid = "{" + clsid + "}";
                            if (clsids.Contains(clsid))
                            {
                                return true;
                            }
                        }
                    }
                }
                return false;
            }
        }

        public static void registDll()
        {
            // Calls the DllRegisterServer exports of XTXAppCOM.dll and XTXAppCOMEx.dll in-process
            // and shows their return codes joined by "->". A DLL that cannot be found throws here.
            int m1 = Bjca_XTXAppCOM.DllRegisterServer();
            int m2 = Bjca_XTXAppCOMEx.DllRegisterServer();
            int m3 = 100;

            showError(m1 + "->" + m2+"->"+m3);
        }
        //加载 ActiveX 组件
        private class Bjca_XSS_SignScript
        {
            [DllImport("XSS_SignScript.ocx", EntryPoint = "DllRegisterServer")]
            public static extern int DllRegisterServer();
            [DllImport("XSS_SignScript.ocx", EntryPoint = "DllUnregisterServer")]
            public static extern int DllUnregisterServer();
        }
        //加载 ActiveX 组件
        private class Bjca_PreserveDoc
        {
            [DllImport("PreserveDoc.ocx", EntryPoint = "DllRegisterServer")]
            public static extern int DllRegisterServer();
            [DllImport("PreserveDoc.ocx", EntryPoint = "DllUnregisterServer")]
            public static extern int DllUnregisterServer();
        }
        //加载 ActiveX 组件
        private class Bjca_BJCAPdfSeal
        {
            [DllImport("BJCAPdfSeal.ocx", EntryPoint = "DllRegisterServer")]
            public static extern int DllRegisterServer();
            [DllImport("BJCAPdfSeal.ocx", EntryPoint = "DllUnregisterServer")]
            public static extern int DllUnregisterServer();
        }
        //加载 dll 组件
        private class Bjca_XTXAppCOM
        {
            /// <summary>
            /// DllRegisterServer and DllUnregisterServer are the standard COM self-registration
            /// exports, returning an HRESULT where 0 means success. The library loads on the first
            /// call.
            /// </summary>
            [DllImport("XTXAppCOM.dll", EntryPoint = "DllRegisterServer")]
            public static extern int DllRegisterServer();
            [DllImport("XTXAppCOM.dll", EntryPoint = "DllUnregisterServer")]
            public static extern int DllUnregisterServer();
        }
        private class Bjca_XTXAppCOMEx
        {
            [DllImport("XTXAppCOMEx.dll", EntryPoint = "DllRegisterServer")]
            public static extern int DllRegisterServer();
            [DllImport("XTXAppCOMEx.dll", EntryPoint = "DllUnregisterServer")]
            public static extern int DllUnregisterServer();
        }
        private class Bjca_XTXLogLib
        {
            [DllImport("XTXLogLib.dll", EntryPoint = "DllRegisterServer")]
            public static extern int DllRegisterServer();
            [DllImport("XTXLogLib.dll", EntryPoint = "DllUnregisterServer")]
            public static extern int DllUnregisterServer();
        }
    }
}

/*
 * Reads and writes single keys of config.ini by matching whole lines as text. Every call rereads
 * the file, so no cached value can go stale, and a missing file is treated as holding only the
 * [config] header.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace JalvoFen.ixrabex.ztb.utils
{
    /// <summary>
    /// config.ini beside the exe: one [config] section of key=value lines.
    /// </summary>
    class INIUtils
    {
        private static String iniPath()
        {
            return Path.Combine(SysUtils.appDir, "config.ini");
        }

        private static List<String> lines()
        {
            return FileUtils.exists(iniPath()) ? new List<String>(File.ReadAllLines(iniPath())) : new List<String> { "[config]" };
        }

        public static String Read(String key)
        {
            foreach (String line in lines())
            {
                // Matching is by prefix, so a key written with spaces before '=' or in another
                // case is not found. The first match wins, and a missing key gives an empty
                // string.
                if (line.StartsWith(key + "="))
                {
                    return line.Substring(key.Length + 1);
                }
            }
            return "";
        }

        public static void Write(String key, String value)
        {
            List<String> list = lines();
            // Every line for the key is dropped and one new line is appended at the end, after
            // which the whole file is rewritten.
            list.RemoveAll(line => line.StartsWith(key + "="));
            list.Add(key + "=" + value);
            File.WriteAllLines(iniPath(), list.ToArray());
        }
    }
}

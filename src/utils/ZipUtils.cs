using System;
using System.IO;
using System.IO.Compression;

namespace JalvoFen.ixrabex.ztb.utils
{
    /// <summary>
    /// Bid files and the encryption layers are zip archives.
    /// </summary>
    class ZipUtils
    {
        /// <summary>
        /// A srcDir ending with a separator ("tbwj_temp\") stores its contents at the archive root;
        /// without one ("tbwj\enc_tbwj") the folder itself is the top entry. destZip is replaced.
        /// </summary>
        public static void CompressZip(String srcDir, String destZip)
        {
            bool contentsOnly = srcDir.EndsWith("\\") || srcDir.EndsWith("/");
            String dir = srcDir.Replace('\\', Path.DirectorySeparatorChar).TrimEnd(Path.DirectorySeparatorChar);
            FileUtils.deleteFile(destZip);
            ZipFile.CreateFromDirectory(dir, destZip, CompressionLevel.Optimal, !contentsOnly);
        }

        /// <summary>
        /// Extracts zipFile into destDir, creating it and overwriting files already there.
        /// </summary>
        public static void UnCompressZip(String destDir, String zipFile)
        {
            FileUtils.createDir(destDir);
            using (ZipArchive archive = ZipFile.OpenRead(zipFile))
            {
                foreach (ZipArchiveEntry entry in archive.Entries)
                {
                    String path = Path.Combine(destDir, entry.FullName.Replace('/', Path.DirectorySeparatorChar));
                    if (entry.FullName.EndsWith("/"))
                    {
                        FileUtils.createDir(path);
                        continue;
                    }
                    FileUtils.createDir(Path.GetDirectoryName(path));
                    entry.ExtractToFile(path, true);
                }
            }
        }
    }
}

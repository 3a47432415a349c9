/*
 * Static helpers for update packages: two size formatters that turn a number into a short text
 * with a unit, recursive folder copy and delete, removal of empty folders up toward the root, a
 * file's MD5 as hex text, and zip creation and extraction with a password. ZipDir and UnZipDir
 * both use MyConstants.Key as the archive password, so a package made by one opens with the other.
 * The methods keep no state and can be called in any order.
 */
using Ionic.Zip;
using System;
using System.IO;
using System.Security.Cryptography;
using ixvatro.disk.common;

namespace ixvatro.autoupdate.logic
{
    public class FileHelper
    {
        /// <summary>
        /// Takes a size already in kilobytes and divides by the largest unit that fits, so 1536
        /// gives 1.50 Mb and 2097152 gives 2.00 Gb; a negative size throws, and 0 is shown as 1 Kb.
        /// </summary>
        public static string FormatFileSize(long fileSizeKB)
        {
            string formatSize = "";
            if (fileSizeKB < 0)
            {
                throw new ArgumentOutOfRangeException("fileSize");
            }
            if (fileSizeKB >= 1024 * 1024 * 1024)
            {
                formatSize = string.Format("{0:########0.00} Tb", (double)fileSizeKB / (1024 * 1024 * 1024));
            }
            else if (fileSizeKB >= 1024 * 1024)
            {
                formatSize = string.Format("{0:####0.00} Gb", (double)fileSizeKB / (1024 * 1024));
            }
            else if (fileSizeKB >= 1024)
            {
                formatSize = string.Format("{0:####0.00} Mb", (double)fileSizeKB / 1024);
            }
            else
            {
                formatSize = string.Format("{0} Kb", fileSizeKB);
            }

            if (formatSize == "0 Kb") formatSize = "1 Kb";
            return formatSize;
        }

        /// <summary>
        /// Converts the file size.
        /// </summary>
        /// <param name="numBytes">The num bytes.</param>
        /// <returns></returns>
        public static string ConvertFileSize(long numBytes)
        {
            string fileSize = "";
            // Takes bytes and uses strict greater-than, so exactly 1048576 bytes is not above the
            // Mb threshold and prints as 1024 Kb, while 5242880 bytes prints as 5.00 Mb.
            if (numBytes > 1024 * 1024 * 1024)
            {
                fileSize = string.Format("{0:0.00} Gb", (double)numBytes / (1024 * 1024 * 1024));
            }
            else if (numBytes > 1024 * 1024)
            {
                fileSize = string.Format("{0:0.00} Mb", (double)numBytes / (1024 * 1024));
            }
            else
            {
                // Rounds to whole kilobytes: 500 bytes is about 0.49, which formats as 0 Kb and is
                // then raised to 1 Kb.
                fileSize = string.Format("{0:0} Kb", (double)numBytes / 1024);
            }

            if (fileSize == "0 Kb") fileSize = "1 Kb";
            return fileSize;
        }

        /// <summary> 
        /// 复制文件夹及文件 
        /// </summary> 
        /// <param name="srcFolder">原文件路径</param> 
        /// <param name="targetFolder">目标文件路径</param> 
        public static void CopyFolder(string srcFolder, string targetFolder, bool overwrite = false)
        {
            // CreateDirectory does nothing when the target exists, so copying into an existing
            // tree merges into it; subfolders are copied recursively before this folder's files.
            Directory.CreateDirectory(targetFolder);
            foreach (string dir in Directory.GetDirectories(srcFolder))
                CopyFolder(dir, Path.Combine(targetFolder, Path.GetFileName(dir)), overwrite);

            foreach (string file in Directory.GetFiles(srcFolder))
            {
                string dest = Path.Combine(targetFolder, Path.GetFileName(file));
                // Without overwrite, a file already at the destination is left as it is.
                if (overwrite || !File.Exists(dest))
                    File.Copy(file, dest, true);
            }
        }

        /// <summary>
        /// 删除文件夹
        /// </summary>
        public static void DeleteFolder(string folderName)
        {
            // The folder is renamed with a .old suffix and then emptied and removed under that
            // name, and each subfolder goes through the same steps; Move throws if the folder is
            // missing or the .old name is taken.
            string dir = folderName + ".old";
            Directory.Move(folderName, dir);

            if (Directory.Exists(dir))
            {
                foreach (string d in Directory.GetFileSystemEntries(dir))
                {
                    if (File.Exists(d))
                    {
                        FileInfo fi = new FileInfo(d);
                        // Read-only files are reset to Normal because File.Delete refuses to
                        // remove a read-only file.
                        if (fi.Attributes.ToString().IndexOf("ReadOnly") != -1)
                            fi.Attributes = FileAttributes.Normal;
                        File.Delete(d);//直接删除其中的文件  
                    }
                    else
                    {
                        DeleteFolder(d);//递归删除子文件夹  
                    }
                }

                Directory.Delete(dir);//删除已空文件夹  
            }
        }


        /// <summary>
        /// 删除空的文件夹
        /// </summary>
        public static void DeleteEmptyParentFolder(string folderName)
        {
            //根目录没有上级，不删除
            if (Directory.GetParent(folderName) != null && Directory.GetFileSystemEntries(folderName).Length == 0)
            {
                // Climbs while the folder is empty: for a\b\c with c empty, c is removed, then b
                // if c was its only entry, and so on, stopping at the first folder with entries or
                // at a root.
                string parent = Directory.GetParent(folderName).FullName;

                if (Directory.Exists(folderName))
                {
                    Directory.Delete(folderName);//删除空文件夹
                }

                DeleteEmptyParentFolder(parent);
            }
        }

        /// <summary>
        /// 获得文件MD5值
        /// </summary>
        /// <param name="fileName">文件绝对路径</param>
        /// <returns>MD5值</returns>
        public static string GetMD5(string fileName)
        {
            string hashMD5 = "";
            string strResult = "";
            //根据文件名称创建此文件的文件流
            FileStream file = null;
            byte[] arrayHashData;
            //创建一个MD5对象
            var md5 = new MD5CryptoServiceProvider();
            try
            {
                // Quotes are stripped so a quoted path still opens; FileShare.ReadWrite lets a
                // file be hashed while another process has it open for writing.
                using (file = new System.IO.FileStream(fileName.Replace("\"", ""), System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite))
                {
                    //对当前的文件流进行哈希计算，返回的是计算后的哈希字节数组
                    arrayHashData = md5.ComputeHash(file);
                }
                //转换字符串格式
                strResult = System.BitConverter.ToString(arrayHashData);
                // BitConverter gives pairs like 0A-1B; removing the dashes leaves 32 uppercase hex
                // characters.
                strResult = strResult.Replace("-", "");//最终计算的结果保存在strResult中
                hashMD5 = strResult;
            }
            catch (Exception ex)
            {
                // Any failure, such as a missing file, is only logged, and an empty string is
                // returned.
                LogHelper.WriteLog(LogType.Error, ex.Message);
            }
            return hashMD5;
        }


        public static void ZipDir(string directoryToZip, string zipFileToCreate)
        {
            using (var zip = new ZipFile())
            {
                zip.Password = MyConstants.Key;
                zip.Comment = "This zip was oatos update package created by package program at " + DateTime.Now.ToString("G");
                zip.AddDirectory(directoryToZip);
                zip.Save(zipFileToCreate);
            }
        }

        public static void UnZipDir(string zipFile, string unzipToDir)
        {
            using (ZipFile zip = ZipFile.Read(zipFile))
            {
                zip.Password = MyConstants.Key;
                // A null or empty target is checked as the current directory; the trailing
                // separator keeps a sibling such as C:\app2 from passing as inside C:\app.
                string baseDir = Path.GetFullPath(string.IsNullOrEmpty(unzipToDir) ? "." : unzipToDir);
                string basePrefix = baseDir.EndsWith(Path.DirectorySeparatorChar.ToString()) ? baseDir : baseDir + Path.DirectorySeparatorChar;
                foreach (ZipEntry entry in zip)
                {
                    string target = Path.GetFullPath(Path.Combine(baseDir, entry.FileName));
                    // Each entry is resolved against the base and must stay within it, so a name
                    // like ..\x throws; all entries are checked before ExtractAll, so nothing is
                    // written when one fails.
                    if (!target.StartsWith(basePrefix, StringComparison.OrdinalIgnoreCase)
                        && !string.Equals(target, baseDir, StringComparison.OrdinalIgnoreCase))
                    {
                        throw new InvalidDataException("Zip entry path is outside the target directory: " + entry.FileName);
                    }
                }
                zip.ExtractAll(unzipToDir);
            }
        }


    }
}

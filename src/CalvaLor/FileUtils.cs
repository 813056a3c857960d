/*
 * Static helpers for files and directories: existence checks, deletion, moves, whole-file reads
 * and writes, CRC32 and MD5 checksums, zip extraction and size measurement, and deletion driven by
 * a list of names. The CRC helpers read through a 1 MiB buffer into SevenZip.CRC, and both
 * checksum strings are uppercase hex. Zip extraction and list-based deletion pass every target
 * path through IsPathInsideFolder, so names that resolve outside the destination are skipped.
 * ExtractZipFileInThread runs ExtractZipFile from a ProxyThread action and reports 0 or -1 through
 * SystemManager's AddTaskInMainThread. Error handling differs by method: some log and carry on,
 * others let exceptions reach the caller.
 */
using System.IO;
using System;
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.Core;
using System.Security.Cryptography;
using UnityEngine;
using System.Text;

namespace CalvaLor
{
    public static class FileUtils
    {
        /// <summary>
        /// 删除文件
        /// </summary>
        /// <param name="path"></param>
        public static void Delete(string path)
        {
            File.Delete(path);
        }
        /// <summary>
        /// 检查文件是否存在
        /// </summary>
        /// <param name="path"></param>
        public static bool Exists(string path)
        {
            return File.Exists(path);
        }

        /// <summary>
        /// 移动文件
        /// </summary>
        /// <param name="sourceFileName"></param>
        /// <param name="destFileName"></param>
        public static void Move(string sourceFileName, string destFileName)
        {
            File.Move(sourceFileName, destFileName);
        }
        /// <summary>
        /// 检查文件夹是否存在
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static bool IsExistsDirectory(string path)
        {
            if (Directory.Exists(path))
            {
                return true;
            }
            return false;
        }
        //---------------------------------CreateDirectory--------------------------
        public static void CreateDirectory(string path)
        {
            try
            {
                Directory.CreateDirectory(path);
            }
            catch (System.Exception e)
            {
                // The exception is logged and not rethrown, so callers get no signal that the
                // directory could not be created.
                Diagnostic.Error("FileUtil BwWriteString:" + e.ToString());
            }
        }
        /// <summary>
        /// 删除文件夹目录
        /// </summary>
        /// <param name="foldPath"></param>
        public static void DeletedDirectory(string foldPath)
        {
            if (Directory.Exists(foldPath))
            {
                // The recursive flag removes all files and subfolders too; a missing folder is a
                // silent no-op.
                Directory.Delete(foldPath, true);
            }
        }

        /// <summary>
        /// 获取文件CRC
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static string getCRCString(string path)
        {
            uint crc = getCRC(path);
            // Base-16 conversion gives lowercase digits without leading zeros, so they are
            // uppercased and padded below; for example, a CRC of 0xABCDEF becomes "ABCDEF" and
            // then "00ABCDEF", always 8 characters.
            string crcString = Convert.ToString((long)crc, 16).ToUpper();
            while (crcString.Length < 8)
            {
                crcString = "0" + crcString;
            }
            return crcString;
        }
        /// <summary>
        /// 获取文件CRC
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static uint getCRC(string path)
        {
            // A missing file returns 0 instead of throwing.
            if (!File.Exists(path))
                return 0;

            using (var file = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                var CRC = new SevenZip.CRC();
                byte[] bytes = new byte[1024 * 1024];
                long count = 0;
                // The loop ends once the running byte count equals the file length; an empty file
                // reads 0 bytes, matches length 0 on the first pass and yields the digest of no
                // data.
                while (true)
                {
                    int num = file.Read(bytes, 0, bytes.Length);
                    count += num;
                    CRC.Update(bytes, 0, (uint)num);
                    if (count == file.Length)
                        break;
                }

                return CRC.GetDigest();
            }
        }

		//try get file crc32, return has read file length if catch any exception, default return 0
        public static long TryGetCRC(string path, out uint crc, long offset = 0, long length = long.MaxValue)
        {
            // Returns the number of bytes fed to the CRC, not a success flag; crc stays 0 when the
            // file is missing, the request is invalid or an exception occurs, while the return
            // value then holds however many bytes were read before the failure.
            crc = 0;
            long readLength = 0;
            if (File.Exists(path))
            {
                try
                {
                    var CRC = new SevenZip.CRC();
                    using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
                    {
                        // This check runs before a negative offset is clamped to 0, so a negative
                        // offset is treated as a read from the start.
                        if (offset >= fs.Length || length <= 0)
                        {
                            return 0; //invalid read request
                        }
                        if (offset < 0)
                        {
                            offset = 0;
                        }
                        // Clamps the range to the file end; for a 1000-byte file with offset 100
                        // and the default length, length becomes 900.
                        if (length > fs.Length - offset)
                        {
                            length = fs.Length - offset;
                        }

                        fs.Position = offset;
                        int numBytesRead = 0;
                        byte[] bytes = new byte[1024 * 1024];
                        while (readLength < length)
                        {
                            // Each read is capped at the 1 MiB buffer; the else branch asks only
                            // for the remainder, which fits in an int because it is no larger than
                            // the buffer.
                            if (length - readLength > bytes.Length)
                            {
                                numBytesRead = fs.Read(bytes, 0, bytes.Length);
                            }
                            else
                            {
                                numBytesRead = fs.Read(bytes, 0, (int)(length - readLength));
                            }
                            CRC.Update(bytes, 0, (uint)numBytesRead);
                            readLength += numBytesRead;
                        }

                    }
                    crc = CRC.GetDigest();
                }
                catch (System.Exception e)
                {
                    Diagnostic.Error("FileUtils.TryGetCRC() error : {0}", e);
                }

            }
            return readLength;
        }

        /// <summary>
        /// 获取文件MD5
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static string getMD5(string path)
        {
            // Opening with FileShare.ReadWrite lets the hash be taken while another handle has the
            // file open for writing. If opening fails, the exception reaches the caller after the
            // finally block.
            MD5 md5 = MD5.Create();
            FileStream fileStream = null;
            byte[] hashBytes = null;
            try
            {
                fileStream = File.Open(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                hashBytes = md5.ComputeHash(fileStream);
            }
            finally
            {
                if (fileStream != null)
                {
                    fileStream.Close();
                }
            }

            // Each hash byte becomes two uppercase hex digits, so MD5's 16 bytes give a
            // 32-character string.
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < hashBytes.Length; i++)
            {
                sb.Append(hashBytes[i].ToString("X2"));
            }
            return sb.ToString();
        }


        /// <summary>
        /// 获取文件内容
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public static byte[] getDataFromFile(string filePath)
        {
            // Returns null rather than throwing when the file does not exist.
            if (File.Exists(filePath))
            {
                return File.ReadAllBytes(filePath);
            }
            return null;
        }
        public static bool SaveFile(string filePath, byte[] bytes)
        {
            // A null array means delete any existing file and report success.
            if (bytes == null)
            {
                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                }

                return true;
            }
            FileStream stream = null;
            try
            {
                // File.Create truncates an existing file. A failure to create it is logged and
                // reported as false.
                stream = File.Create(filePath);
            }
            catch (Exception exception)
            {
                UnityEngine.Debug.LogError(exception.Message);
                return false;
            }

            FileStream fs = stream;
            // A write failure is not caught here: the stream is closed and the exception reaches
            // the caller.
            try
            {
                fs.Write(bytes, 0, bytes.Length);
            }
            finally
            {
                fs.Close();
            }
            fs = null;

            return true;
        }

        /// <summary>
        /// 解压文件逻辑
        /// </summary>
        /// <param name="archiveFilenameIn"></param>
        /// <param name="outFolder"></param>
        /// <param name="password"></param>
        /// <param name="callback"></param>
        public static void ExtractZipFileInThread(string archiveFilenameIn, string outFolder, string password = null, Action<int> callback = null)
        {
            // The lambda below does the extraction and is started by t.start(); any exception is
            // logged and turned into the result code.
            var t = new ProxyThread();
            t.runAction = () =>
            {
                // 0 reports success, -1 a failed extraction.
                int result = 0;
                try
                {
                    ExtractZipFile(archiveFilenameIn, outFolder, password);
                }
                catch (Exception e)
                {
                    Diagnostic.Error("ExtractZipFile:" + e.ToString());
                    result = -1;
                }
                // The task is queued even when callback is null; the null check happens when the
                // queued task runs.
                SystemManager.getInstance().AddTaskInMainThread(() =>
                {
                    if (callback != null)
                    {
                        callback(result);
                    }
                });
            };
            t.start();
        }


        /// <summary>
        /// 通过sharpzip库解压文件
        /// </summary>
        /// <param name="archiveFilenameIn"></param>
        /// <param name="outFolder"></param>
        /// <param name="password"></param>
        public static void ExtractZipFile(string archiveFilenameIn, string outFolder, string password = null)
        {
            // The FileStream is opened here and later closed through the ZipFile, because
            // IsStreamOwner is set before Close in the finally block.
            ZipFile zf = null;
            try
            {
                FileStream fs = File.OpenRead(archiveFilenameIn);
                zf = new ZipFile(fs);
                if (!string.IsNullOrEmpty(password))
                {
                    zf.Password = password;		// AES encrypted entries are handled automatically
                }
                foreach (ZipEntry zipEntry in zf)
                {
                    if (!zipEntry.IsFile)
                    {
                        continue;			// Ignore directories
                    }
                    string entryFileName = zipEntry.Name;
                    byte[] buffer = new byte[4096];
                    Stream zipStream = zf.GetInputStream(zipEntry);

                    // Combining with the entry name can leave the output folder; for example,
                    // outFolder "/data/out" and entry "../evil.txt" resolve to "/data/evil.txt",
                    // which fails the check below and is skipped.
                    String fullZipToPath = Path.Combine(outFolder, entryFileName);
                    if (!IsPathInsideFolder(outFolder, fullZipToPath))
                    {
                        continue;			// Ignore entries that resolve outside the output folder
                    }
                    // Nested entries such as "a/b/c.txt" need their parent folders created before
                    // File.Create can open the target.
                    string directoryName = Path.GetDirectoryName(fullZipToPath);
                    if (directoryName.Length > 0)
                        Directory.CreateDirectory(directoryName);

                    // Unzip file in buffered chunks. This is just as fast as unpacking to a buffer the full size
                    // of the file, but does not waste memory.
                    // The "using" will close the stream even if an exception occurs.
                    using (FileStream streamWriter = File.Create(fullZipToPath))
                    {
                        StreamUtils.Copy(zipStream, streamWriter, buffer);
                    }
                }
            }
            finally
            {
                if (zf != null)
                {
                    // With IsStreamOwner set, closing the ZipFile also closes the underlying
                    // FileStream opened above.
                    zf.IsStreamOwner = true;
                    zf.Close();
                }
            }
        }

        /// <summary>
        /// 获取zip压缩包解压文件大小
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public static long GetExtractedZipSize(string filePath, string password = null)
        {
            // Sums the uncompressed Size that each file entry records in the archive; directory
            // entries add nothing and nothing is extracted.
            long size = 0;
            ZipFile zf = null;
            try
            {
                FileStream fs = File.OpenRead(filePath);
                zf = new ZipFile(fs);
                if (!string.IsNullOrEmpty(password))
                {
                    // AES encrypted entries are handled automatically
                    zf.Password = password;
                }
                foreach (ZipEntry zipEntry in zf)
                {
                    // Ignore directories
                    if (!zipEntry.IsFile)
                    {
                        continue;
                    }
                    size += zipEntry.Size;
                }
            }
            finally
            {
                if (zf != null)
                {
                    zf.IsStreamOwner = true;
                    zf.Close();
                }
            }
            return size;
        }
        /// <summary>
        /// 通过描述清单删除文件
        /// </summary>
        /// <param name="removeList_FileName">清单文件名</param>
        /// <param name="destPath">删除文件的路径</param>
        public static void removeFileList(string removeList_FileName, string destPath)
        {
            // Each line of the list is a file name relative to destPath; a missing list file does
            // nothing, and names that are missing on disk are skipped.
            if (File.Exists(removeList_FileName))
            {
                using (FileStream fs = File.OpenRead(removeList_FileName))
                {
                    using (StreamReader sr = new StreamReader(fs))
                    {
                        while (sr.Peek() > 0)
                        {
                            string fullDestination;
                            string fileName = sr.ReadLine();
                            fullDestination = Path.Combine(destPath, fileName);
                            // Lines that resolve outside destPath, such as "../x", are skipped
                            // before any delete.
                            if (!IsPathInsideFolder(destPath, fullDestination))
                                continue;
                            if (File.Exists(fullDestination))
                                File.Delete(fullDestination);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Both paths are made absolute with GetFullPath, so ".." segments are resolved before the
        /// prefix test; an empty folder means the current directory.
        /// </summary>
        private static bool IsPathInsideFolder(string folder, string path)
        {
            string baseFull = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder);
            // Appending a separator stops a sibling with a shared prefix from matching;
            // "/data/out" becomes "/data/out/", which "/data/outside/x" does not start with.
            if (!baseFull.EndsWith(Path.DirectorySeparatorChar.ToString()) && !baseFull.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
            {
                baseFull += Path.DirectorySeparatorChar;
            }
            string full = Path.GetFullPath(path);
            // Ordinal comparison is case-sensitive, so paths that differ only in letter case count
            // as outside.
            return full.StartsWith(baseFull, StringComparison.Ordinal);
        }

        /// <summary>
        /// 获取磁盘可用空间 Android专用
        /// </summary>
        /// <returns></returns>
        public static long GetAvailableSpace()
        {
            // Calls Android's StatFs for the persistent data path through the Java bridge.
            var statFs = new AndroidJavaObject("android.os.StatFs", Application.persistentDataPath);
            long availableBlocks = statFs.Call<int>("getAvailableBlocks");
            long size = statFs.Call<int>("getBlockSize");
            // Both counts are already long, so the product cannot overflow int; for example,
            // 1,000,000 free blocks of 4096 bytes give 4,096,000,000 bytes, which is larger than
            // int allows.
            return availableBlocks * size;
        }
    }
}

/*
 * Wraps System.IO file and folder calls so that each failure is logged with its paths and
 * exception message and returned as false instead of being thrown. CopyFile and CopyDirectory
 * create missing destination folders first. CopyDirectory copies the files of one level, then
 * recurses into each subfolder, and stops at the first subfolder that fails. FileExists passes
 * File.Exists through unchanged.
 */
using System;
using System.IO;
using Lorvolin.Common.DebugLog;

namespace Lorvolin.Common.FileOperation
{
    /// <summary>
    /// File and directory operations. Failures are logged and returned as false.
    /// </summary>
    static class CFileOperate
    {
        /// <summary>
        /// One logger shared by all methods; each entry is tagged with the fixed string
        /// "CFileOperate", since a static class has no instance to pass as the tag.
        /// </summary>
        private static CDebugLog cDebLog = new CDebugLog();

        /// <summary>
        /// Copy a file. The destination folder is created when it is missing.
        /// </summary>
        public static bool CopyFile(string srcPath, string destPath, bool overwrite)
        {
            try
            {
                // GetFullPath comes first so that a bare name such as "a.txt" yields the current
                // folder; GetDirectoryName("a.txt") alone gives an empty string, which
                // CreateDirectory rejects with an exception.
                string destDir = Path.GetDirectoryName(Path.GetFullPath(destPath));
                Directory.CreateDirectory(destDir);
                // With overwrite false, an existing destination throws IOException, which ends
                // here as false.
                File.Copy(srcPath, destPath, overwrite);
            }
            catch (Exception e)
            {
                cDebLog.OutWithTag("CFileOperate", 10, "Failed CopyFile().\n\tsrc = {0}\n\tdest= {1}\n\tException = {2}", srcPath, destPath, e.Message);
                return false;
            }
            return true;
        }

        public static bool DeleteFile(string path)
        {
            try
            {
                // File.Delete does not throw for a file that does not exist, so a missing file
                // still returns true.
                File.Delete(path);
            }
            catch (Exception e)
            {
                cDebLog.OutWithTag("CFileOperate", 10, "Failed DeleteFile(). path = {0}\n\tException = {1}", path, e.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Copy the whole tree of srcPath into destPath, which may exist already.
        /// </summary>
        public static bool CopyDirectory(string srcPath, string destPath, bool overwrite)
        {
            try
            {
                Directory.CreateDirectory(destPath);
                foreach (string file in Directory.GetFiles(srcPath))
                {
                    // Path.GetFileName keeps only the name, so src\x.txt is copied to dest\x.txt.
                    File.Copy(file, Path.Combine(destPath, Path.GetFileName(file)), overwrite);
                }
                foreach (string dir in Directory.GetDirectories(srcPath))
                {
                    // A failing subfolder has already logged its own error, so the false is passed
                    // up with no second entry; files copied before it stay in the destination.
                    if (!CopyDirectory(dir, Path.Combine(destPath, Path.GetFileName(dir)), overwrite))
                    {
                        return false;
                    }
                }
            }
            catch (Exception e)
            {
                cDebLog.OutWithTag("CFileOperate", 10, "Failed CopyDirectory().\n\tsrc = {0}\n\tdest= {1}\n\tException = {2}", srcPath, destPath, e.Message);
                return false;
            }
            return true;
        }

        public static bool DeleteDirectory(string path)
        {
            try
            {
                // The true argument deletes all contents as well; a folder that does not exist
                // throws DirectoryNotFoundException and returns false.
                Directory.Delete(path, true);
            }
            catch (Exception e)
            {
                cDebLog.OutWithTag("CFileOperate", 10, "Failed DeleteDirectory(). path = {0}\n\tException = {1}", path, e.Message);
                return false;
            }
            return true;
        }

        public static bool FileExists(string path)
        {
            return File.Exists(path);
        }
    }
}

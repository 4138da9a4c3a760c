/*
 * Computes a file's SHA-256 as lowercase hex and hands it back through the ref argument; on any
 * failure it logs and returns false, leaving hash as it was.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Lorvolin.Common.DebugLog;

namespace Lorvolin.Common.HashSHA256
{
    class CHashSHA256
    {
        private CDebugLog cDebLog = new CDebugLog();

        /// <summary>
        /// Get the SHA-256 of a file as lowercase hex, as sha256sum prints it.
        /// </summary>
        /// <returns>false : the file could not be read.</returns>
        public bool GetHashFromFile(string path, ref string hash)
        {
            try
            {
                using (SHA256 sha256 = SHA256.Create())
                using (FileStream stream = File.OpenRead(path))
                {
                    StringBuilder sb = new StringBuilder();
                    foreach (byte b in sha256.ComputeHash(stream))
                    {
                        // x2 pads each byte to two digits, so 10 gives "0a" and the 32 hash bytes
                        // always make 64 characters.
                        sb.Append(b.ToString("x2"));
                    }
                    hash = sb.ToString();
                }
            }
            catch (Exception e)
            {
                // Missing or unreadable files end here, logged at level 10.
                cDebLog.OutWithTag(this, 10, "Failed GetHashFromFile() : path = {0}\n\tException = {1}", path, e.Message);
                return false;
            }
            return true;
        }
    }
}

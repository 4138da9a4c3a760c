using System;
using System.Net;
using Lorvolin.Common.DebugLog;

namespace Lorvolin.Common.DownloadFileSize
{
    class CDownloadFileSize
    {
        private CDebugLog cDebLog = new CDebugLog();

        /// <summary>
        /// Get the size of a remote file from the Content-Length of an HTTP HEAD request.
        /// </summary>
        /// <returns>false : the size could not be had.</returns>
        public bool GetDownloadFileSize(Uri srcUri, out long fileSize)
        {
            fileSize = 0;
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(srcUri);
                request.Method = "HEAD";
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    if (response.ContentLength < 0)
                    {
                        return false;
                    }
                    fileSize = response.ContentLength;
                }
            }
            catch (Exception e)
            {
                cDebLog.OutWithTag(this, 10, "Failed GetDownloadFileSize() : uri = {0}\n\tException = {1}", srcUri, e.Message);
                return false;
            }
            return true;
        }
    }
}

using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using Lorvolin.Common.DebugLog;

namespace Lorvolin.Common.DownloadFiles
{
    /// <summary>
    /// Asynchronous file download. One object serves each file in turn : the next download may be
    /// started from the DownloadFinished handler of the previous one.
    /// </summary>
    class CDownloadFiles : IDisposable
    {
        public event AsyncCompletedEventHandler DownloadFinished;
        public event DownloadProgressChangedEventHandler DownloadProgressChanged;

        private WebClient webClient;
        private CDebugLog cDebLog = new CDebugLog();

        public CDownloadFiles()
        {
            webClient = new WebClient();
            webClient.DownloadFileCompleted += completedDownloadFile;
            webClient.DownloadProgressChanged += progressChangedDownloadFile;
        }

        public void Dispose()
        {
            if (webClient != null)
            {
                webClient.CancelAsync();
                webClient.Dispose();
            }
            webClient = null;
        }

        /// <summary>
        /// Start download srcUri into destPath. The folder of destPath is created when it is missing.
        /// </summary>
        /// <returns>false : could not start.</returns>
        public bool StartDownload(Uri srcUri, string destPath)
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(destPath)));
                webClient.DownloadFileAsync(srcUri, destPath);
            }
            catch (Exception e)
            {
                cDebLog.OutWithTag(this, 10, "Failed StartDownload() : src = {0}, dest = {1}\n\tException = {2}", srcUri, destPath, e.Message);
                return false;
            }
            return true;
        }

        private void completedDownloadFile(object sender, AsyncCompletedEventArgs e)
        {
            if (DownloadFinished != null)
            {
                DownloadFinished(this, e);
            }
        }

        private void progressChangedDownloadFile(object sender, DownloadProgressChangedEventArgs e)
        {
            if (DownloadProgressChanged != null)
            {
                DownloadProgressChanged(this, e);
            }
        }
    }
}

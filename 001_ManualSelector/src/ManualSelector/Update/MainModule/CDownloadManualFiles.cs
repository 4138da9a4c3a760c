using System;
using System.Collections.Generic;
using System.Net;
using Lorvolin.Common.AsyncFunc;
using Lorvolin.Common.DownloadFiles;
using Lorvolin.Common.FileOperation;
using Lorvolin.Common.HashSHA256;
using Lorvolin.Common.NetworkAvailable;
using Lorvolin.Common.Update;
using ManualSelector.Update.MainModule.Properties;

namespace ManualSelector.Update.MainModule
{
    /// <summary>
    /// Download files class.
    /// </summary>
    class CDownloadManualFiles : CAsyncFunc, IDisposable
    {
        /// <summary>
        /// Download manual result
        /// </summary>
        public enum DownloadManualResult
        {
            NotOperated = 0,                //!<Not operated
            Success = 1,                    //!<Success
            FailedDownload = 2,             //!<Failed download new manual files.
            NotConnectedLorvolinServer = 3,     //!<Failed: not connected Lorvolin server.
            OtherError = 4                  //!<Other error
        }
        public DownloadManualResult ResultDL = DownloadManualResult.NotOperated;  //!< Result download target files

        // Async progress changed delegate
        public delegate void AsyncProgressChangeEventHandler(List<UpdateManualInfo> ListUpdateManualInfo, int DownloadingPercentage);    //!<Event handler definition

        // Async progress changed event
        private event AsyncProgressChangeEventHandler downloadProgressChanged;    //!<Events
        public AsyncProgressChangeEventHandler DownloadProgressChanged   //!<Events get & set instance
        {
            get { return downloadProgressChanged; }
            set { downloadProgressChanged = value; }
        }
        private CDownloadFiles dlClient;    //!<DownloadFiles class object
        private int preDownloadingPercentage;   //!<Last downloading percentage
        public List<UpdateManualInfo> ListUpdateManualInfo = new List<UpdateManualInfo>();
        private List<UpdateManualInfo> listUpdateManualInfo = new List<UpdateManualInfo>();


        /// <summary>
        /// Constructor
        /// </summary>
        public CDownloadManualFiles()
        {
            ListUpdateManualInfo = new List<UpdateManualInfo>();
            ListUpdateManualInfo.Clear();
            ResultDL = DownloadManualResult.NotOperated;

            listUpdateManualInfo = new List<UpdateManualInfo>();
            listUpdateManualInfo.Clear();
        }

        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose()
        {
            if (dlClient != null)
            {
                dlClient.Dispose();
            }
            dlClient = null;
        }

        /// <summary>
        /// Execute async method.
        /// Please call from doAsyncMethod.
        /// And Please create waitressed thread by the method "waitAsyncSequence" 
        /// after it had called.
        /// </summary>
        protected override void executeFunc()
        {
            cDebLog.OutWithTag(this, 3, "executeFunc function executed on thread {0}.", System.Threading.Thread.CurrentThread.ManagedThreadId);

            // <Copy update file information to list value>
            listUpdateManualInfo.Clear();
            // The items are shared, so the state changes made below are seen by the caller through
            // ListUpdateManualInfo, and the Clear above never empties the caller's list.
            listUpdateManualInfo.AddRange(ListUpdateManualInfo);


            CNetworkAvailable netAvailable = new CNetworkAvailable();
            // If the server cannot be reached, nothing is downloaded. Every entry stays in its
            // starting state and the result is NotConnectedLorvolinServer.
            if (!netAvailable.IsInternetConnectedCheckByHttp( AppConstants.ASKPC_SERVER_LOOT ) )
            {
                cDebLog.OutWithTag(this, 10, "Failed : Could not connect {0}.", AppConstants.ASKPC_SERVER_LOOT);

                // Complete function.
                ResultDL = DownloadManualResult.NotConnectedLorvolinServer;
                finallyAsyncMethod();
                return;
            }

            // Continue async sequence.
            downloadNextManualFiles();
            notifyDownloadProgress(listUpdateManualInfo, 0);
        }

        /// <summary>
        /// Download next files.
        /// </summary>
        private void downloadNextManualFiles()
        {
            cDebLog.OutWithTag(this, 3, "downloadNextManualFiles function executed on thread {0}.", System.Threading.Thread.CurrentThread.ManagedThreadId);

            foreach (UpdateManualInfo manuInfo in listUpdateManualInfo)
            {
                // Only entries still at NotOperated are started, so each completion can run this loop
                // again without repeating a download. At most one file is Operating at any time.
                if (manuInfo.HasDownloaded == MANUUPDATE_RESULT.NotOperated)
                {
                    // Start download manual file. It is Operating before the start, as the
                    // download may complete before the start has returned.
                    manuInfo.HasDownloaded = MANUUPDATE_RESULT.Operating;
                    if (startDownloadManualFile(manuInfo.DownloadPath, manuInfo.TempPath))
                    {
                        notifyDownloadProgress(listUpdateManualInfo, 0);
                        // One download at a time. The completion handler calls this method again
                        // to pick up the next NotOperated entry.
                        return;  // Please wait for progress.
                    }
                    else
                    {
                        // A file whose download could not be started is marked Failed, and the
                        // loop goes on to the next entry in the same pass.
                        manuInfo.HasDownloaded = MANUUPDATE_RESULT.Failed;
                        notifyDownloadProgress(listUpdateManualInfo, 0);
                    }
                }
            }

            // Check download result.
            ResultDL = DownloadManualResult.Success;
            foreach (UpdateManualInfo manuInfo in listUpdateManualInfo)
            {
                if ((manuInfo.HasDownloaded != MANUUPDATE_RESULT.Success) || 
                    (manuInfo.HasMoved != MANUUPDATE_RESULT.Success))
                {
                    ResultDL = DownloadManualResult.FailedDownload;
                    break;
                }
            }

            // Complete function.
            finallyAsyncMethod();
        }

        /// <summary>
        /// Start download manual file.
        /// </summary>
        /// <param name="srcPath"></param>
        /// <param name="destPath"></param>
        /// <returns></returns>
        private bool startDownloadManualFile(string srcPath, string destPath)
        {
            cDebLog.OutWithTag(this, 3, "startDownloadManualFile function executed on thread {0}.", System.Threading.Thread.CurrentThread.ManagedThreadId);

            // <Prepare class object>
            if (dlClient == null)
            {
                dlClient = new CDownloadFiles();
                // The handlers are attached only once, when the client is first created. The
                // client is then reused for every file, so the handlers are not added again for
                // each download.
                dlClient.DownloadFinished += new System.ComponentModel.AsyncCompletedEventHandler(completedDownloadUpdateInfoFile);
                dlClient.DownloadProgressChanged += new DownloadProgressChangedEventHandler(progressChangedDownloadUpdateInfoFile);
            }

            // This is reset for each file, so the 10-point throttle starts again from 0.
            preDownloadingPercentage = 0;

            // <Prepare parameter of method>
            Uri srcUri = null;
            // Any error while parsing the URI counts as a failed start. The caller then marks the
            // entry Failed instead of letting the exception escape.
            try
            {
                srcUri = new Uri(srcPath);
            }
            catch
            {
                cDebLog.OutWithTag(this, 10, "startDownloadManualFile failed : Could not convert to uri. src={0}, dest={1}.", srcPath, destPath);
                return false;
            }

            // <Start download a manual file. >
            if (dlClient.StartDownload(srcUri, destPath))
            {
                cDebLog.OutWithTag(this, 3, "startDownloadManualFile succeeded: src={0}, dest={1}.", srcPath, destPath);
                return true;
            }

            cDebLog.OutWithTag(this, 10, "startDownloadManualFile failed. : src={0}, dest={1}.", srcPath, destPath);
            return false;
        }

        /// <summary>
        /// Completed download event handler.
        /// </summary>
        private void completedDownloadUpdateInfoFile(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
        {
            // Cancelled and failed downloads are only logged here. The hash check below decides
            // the entry's state, so a partial or missing file ends up Failed.
            if (e.Cancelled)
            {
                cDebLog.OutWithTag(this, 10, "Download canceled.");
            }
            else if (e.Error != null)
            {
                cDebLog.OutWithTag(this, 10, "Download failed.");
            }
            else
            {
                cDebLog.OutWithTag(this, 3, "Download completed.");
            }

            // check hush and file exists.
            checkDownloadResult();
            notifyDownloadProgress(listUpdateManualInfo, 0);


            // Move temp files to local path.
            // Continue async sequence.
            moveTempFilesToLocalPath();
            downloadNextManualFiles();
        }

        /// <summary>
        /// Download progress changed event handler.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void progressChangedDownloadUpdateInfoFile(object sender, DownloadProgressChangedEventArgs e)
        {
            // Progress is reported only after a gain of at least 10 points. For example, events at
            // 5, 12, 19 and 23 report 12 and 23.
            if (preDownloadingPercentage + 10 <= e.ProgressPercentage)
            {
                preDownloadingPercentage = e.ProgressPercentage;
                notifyDownloadProgress(listUpdateManualInfo, e.ProgressPercentage);
            }
        }

        /// <summary>
        /// check download files. 
        /// </summary>
        private void checkDownloadResult()
        {
            cDebLog.OutWithTag(this, 3, "checkDownloadResult().");

            foreach (UpdateManualInfo manuInfo in listUpdateManualInfo)
            {
                // Only the file just downloaded is Operating. Entries that are already finished
                // are not hashed again.
                if (manuInfo.HasDownloaded == MANUUPDATE_RESULT.Operating)
                {
                    string hashDownloadedFile = "";
                    CHashSHA256 hashSHA256 = new CHashSHA256();
                    if (hashSHA256.GetHashFromFile(manuInfo.TempPath, ref hashDownloadedFile))
                    {
                        cDebLog.OutWithTag(this, 3, "downloaded file hash={0}, manuInfo.FileHush={1}.", hashDownloadedFile, manuInfo.FileHush);
                        // This is an exact, case-sensitive string comparison. The expected hash
                        // must use the same format and letter case that CHashSHA256 produces.
                        if (manuInfo.FileHush == hashDownloadedFile)
                        {
                            manuInfo.HasDownloaded = MANUUPDATE_RESULT.Success;
                        }
                        else
                        {
                            cDebLog.OutWithTag(this, 10, "checkDownloadResult() Failed.");
                            cDebLog.OutWithTag(this, 10, "Hash is not matched. \n\tdownloaded file hash={0}.\n\tmanuInfo.FileHush={1}.", hashDownloadedFile, manuInfo.FileHush);
                            manuInfo.HasDownloaded = MANUUPDATE_RESULT.Failed;
                        }
                    }
                    else
                    {
                        cDebLog.OutWithTag(this, 10, "checkDownloadResult() Failed.");
                        cDebLog.OutWithTag(this, 10, "Failed get hash value from downloaded file.");
                        manuInfo.HasDownloaded = MANUUPDATE_RESULT.Failed;
                    }
                }
                // Any Failed entry, whether it failed here or when starting, is set to Quit for
                // moving. The move step skips it, and the final check counts it as a failure.
                if (manuInfo.HasDownloaded == MANUUPDATE_RESULT.Failed)
                {
                    manuInfo.HasMoved = MANUUPDATE_RESULT.Quit;
                }
            }
        }

        /// <summary>
        /// Move temp files to local path.
        /// </summary>
        private void moveTempFilesToLocalPath()
        {
            cDebLog.OutWithTag(this, 3, "moveTempFilesToLocalPath().");

            foreach (UpdateManualInfo manuInfo in listUpdateManualInfo)
            {
                // A NotOperated move state lets each file be copied only once, even though this runs
                // after every download.
                if ((manuInfo.HasDownloaded == MANUUPDATE_RESULT.Success) && 
                    (manuInfo.HasMoved == MANUUPDATE_RESULT.NotOperated) &&
                    CFileOperate.FileExists(manuInfo.TempPath))
                {
                    if (moveManualFile(manuInfo.TempPath, manuInfo.LocalPath))
                    {
                        manuInfo.HasMoved = MANUUPDATE_RESULT.Success;
                    }
                    else{
                        manuInfo.HasMoved = MANUUPDATE_RESULT.Failed;
                    }
                    notifyDownloadProgress(listUpdateManualInfo, 0);
                }
            }
        }

        /// <summary>
        /// Move manual file. 
        /// </summary>
        /// <param name="srcFile"></param>
        /// <param name="destFile"></param>
        /// <returns></returns>
        private bool moveManualFile(string srcFile, string destFile)
        {
            cDebLog.OutWithTag(this, 3, "copyManualFile() : \n\tsrc={0}, \n\tdest={1}.", srcFile, destFile);
            // The copy is tried up to 5 times. After each failure the user is asked to close the
            // manual file, which may be open and locked. After the 5th failed try a prompt is
            // still shown before giving up.
            for (int i = 0; i < 5; i++)
            {
                // An existing manual is overwritten.
                if (CFileOperate.CopyFile(srcFile, destFile, true))
                {
                    cDebLog.OutWithTag(this, 3, "copyManualFile() Succeeded.");
                    return true;
                }

                // Retry operation.
                using (AppMsgBoxForm retryForm = new AppMsgBoxForm(Resources.CloseManualFile))
                {
                    retryForm.ShowDialog();
                }
            }

            cDebLog.OutWithTag(this, 10, "copyManualFile() Failed.: \n\tsrc={0}, \n\tdest={1}.", srcFile, destFile);
            return false;
        }

        
        /// <summary>
        /// Notify downloading percentage.
        /// </summary>
        /// <param name="ListUpdateManualInfo"></param>
        /// <param name="DownloadingPercentage"></param>
        void notifyDownloadProgress(List<UpdateManualInfo> ListUpdateManualInfo, int DownloadingPercentage)
        {
            // With no subscriber, progress is not reported. The download still goes on.
            if (downloadProgressChanged != null)
            {
                downloadProgressChanged(ListUpdateManualInfo, DownloadingPercentage);
            }
        }
    }
}

using System;
using System.Collections.Generic;
using Lorvolin.Common.AsyncFunc;
using Lorvolin.Common.DownloadFileSize;
using Lorvolin.Common.Update;

namespace ManualSelector.Update.MainModule
{
    /// <summary>
    /// Get update information target files list.
    /// </summary>
    class CGetTargetFilesList : CAsyncFunc
    {
        /// <summary>
        /// Update necessary flag.
        /// </summary>
        public bool hasDetected { get; set; }       //!< Flag: true, if update necessary 
        /// <summary>
        /// This is only filled in by a successful load. Otherwise it stays false.
        /// </summary>
        private bool isUpdatingMyself;          //!< Flag: true, if the update is about this program itself
        private List<UpdateManualInfo> listUpdateManualInfo { get; set; }   //!< Update information


        /// <summary>
        /// Constructor
        /// </summary>
        public CGetTargetFilesList()
        {
            listUpdateManualInfo = new List<UpdateManualInfo>();
            listUpdateManualInfo.Clear();
        }

        /// <summary>
        /// get update file information
        /// </summary>
        /// <param name="ListUpdateManualInfo"></param>
        /// <param name="isAboutMyself"></param>
        /// <returns></returns>
        public bool GetResult(
             ref List<UpdateManualInfo> ListUpdateManualInfo
            ,ref bool isAboutMyself
        )
        {
             // This hands over the internal list itself, not a copy. If detection did not succeed,
             // it is the empty list from the constructor.
             ListUpdateManualInfo = this.listUpdateManualInfo;
             isAboutMyself = isUpdatingMyself;

             // The return value is false when the option is missing, the file fails to load, or
             // the list is empty. In those cases the outputs hold the empty list and false.
             return hasDetected;
        }

        ///------------------- Sequence function --------------------

        /// <summary>
        /// Execute async method.
        /// Please call from doAsyncMethod.
        /// And Please create waitressed thread by the method "waitAsyncSequence" 
        /// after it had called.
        /// </summary>
        protected override void executeFunc()
        {
            startGetUpdateInfoFromTargetFile();
        }

        /// <summary>
        /// Failed search update information.
        /// </summary>
        private void failedSearchUpdate()
        {
            // <Update finish >
            hasDetected = false;
            finallyAsyncMethod();
        }

        /// <summary>
        /// Start get target file.
        /// </summary>
        private void startGetUpdateInfoFromTargetFile()
        {
            cDebLog.OutWithTag(this, 3, "startGetUpdateInfoFromTargetFile function executed on thread {0}.", System.Threading.Thread.CurrentThread.ManagedThreadId);
            List<UpdateManualInfo> tmpListUpdateManualInfo = new List<UpdateManualInfo>();
            bool tmp_isUpdatingMyself = false;

            UpdateManualInfo_XmlSerializer updTargetSerial = new UpdateManualInfo_XmlSerializer();

            // <target list file read>
            string targetListPath = "";
            // The path of the target list comes only from the command line. Without it, no update
            // is detected.
            if (!CmdOption.GetTargetListPath(ref targetListPath))
            {
                cDebLog.OutWithTag(this, 10, "Failed : Target file path could not be found in command option.");
                failedSearchUpdate();
                return;
            }
            if (!updTargetSerial.LoadTargetListFile(
                 targetListPath
                ,ref tmpListUpdateManualInfo
                ,ref tmp_isUpdatingMyself)
            )
            {
                cDebLog.OutWithTag(this, 10, "Failed : Target file could not load.");
                failedSearchUpdate();
                return;
            }

            // <Check update manual list count. >
            if (tmpListUpdateManualInfo.Count <= 0)
            {
                cDebLog.OutWithTag(this, 10, "No update available.");
                failedSearchUpdate();
                return;
            }

            // <Get download file size. >
            getDownloadFileSize(tmpListUpdateManualInfo);

            // <Update finish >
            this.hasDetected = true;
            // The fields are set only after every check has passed. A failed run never leaves a
            // partial list behind.
            this.listUpdateManualInfo = tmpListUpdateManualInfo;
            this.isUpdatingMyself = tmp_isUpdatingMyself;
            finallyAsyncMethod();
            return;
        }

        /// <summary>
        /// Get download file size.
        /// </summary>
        /// <param name="listTarget"></param>
        private static void getDownloadFileSize(List<UpdateManualInfo> listTarget)
        {
            CDownloadFileSize dlSize = new CDownloadFileSize();

            foreach (UpdateManualInfo item in listTarget)
            {
                Int64 nFileSize = 0;

                // Initialize value.
                item.FileSize = nFileSize;

                // Get remote file size.
                if (dlSize.GetDownloadFileSize(new Uri(item.DownloadPath), out nFileSize))
                {
                    item.FileSize = nFileSize;
                }
            }
        }

    }
}

/*
 * Drives the manual update window: once shown, it asks a target-list worker for the files to
 * update and fills the list view. It then hands the same list to a download worker and tracks that
 * worker to completion. Both workers report back through callbacks that may arrive off the UI
 * thread, so each callback re-enters itself through Invoke before touching controls. The list of
 * UpdateManualInfo objects is shared state: the form reads each item's HasDownloaded and HasMoved
 * to draw progress and per-row status. Each exit path the form takes sets Environment.ExitCode and
 * closes the form, and a self-update also launches a helper executable.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Reflection;
using Lorvolin.Common.DebugLog;
using Lorvolin.Common.RunProcess;
using Lorvolin.Common.FileOperation;
using Lorvolin.Common.AsyncFunc;

namespace ManualSelector.Update.MainModule
{
    public partial class MainForm : Form
    {
        //進捗バー加算値
        const int PROGRESBAR_ADDVALUE_DOWNLOAD_STARTED = 20;
        /// <summary>
        /// Progress budget per item is 20 + 40 + 10 + 20 = 90: 20 once its download starts, up to
        /// 40 more as it proceeds, 10 once its move starts and 20 more when the move ends.
        /// </summary>
        const int PROGRESBAR_ADDVALUE_DOWNLOAD_COMPLETED = 40;
        const int PROGRESBAR_ADDVALUE_FILEMOVE_STARTED = 10;
        const int PROGRESBAR_ADDVALUE_FILEMOVE_COMPLETED = 20;

        CDebugLog cDebLog = new CDebugLog();
        /// <summary>
        /// Workers are created on first use and kept, so a later start reuses the same instance.
        /// </summary>
        CDownloadManualFiles cDownload = null;
        CGetTargetFilesList cGetTarget = null;

        /// <summary>
        /// Replaced wholesale by the list the target worker returns; the same objects are then
        /// handed to the download worker.
        /// </summary>
        List<UpdateManualInfo> listUpdateManualInfo = new List<UpdateManualInfo>();
        /// <summary>
        /// True when the target worker reports a self-update; it redirects destinations to a temp
        /// folder and switches completion to launching the helper instead of showing a completion
        /// dialog.
        /// </summary>
        bool isUpdatingMyself = false;

        public MainForm()
        {
            cDebLog.OutWithTag( this, 3, "[debug] MainForm Constructor >>>");
            // If InitializeComponent throws, the exception is only logged and construction
            // continues.
            try
            {
                InitializeComponent();
            }
            catch (Exception exception)
            {
                cDebLog.OutWithTag(this, 10, "MainForm Constructor Failed. : Exception = {0}", exception.ToString());
            }
            cDebLog.OutWithTag(this, 3, "[debug] >>> MainForm Constructor");
        }

        private void MainForm_Load(object sender, EventArgs e)
        {
            cDebLog.OutWithTag( this, 3, "[debug] MainForm_Load >>>" );

            // 表題
            this.Text = Properties.Resources.AppName;

            // 文章の表示
            // 登録メッセージのサイズ計算
            int originalLabelSameAsDiscriptionSize = labelOutline.Width;
            // テキストを置き換え
            labelOutline.Text = Properties.Resources.UpdateForReferenceManual;
            // はみ出るようであれば、フォームサイズを調整
            if (originalLabelSameAsDiscriptionSize < labelOutline.PreferredWidth)
            {
                // Widens the form by exactly the overflow: a 200-pixel label whose new text needs
                // 260 pixels adds 60 pixels to the form width; text that fits leaves the width
                // unchanged.
                this.Width = this.Width - originalLabelSameAsDiscriptionSize + labelOutline.PreferredWidth;
            }

            // リストビュー内容の表示
            listViewDownloadFiles.Columns[0].Text = Properties.Resources.ListViewName;
            listViewDownloadFiles.Columns[1].Text = Properties.Resources.ListViewState;
            listViewDownloadFiles.Columns[2].Text = Properties.Resources.ListViewSize;
            // Rows are added only after the target list arrives; until then the columns are sized
            // to their headers alone.
            listViewDownloadFiles.Items.Clear();
            listViewDownloadFiles.AutoResizeColumns(ColumnHeaderAutoResizeStyle.HeaderSize);

            cDebLog.OutWithTag( this, 3, "[debug] >>> MainForm_Load" );
        }

        private void MainForm_Shown(object sender, EventArgs e)
        {
            // Shown fires after the form is first displayed, so the window is on screen before the
            // update work begins.
            StartUpdateManual();
        }

        // アップデートを開始
        private void StartUpdateManual()
        {
            cDebLog.OutWithTag( this, 3, "[debug] StartUpdateManual >>>" );

            // 更新中
            progressBarMain.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            // 登録メッセージのサイズ計算
            int originalLabelSameAsDiscriptionSize = labelCurrentTask.Width;
            // テキストを置き換え
            labelCurrentTask.Text = Properties.Resources.TaskCheckingForUpdates;
            // はみ出るようであれば、フォームサイズを調整
            if (originalLabelSameAsDiscriptionSize < labelCurrentTask.PreferredWidth)
            {
                this.Width = this.Width - originalLabelSameAsDiscriptionSize + labelCurrentTask.PreferredWidth;
            }
            // Repaints now so the new text and marquee are visible before the asynchronous request
            // starts.
            this.Refresh();

            if (null == cGetTarget)
            {
                cGetTarget = new CGetTargetFilesList();
            }

            // On success this returns at once and CompletedGetTargetFilesList is called when the
            // worker finishes; if the worker cannot start, the run ends with UNDO.
            if (false == cGetTarget.StartInvoke(CompletedGetTargetFilesList, this))
            {
                cDebLog.OutWithTag(this, 10, "Failed : Could not start get target info.");
                using (AppMsgBoxForm msgBox1 = new AppMsgBoxForm(Properties.Resources.ErrorGeneral))
                {
                    msgBox1.ShowDialog();
                }
                Environment.ExitCode = AppConstants.APP_RESULT_UNDO;
                this.Close();
                return;
            }

            cDebLog.OutWithTag( this, 3, "[debug] >>> StartUpdateManual" );
        }

        // アップデートを開始
        private void CompletedGetTargetFilesList()
        {
            // The worker may call back from another thread; Invoke reruns this method
            // synchronously on the UI thread, and the return keeps the body from running twice.
            if (true == InvokeRequired)
            {
                Invoke(new CompletedGetTargetFilesListDelegate(CompletedGetTargetFilesList));
                return;
            }

            List<UpdateManualInfo> listInfo = new List<UpdateManualInfo>();
            bool isUpdSelf = false;
            // A failed result is reported as a missing required file and ends with UNDO; the
            // form's list and flag are replaced only on success.
            if (false == cGetTarget.GetResult(ref listInfo, ref isUpdSelf))
            {
                cDebLog.OutWithTag(this, 10, "Failed : Could not get target info.");
                using (AppMsgBoxForm msgBox1 = new AppMsgBoxForm(Properties.Resources.ErrorRequiredFileMissing))
                {
                    msgBox1.ShowDialog();
                }
                Environment.ExitCode = AppConstants.APP_RESULT_UNDO;
                this.Close();
                return;
            }

            listUpdateManualInfo = listInfo;
            isUpdatingMyself = isUpdSelf;
            if (false != isUpdatingMyself)
            {
                // Rewrites the LocalPath of every item in the list wherever it contains the
                // executable's folder, not only the tool's own files.
                ChangeSelfUpdateFilePathToTempDir(listUpdateManualInfo);
            }
            // Fills TempPath and the list-view row for each item; it appends subitems, so it is
            // called once per fetched list.
            makeUpdateManualInfoNonSelealizeMember(listUpdateManualInfo);

            #region ダウンロード対象のListViewを再構築
            // 画面に反映
            listViewDownloadFiles.Items.Clear();
            foreach (UpdateManualInfo item in listUpdateManualInfo)
            {
                // Each item owns its ListViewItem, so later text changes on its subitems show
                // directly in this view.
                listViewDownloadFiles.Items.Add(item.ListItem);
            }
            listViewDownloadFiles.AutoResizeColumns(ColumnHeaderAutoResizeStyle.HeaderSize);
            #endregion

            // Progress callbacks then read HasDownloaded and HasMoved from these same item
            // objects.
            StartDownloadUpdateManual(listUpdateManualInfo);
        }

        /// <summary>
        /// UpdateManualInfoの非シリアライズメンバの初期化
        /// </summary>
        /// <param name="ListUpdateManualInfo"></param>
        private void makeUpdateManualInfoNonSelealizeMember(List<UpdateManualInfo> ListUpdateManualInfo)
        {
            // TempPath joins the temp folder with the file name taken from DownloadPath, so two
            // items whose DownloadPath ends in the same file name get the same TempPath.
            foreach (UpdateManualInfo item in ListUpdateManualInfo)
            {
                // アップデートファイルの保存先をCreateする。
                item.TempPath = Path.Combine(AppConstants.TEMP_FOLDER_PATH, Path.GetFileName( item.DownloadPath ));

                // 画面表示項目の作成
                item.ListItem.Text = item.DisplayName;
                // Subitem order must match the column order: state in column 1, size in column 2.
                item.ListItem.SubItems.Add(item.ListsubStatesItem);
                item.ListItem.SubItems.Add(item.ListsubProgressItem);
                item.ListsubStatesItem.Text = Properties.Resources.ListViewStateWaiting;
                // Size uses decimal megabytes with one decimal place: 2,500,000 bytes gives 2.5
                // followed by the unit text.
                double fileSizeMB = item.FileSize / 1000.0 / 1000.0;
                item.ListsubProgressItem.Text = fileSizeMB.ToString("F1") + Properties.Resources.ListViewSizeUnit;
            }
        }

        private void StartDownloadUpdateManual(List<UpdateManualInfo> ListUpdateManualInfo)
        {
            // 通常表示に戻しておく。
            progressBarMain.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            // Switches from the marquee to a determinate bar; the progress callback later sets
            // Maximum and Value from the item states.
            progressBarMain.Value = 0;
            // 文字表示を更新
            int originalLabelSameAsDiscriptionSize = labelCurrentTask.Width; //  登録メッセージのサイズ計算
            labelCurrentTask.Text = Properties.Resources.ListViewStateGettingUpdates;  // テキストを置き換え
            if (originalLabelSameAsDiscriptionSize < labelCurrentTask.PreferredWidth)  // はみ出るようであれば、フォームサイズを調整
            {
                this.Width = this.Width - originalLabelSameAsDiscriptionSize + labelCurrentTask.PreferredWidth;
            }
            this.Refresh();

            if (null == cDownload)
            {
                cDownload = new CDownloadManualFiles();
            }
            // Callback and list are assigned before StartInvoke so the worker has both from its
            // first report.
            cDownload.DownloadProgressChanged = ProgressChangedDownloadUpdateManual;
            cDownload.ListUpdateManualInfo = ListUpdateManualInfo;
            // On success the worker reports through ProgressChangedDownloadUpdateManual and
            // finally CompletedDownloadUpdateManual; if it cannot start, the run ends with UNDO.
            if (false == cDownload.StartInvoke(CompletedDownloadUpdateManual, this))
            {
                cDebLog.OutWithTag(this, 10, "Failed : Could not start download.");
                using (AppMsgBoxForm msgBox1 = new AppMsgBoxForm(Properties.Resources.ErrorGeneral))
                {
                    msgBox1.ShowDialog();
                }
                Environment.ExitCode = AppConstants.APP_RESULT_UNDO;
                Close();
            }
        }

        /// <summary>
        /// ダウンロードの進捗表示
        /// </summary>
        /// <param name="ListUpdateManualInfo"></param>
        /// <param name="DownloadingPercentage"></param>
        private void ProgressChangedDownloadUpdateManual(List<UpdateManualInfo> ListUpdateManualInfo, int DownloadingPercentage)
        {
            if (true == this.InvokeRequired)
            {
                Invoke(new ProgressChangedDownloadUpdateManualDelegate(ProgressChangedDownloadUpdateManual), ListUpdateManualInfo, DownloadingPercentage);
                return;
            }

            int iDLComplated = 0;
            int iDLProgressing = 0;
            int iMoveComplated = 0;
            int iMoveProgressing = 0;

            foreach (UpdateManualInfo item in ListUpdateManualInfo)
            {
                // Quit, Failed and Success all count as a finished download worth the full 60; an
                // Operating download earns 20 plus its share of 40 by integer division, so 33
                // percent gives 20 + 1320 / 100 = 33, and the same percentage is applied to every
                // Operating item.
                if (MANUUPDATE_RESULT.Success == item.HasDownloaded || MANUUPDATE_RESULT.Failed == item.HasDownloaded || MANUUPDATE_RESULT.Quit == item.HasDownloaded)
                {
                    // ダウンロード完了した数
                    iDLComplated += PROGRESBAR_ADDVALUE_DOWNLOAD_STARTED + PROGRESBAR_ADDVALUE_DOWNLOAD_COMPLETED;
                }
                else if (MANUUPDATE_RESULT.Operating == item.HasDownloaded)
                {
                    // ダウンロード中の数
                    iDLProgressing += PROGRESBAR_ADDVALUE_DOWNLOAD_STARTED + (PROGRESBAR_ADDVALUE_DOWNLOAD_COMPLETED * DownloadingPercentage) / 100;
                }

                // A finished move is worth 30; a move in progress earns only its 10 starting units
                // with no partial credit, and NotOperated earns nothing.
                if (MANUUPDATE_RESULT.Success == item.HasMoved || MANUUPDATE_RESULT.Failed == item.HasMoved || MANUUPDATE_RESULT.Quit == item.HasMoved)
                {
                    // 完了した数
                    iMoveComplated += PROGRESBAR_ADDVALUE_FILEMOVE_STARTED + PROGRESBAR_ADDVALUE_FILEMOVE_COMPLETED;
                }
                else if (MANUUPDATE_RESULT.Operating == item.HasMoved)
                {
                    // 移動中の数
                    iMoveProgressing += PROGRESBAR_ADDVALUE_FILEMOVE_STARTED;
                }
            }

            // プログレスバーを進捗させる
            progressBarMain.Maximum = ListUpdateManualInfo.Count * (PROGRESBAR_ADDVALUE_DOWNLOAD_STARTED + PROGRESBAR_ADDVALUE_DOWNLOAD_COMPLETED + PROGRESBAR_ADDVALUE_FILEMOVE_STARTED + PROGRESBAR_ADDVALUE_FILEMOVE_COMPLETED);
            // Example with two items: one downloaded and moving scores 60 + 10, the other
            // downloading at 50 percent scores 20 + 20, so Value is 110 of Maximum 180. Maximum is
            // set first, and Value stays within it while DownloadingPercentage is at most 100; an
            // empty list gives 0 of 0.
            progressBarMain.Value = iDLComplated + iDLProgressing + iMoveComplated + iMoveProgressing;

            // 個別アイテムの状態表記
            foreach (UpdateManualInfo item in ListUpdateManualInfo)
            {
                // Row text precedence: both steps Success shows Complete, both NotOperated shows
                // Waiting, any Quit or Failed in either step shows Failed, and any other mix, such
                // as a finished download with a pending move, shows Downloading.
                if (MANUUPDATE_RESULT.Success == item.HasDownloaded && MANUUPDATE_RESULT.Success == item.HasMoved)
                {
                    item.ListsubStatesItem.Text = Properties.Resources.ListViewStateComplete;
                }
                else if (MANUUPDATE_RESULT.NotOperated == item.HasDownloaded && MANUUPDATE_RESULT.NotOperated == item.HasMoved)
                {
                    item.ListsubStatesItem.Text = Properties.Resources.ListViewStateWaiting;
                }
                else if (MANUUPDATE_RESULT.Quit == item.HasDownloaded || MANUUPDATE_RESULT.Failed == item.HasDownloaded || MANUUPDATE_RESULT.Quit == item.HasMoved || MANUUPDATE_RESULT.Failed == item.HasMoved)
                {
                    item.ListsubStatesItem.Text = Properties.Resources.ListViewStateFailed;
                }
                else
                {
                    item.ListsubStatesItem.Text = Properties.Resources.ListViewStateGettingUpdates;
                }
            }
            listViewDownloadFiles.AutoResizeColumns(ColumnHeaderAutoResizeStyle.HeaderSize);
        }

        private void CompletedDownloadUpdateManual()
        {
            if (true == this.InvokeRequired)
            {
                Invoke(new CompletedDownloadUpdateManualDelegate(CompletedDownloadUpdateManual));
                return;
            }

            // Only the two connection results end the run as failures here; any other result value
            // falls through to the success handling below.
            CDownloadManualFiles.DownloadManualResult eResult = cDownload.ResultDL;

            // ネットワークに接続できない
            if (CDownloadManualFiles.DownloadManualResult.NotConnectedLorvolinServer == eResult)
            {
                using (AppMsgBoxForm msgBox1 = new AppMsgBoxForm(Properties.Resources.ErrorNoInternetConnection))
                {
                    msgBox1.ShowDialog();
                }
                // A server that cannot be reached ends with UNDO, while a broken download ends
                // with FAIL.
                Environment.ExitCode = AppConstants.APP_RESULT_UNDO;
                Close();
                return;
            }
            // ネットワーク断とかが発生
            else if (CDownloadManualFiles.DownloadManualResult.FailedDownload == eResult)
            {
                cDebLog.OutWithTag(this, 10, "Failed : Download failed.");
                using (AppMsgBoxForm msgBox1 = new AppMsgBoxForm(Properties.Resources.ErrorDownloadFailed))
                {
                    msgBox1.ShowDialog();
                }
                Environment.ExitCode = AppConstants.APP_RESULT_FAIL;
                Close();
                return;
            }

            // マニュセル自体のアップデートを行った場合。
            if (false != isUpdatingMyself)
            {
                // アップデートの補助プログラムを起動する。
                if (false != ExecuteSelfUpdateHelper())
                {
                    // 補助プログラムを起動した。
                    Environment.ExitCode = AppConstants.APP_RESULT_SUCCESS;
                    // Success here means the helper was launched; no completion dialog is shown on
                    // the self-update path.
                    cDebLog.OutWithTag(this, 10, "Succeed Update.");
                }
                else
                {
                    // 補助プログラムの起動に失敗した。
                    Environment.ExitCode = AppConstants.APP_RESULT_FAIL;
                    cDebLog.OutWithTag(this, 10, "Failed : Could not start {0}.");
                }
            }
            else
            {
                using (AppMsgBoxForm msgBox1 = new AppMsgBoxForm(Properties.Resources.UpdateComplete))
                {
                    msgBox1.ShowDialog();
                }
                Environment.ExitCode = AppConstants.APP_RESULT_SUCCESS;
                cDebLog.OutWithTag(this, 10, "Succeed Update.");
            }
            // Every path through this method closes the form, which returns control to Main after
            // Application.Run.
            Close();
            return;
        }

        /// <summary>
        /// 自分自身のアップデート時にファイル移動を行う為のテンポラリフォルダの取得
        /// </summary>
        /// <returns>フォルダのパス</returns>
        private string getSelfUpdateTempDir()
        {
            // New copies of the tool's own files are routed here instead of into the running
            // executable's folder.
            return AppConstants.TEMP_LASTEST_MANUSEL_FOLDER_PATH;
        }

        /// <summary>
        /// 自分自身の実行フォルダの取得
        /// </summary>
        /// <returns>フォルダのパス</returns>
        private string getManuselDir()
        {
            // Directory of the executing assembly's file, the folder the tool runs from.
            string assemblyFullPathString = Assembly.GetExecutingAssembly().Location;
            string executablePath = Path.GetDirectoryName(assemblyFullPathString);
            return executablePath;
        }

        /// <summary>
        /// ダウンロード対象のファイルが自分自身のアップデートが必要であった場合に、ファイル移動先のパスを書き換える。
        /// </summary>
        /// <param name="ListUpdateManualInfo"></param>
        private void ChangeSelfUpdateFilePathToTempDir(List<UpdateManualInfo> ListUpdateManualInfo)
        {
            string manuselDir = getManuselDir();
            string selfUpdateTempDir = getSelfUpdateTempDir();

            foreach (UpdateManualInfo item in ListUpdateManualInfo)
            {
                // string.Replace swaps each case-sensitive occurrence of the executable folder
                // text; a LocalPath that does not contain it stays unchanged.
                item.LocalPath = item.LocalPath.Replace(manuselDir, selfUpdateTempDir);
            }
        }

        private bool ExecuteSelfUpdateHelper()
        {
            string executePath = "";
            string executeArgment = "";
            string debugParam = "";
            string additionalParam = "";

            // The helper is looked up next to this executable and is told which program to start
            // afterwards, which folders to move between, which process to wait for, and an
            // argument to pass on.
            executePath = Path.Combine(getManuselDir(), AppConstants.SELFUPDATE_EXENAME);
            executeArgment = "/exePath:\"" + Path.Combine( getManuselDir(), AppConstants.SEARCHUPDATE_EXENAME ) + "\"";
            debugParam = "/exeArgment:/noconfirmation";
            additionalParam = "/moveDir:\"" + getSelfUpdateTempDir() + "\",\"" + getManuselDir() + "\"";

            // 実行対象ファイルが存在しているか
            if ( false == CFileOperate.FileExists( executePath ) )
            {
                cDebLog.OutWithTag( this, 10, "Failed : {0} is missing.", AppConstants.SELFUPDATE_EXENAME );
                using (AppMsgBoxForm msgBox1 = new AppMsgBoxForm(Properties.Resources.ErrorRequiredFileMissing))
                {
                    msgBox1.ShowDialog();
                }
                // A missing helper is already reported to the user here, so the caller only sets
                // the exit code.
                return false;
            }

            // Assembled command line: /exePath:"<dir>\<search exe>" /moveDir:"<temp dir>","<dir>"
            // /waitProcess:<update exe> /exeArgment:/noconfirmation.
            string waitProcessFileName = "/waitProcess:" + AppConstants.MANUUPDATE_EXENAME;

            // プロセスを起動する
            string cmdLine = executeArgment + " " + additionalParam + " " + waitProcessFileName + " " + debugParam;
            using (CRunProcess cRunApp = new CRunProcess())
            {
                // The helper is started through the shell, and any failure here is reported to the
                // user before returning false.
                if (false == cRunApp.StartProcess(executePath, cmdLine, true, null, ProcessWindowStyle.Normal))
                {
                    cDebLog.OutWithTag(this, 10, "Failed : Could not execute {0}.", AppConstants.SELFUPDATE_EXENAME);
                    using (AppMsgBoxForm msgBox1 = new AppMsgBoxForm(Properties.Resources.ErrorGeneral))
                    {
                        msgBox1.ShowDialog();
                    }
                    return false;
                }
            }
            // True is returned once StartProcess reports success.
            return true;
        }

        protected override void Dispose(bool disposing)
        {
            // When disposing with a designer container present, the container and any download
            // worker are released before the base form.
            if (disposing && (components != null))
            {
                components.Dispose();
                if (null != cDownload)
                {
                    cDownload.Dispose();
                }
            }
            base.Dispose(disposing);
        }


        #region メソッド

        // 共有メンバ
        private delegate void CompletedGetTargetFilesListDelegate();
        /// <summary>
        /// Delegate types matching the callback signatures, used to marshal each callback through
        /// Invoke.
        /// </summary>
        private delegate void ProgressChangedDownloadUpdateManualDelegate(List<UpdateManualInfo> ListUpdateManualInfo, int DownloadingPercentage);
        private delegate void CompletedDownloadUpdateManualDelegate();

        #endregion
    }
}

/*
 * Entry point of the update tool: it logs start, requires administrator rights, then uses a
 * per-logon and a cross-user mutex so only one copy runs before showing MainForm. The exit code
 * starts as a sentinel and is overwritten by whichever path ends the run; it is also written into
 * the closing log line. The temp folder is deleted only after the form has run, so early refusals
 * return without touching it.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics;

using Lorvolin.Common.DebugLog;
using Lorvolin.Common.Administrator;
using Lorvolin.Common.MultipleInstancePreventer;
using Lorvolin.Common.WakeupExitingWindow;

using ManualSelector.Update.MainModule.Properties;

namespace ManualSelector.Update.MainModule
{
    static class Program
    {
        /// <summary>
        /// アプリケーションのメイン エントリ ポイントです。
        /// </summary>
        [STAThread]
        static void Main()
        {
            LogAppStart();

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // If no later step assigns ExitCode, this sentinel is what the process returns and
            // what LogAppEnd prints.
            Environment.ExitCode = AppConstants.APP_RESULT_NO_EXIT_CODE;
            CAdministrator admin = new CAdministrator();
            // Without administrator rights the run ends with UNDO before any mutex is taken.
            if (false == admin.CheckAuthority())
            {
                cDebLog.OutWithTag("Main", 10, "Error : Not Administrator.");
                using (AppMsgBoxForm msgBox1 = new AppMsgBoxForm(Resources.ErrorNotAdministrator))
                {
                    msgBox1.ShowDialog();
                }
                Environment.ExitCode = AppConstants.APP_RESULT_UNDO;
                LogAppEnd();
                return;
            }

            // マルチログイン防止
            using (CMultipleInstancePreventer cMultipleLogonStarter = new CMultipleInstancePreventer(AppConstants.UPDATE_LOCAL_MUTEX_NAME, false))
            using (CMultipleInstancePreventer cMultipleUserStarter = new CMultipleInstancePreventer(AppConstants.UPDATE_GLOBAL_MUTEX_NAME, false))
            {
                // The local mutex is checked first: if it is held, the existing window is brought
                // forward instead. Only when it is free is the global mutex checked, which catches
                // another user's session. Both are released when the using blocks end.
                if (false == cMultipleLogonStarter.GetMutex())
                {
                    // 同じログオンで多重起動はないはず
                    cDebLog.OutWithTag("Main", 10, "Error : This user is already running this app.");

                    // 最優先で動作しているアプリケーションを引っ張り出す
                    CWakeupExitingWindow cWakeupWindow = new CWakeupExitingWindow();
                    cWakeupWindow.WakeupWindow();

                    Environment.ExitCode = AppConstants.APP_RESULT_UNDO;
                    LogAppEnd();
                    return;
                }
                else if (false == cMultipleUserStarter.GetMutex())
                {
                    // マルチログイン起動禁止条件
                    cDebLog.OutWithTag("Main", 10, "Error : Another user is running this app.");
                    using (AppMsgBoxForm msgBox1 = new AppMsgBoxForm(Resources.ErrorAnotherUserRunning))
                    {
                        msgBox1.ShowDialog();
                    }
                    // WakeUpアプリケーションを変えなければならないので放置。

                    Environment.ExitCode = AppConstants.APP_RESULT_UNDO;
                    LogAppEnd();
                    return;
                }
                // マルチログイン防止 end
                else
                {
                    cDebLog.OutWithTag("Main", 3, "Run Main Form.");
                    // Blocks until MainForm closes; the form's own exit paths each set ExitCode
                    // before calling Close.
                    Application.Run(new MainForm());
                    // LogAppEnd() は終了処理の再に行う。
                }
            }

            // Reached only after the form has run; the early returns above skip this cleanup.
            DeleteTempFolder();
            LogAppEnd();
            return;
        }

        private static CDebugLog cDebLog = new CDebugLog();

        private static void LogAppStart()
        {
            cDebLog.OutWithTag("App Start", 10, "\n*************************************************************" + 
                                                             "\n***    Update Manual Files :  !!!  Start  !!!             ***" + 
                                                             "\n*************************************************************");
        }
        private static void LogAppEnd()
        {
            // The {0} placeholder receives the final exit code, so the log records how the run
            // ended.
            cDebLog.OutWithTag("App End", 10, "\n*************************************************************" + 
                                                           "\n***    Update Manual Files :  !!!  End with {0}  !!!      ***" + 
                                                           "\n*************************************************************\n", System.Environment.ExitCode);
        }

        /// <summary>
        /// Conditional("DEBUG") removes every call to this method from builds without the DEBUG
        /// symbol.
        /// </summary>
        [Conditional("DEBUG")]
        private static void DebugMessageBox(string message)
        {
            MessageBox.Show(message, Resources.AppName, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// テンポラリフォルダを削除
        /// </summary>
        private static void DeleteTempFolder()
        {
            try 
            {
                // Recursive delete; any exception, such as a missing folder or a file still in
                // use, is logged and swallowed, so it cannot change the exit code.
                System.IO.Directory.Delete(AppConstants.TEMP_FOLDER_PATH, true);
            }
            catch( Exception e )
            {
            	cDebLog.OutWithTag("Main", 10, "Failed to delete temp folder.\n\t Exception = {0}", e.ToString());
            }
        }

    }
}

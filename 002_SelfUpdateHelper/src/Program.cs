/*
 * Command-line helper that replaces another program's files once that program has quit, then
 * starts an executable. Main first turns each /moveFile: and /moveDir: argument into a MoveInfo
 * entry. It then reads /waitProcess:, /exePath: and /exeArgment: and polls until every process
 * found under the given name has exited. Next it copies each source over its destination and
 * deletes the source, and finally launches the executable with elevation requested. All parsed
 * state lives in static fields that are filled in that order. Any failure writes a log entry, sets
 * exit code -1 and returns early.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.Windows.Forms;
using System.Threading;
using Lorvolin.Common.FileOperation;
using Lorvolin.Common.DebugLog;


namespace SelfUpdateHelper
{
    class Program
    {
        /// <summary>
        /// Moves are kept in command-line order and carried out later in that same order.
        /// </summary>
        private static List<MoveInfo> listMoveInfo = new List<MoveInfo>();

        private static string processNameForWait = "";

        private static string pathExecuteFileAfterUpdate = "";

        private static string argumentsExecuteFileAfterUpdate = "";

        private static CDebugLog cDebLog = new CDebugLog();

        /// <summary>
        /// Milliseconds slept between checks; with WAIT_RETRY_NUM at 100, the wait for the old
        /// process lasts at most about 100 seconds.
        /// </summary>
        private const int WAIT_TIME = 1000;

        private const int WAIT_RETRY_NUM = 100;

        [STAThread]
        static void Main(string[] args)
        {
            LogAppStart();

            listMoveInfo.Clear();
            processNameForWait = "";
            pathExecuteFileAfterUpdate = "";

            foreach (string item in args)
            {
                MoveInfo mvInfo;
                string strFilePath;

                //
                //  「/moveFile:」 オプションの指定がある場合。
                //
                if (item.Contains("/moveFile:") ||
                    item.Contains("/moveDir:") )
                {
                    mvInfo = new MoveInfo();
                    strFilePath = "";

                    if (item.Contains("/moveFile:"))
                    {
                        mvInfo.MoveType = MoveInfo.Type.File;
                        // The tag is matched anywhere in the argument, and every occurrence is
                        // removed; what remains is taken as the path pair.
                        strFilePath = item.Replace("/moveFile:", "");
                    }
                    else if ( item.Contains("/moveDir:"))
                    {
                        mvInfo.MoveType = MoveInfo.Type.Directory;
                        strFilePath = item.Replace("/moveDir:", "");
                    }


                    // For "/moveFile:new\a.dll,app\a.dll" the split gives source "new\a.dll" and
                    // destination "app\a.dll"; any further comma-separated parts are ignored.
                    string[] parameter = strFilePath.Split(',');

                    mvInfo.srcPath = parameter[0];
                    mvInfo.destPath = parameter[1];

                    cDebLog.OutWithTag("Check Option", 10, "Move[{0}] {1}. \n\tsrc = {2}\n\tdest= {3}", listMoveInfo.Count, mvInfo.MoveType.ToString(), mvInfo.srcPath, mvInfo.destPath);

                    listMoveInfo.Add(mvInfo);
                }
             }


            // At least one move is required; without one, no further option is read and the
            // program ends with exit code -1.
            if (listMoveInfo.Count <= 0)
            {
                cDebLog.OutWithTag("Check Option", 10, "Error : Not either /moveFile: or /moveDir: option is spcified.");
                Environment.ExitCode = -1;
                LogAppEnd();
                return;
            }


            //
            //  「/waitProcess:」 オプションの指定があるか。
            //
            foreach (string item in args)
            {
                if (item.Contains("/waitProcess:"))
                {
                    // Only the first argument carrying this tag is used, because the loop breaks
                    // after it.
                    processNameForWait = item.Replace("/waitProcess:", "");

                    cDebLog.OutWithTag("Check Option", 10, "/waitProcess: option = {0}", processNameForWait);

                    break;
                }
            }

            // Both empty and blank values are rejected.
            if (string.IsNullOrWhiteSpace(processNameForWait))
            {
                cDebLog.OutWithTag("Check Option", 10, "Error : /waitProcess: option is not spcified.");
                Environment.ExitCode = -1;
                LogAppEnd();
                return;
            }


            //
            //  「/exePath:」 オプションの指定があるか。
            //
            foreach (string item in args)
            {
                if (item.Contains("/exePath:"))
                {
                    pathExecuteFileAfterUpdate = item.Replace("/exePath:", "");

                    cDebLog.OutWithTag("Check Option", 10, "/exePath: option = {0}", pathExecuteFileAfterUpdate);

                    break;
                }
            }

            //
            //  「/exeArgment:」 オプションの指定があるか。
            //
            foreach (string item in args)
            {
                if (item.Contains("/exeArgment:"))
                {
                    // This option is not required; when it is absent, the new program is started
                    // with empty arguments.
                    argumentsExecuteFileAfterUpdate = item.Replace("/exeArgment:", "");

                    cDebLog.OutWithTag("Check Option", 10, "/exeArgment: option = {0}", argumentsExecuteFileAfterUpdate);

                    break;
                }
            }


            // Unlike the arguments, the executable path is mandatory, because starting it is the
            // helper's last step.
            if (string.IsNullOrWhiteSpace(pathExecuteFileAfterUpdate))
            {
                cDebLog.OutWithTag("Main", 10, "Error : /exePath: option is not spcified.");
                Environment.ExitCode = -1;
                LogAppEnd();
                return;
            }


            //
            //  Good By Old Program!!
            //
            Process[] procs = Process.GetProcessesByName(processNameForWait);

            // The process list is captured once, and each pass re-reads HasExited on those same
            // objects, so a process started later under the same name is not waited for. If no
            // such process is running, the wait is skipped entirely.
            if ( procs.Length > 0 )
            {
                bool isProcessExited = false;
                int retryCount;
                for ( retryCount = 0; retryCount < WAIT_RETRY_NUM; retryCount++ )
                {
                    // Each pass assumes all processes have exited and clears the flag at the first
                    // one still running.
                    isProcessExited = true;
                    foreach(Process checkPrc in procs)
                    {
                        if (!checkPrc.HasExited)
                        {
                            isProcessExited = false;
                            break;
                        }
                    }


                    if ( isProcessExited ) break;
                    Thread.Sleep(WAIT_TIME);
                }


                // Check timeout
                if (!isProcessExited)
                {
                    // The flag is still false only when all 100 checks found a process running; no
                    // file has been touched at this point.
                    cDebLog.OutWithTag("Main", 10, "Error : time out wait process.");
                    Environment.ExitCode = -1;
                    LogAppEnd();
                    return;
                }
            }

            //
            //  Copy and Delete old files.
            //
            foreach (MoveInfo item in listMoveInfo)
            {
                if (item.MoveType == MoveInfo.Type.File)
                {
                    // The source is deleted only after its copy reports success, so a failed copy
                    // leaves the source in place. A failure also stops the loop, leaving any
                    // earlier moves already completed.
                    if (!CFileOperate.CopyFile( item.srcPath, item.destPath, true))
                    {
                        cDebLog.OutWithTag("Main", 10, "Failed move {0}. \n\tsrc = {1}\n\tdest= {2}", item.MoveType.ToString(), item.srcPath, item.destPath);
                        Environment.ExitCode = -1;
                        LogAppEnd();
                        return;
                    }
                    CFileOperate.DeleteFile(item.srcPath);
                }
                else if (item.MoveType == MoveInfo.Type.Directory)
                {
                    if (!CFileOperate.CopyDirectory(item.srcPath, item.destPath, true))
                    {
                        cDebLog.OutWithTag("Main", 10, "Failed move {0}. \n\tsrc = {1}\n\tdest= {2}", item.MoveType.ToString(), item.srcPath, item.destPath);
                        Environment.ExitCode = -1;
                        LogAppEnd();
                        return;
                    }

                    // Directory moves follow the same copy-then-delete order as file moves.
                    CFileOperate.DeleteDirectory(item.srcPath);
                }
            }


            //
            //  Execute New Program!!
            //
            using (Process prcNew = new Process())
            {
                // UseShellExecute must be true for the "runas" verb to take effect; it asks
                // Windows to start the program with elevated rights, which can show a consent
                // prompt.
                prcNew.StartInfo.UseShellExecute = true;
                prcNew.StartInfo.Verb = "runas";
                prcNew.StartInfo.FileName = pathExecuteFileAfterUpdate;
                prcNew.StartInfo.Arguments = argumentsExecuteFileAfterUpdate;
                prcNew.StartInfo.WindowStyle = ProcessWindowStyle.Normal;
                try
                {
                    // If starting throws, for example when the elevation prompt is declined, the
                    // helper ends with exit code -1 after the files have already been moved.
                    prcNew.Start();
                }
                catch (Exception)
                {
                    cDebLog.OutWithTag("Check Option", 10, "/exePath: option = {0}", pathExecuteFileAfterUpdate);
                    Environment.ExitCode = -1;
                    LogAppEnd();
                    return;
                }
            }

            // Exit code 0 is set before LogAppEnd because that method prints Environment.ExitCode.
            Environment.ExitCode = 0;
            LogAppEnd();
        }


        static void LogAppStart()
        {
            cDebLog.OutWithTag("App Start", 10, "\n*************************************************************\n***    Self Update Helper :  !!!  Start  !!!              ***\n*************************************************************");
        }

        static void LogAppEnd()
        {
            // The banner reports Environment.ExitCode as it stands, so every return path in Main
            // sets the code before calling this.
            cDebLog.OutWithTag("App End", 10, "\n*************************************************************\n***    Self Update Helper :  !!!  End with {0}  !!!       ***\n*************************************************************\n", Environment.ExitCode);
        }
    }
}

using System;
using System.Diagnostics;
using Lorvolin.Common.DebugLog;

namespace Lorvolin.Common.RunProcess
{
    class CRunProcess : IDisposable
    {
        private Process process;
        private CDebugLog cDebLog = new CDebugLog();

        public void Dispose()
        {
            if (process != null)
            {
                process.Dispose();
            }
            process = null;
        }

        /// <summary>
        /// Start a program. It does not wait for the program to end.
        /// </summary>
        /// <param name="filePath">The program.</param>
        /// <param name="arguments">Its command line.</param>
        /// <param name="useShellExecute">Start it through the shell.</param>
        /// <param name="workingDirectory">null : the current folder.</param>
        /// <param name="windowStyle">Its window.</param>
        /// <returns>false : could not start.</returns>
        public bool StartProcess(string filePath, string arguments, bool useShellExecute, string workingDirectory, ProcessWindowStyle windowStyle)
        {
            process = new Process();
            process.StartInfo.FileName = filePath;
            process.StartInfo.Arguments = arguments;
            process.StartInfo.UseShellExecute = useShellExecute;
            process.StartInfo.WindowStyle = windowStyle;
            if (workingDirectory != null)
            {
                process.StartInfo.WorkingDirectory = workingDirectory;
            }
            try
            {
                process.Start();
            }
            catch (Exception e)
            {
                cDebLog.OutWithTag(this, 10, "Failed StartProcess() : {0} {1}\n\tException = {2}", filePath, arguments, e.Message);
                return false;
            }
            cDebLog.OutWithTag(this, 3, "StartProcess() : {0} {1}", filePath, arguments);
            return true;
        }
    }
}

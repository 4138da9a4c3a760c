using System;
using System.IO;
using System.Diagnostics;

namespace Lorvolin.Common.DebugLog
{
    /// <summary>
    /// Debug log. Each call appends one line to "[program name].log" in the system temp folder.
    /// </summary>
    class CDebugLog
    {
        private static readonly object lockLogFile = new object();

        private static readonly string logFilePath = Path.Combine(Path.GetTempPath(), Process.GetCurrentProcess().ProcessName + ".log");

        /// <summary>
        /// Write a log line with tag and level.
        /// </summary>
        /// <param name="tag">A string, or the object whose class name is written.</param>
        /// <param name="level">1 : detail, 3 : debug, 10 : important.</param>
        /// <param name="format">Composite format string.</param>
        /// <param name="args">Format arguments.</param>
        public void OutWithTag(object tag, int level, string format, params object[] args)
        {
            string tagName = (tag is string) ? (string)tag : tag.GetType().Name;
            string message = format;
            try
            {
                message = string.Format(format, args);
            }
            catch (FormatException)
            {
                // The placeholders have no arguments : write the format as it stands.
            }

            string line = string.Format("{0:yyyy/MM/dd HH:mm:ss.fff} [{1}] ({2}) {3}", DateTime.Now, tagName, level, message);
            lock (lockLogFile)
            {
                try
                {
                    File.AppendAllText(logFilePath, line + Environment.NewLine);
                }
                catch (Exception)
                {
                    // A log that can not be written must not stop the program.
                }
            }
        }
    }
}

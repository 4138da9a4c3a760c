using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace Lorvolin.Common.WakeupExitingWindow
{
    class CWakeupExitingWindow
    {
        internal static class NativeMethods
        {
            public const int SW_RESTORE = 9;

            [DllImport("user32.dll")]
            public static extern bool ShowWindowAsync(IntPtr hWnd, int nCmdShow);

            [DllImport("user32.dll")]
            public static extern bool SetForegroundWindow(IntPtr hWnd);
        }

        /// <summary>
        /// Bring the main window of the other running instance of this program to the front.
        /// </summary>
        public void WakeupWindow()
        {
            Process current = Process.GetCurrentProcess();
            foreach (Process other in Process.GetProcessesByName(current.ProcessName))
            {
                // A process without a main window (or this process itself) is skipped.
                if (other.Id != current.Id && other.MainWindowHandle != IntPtr.Zero)
                {
                    NativeMethods.ShowWindowAsync(other.MainWindowHandle, NativeMethods.SW_RESTORE);
                    NativeMethods.SetForegroundWindow(other.MainWindowHandle);
                    return;
                }
            }
        }
    }
}

using System;

using System.Runtime.InteropServices;


namespace Lorvolin.Common.KeepSystemAwake
{
    class CKeepSystemAwake
    {
        internal static class NativeMethods
        {
            /// <summary>
            /// The SetThreadExecutionState function enables an application to inform the system
            /// that it is in use, thereby preventing the system from entering sleep or turning off
            /// the display while the application is running.
            /// </summary>
            /// <param name="state"></param>
            /// <returns></returns>
            [DllImport("Kernel32.DLL", EntryPoint = "SetThreadExecutionState", CharSet = CharSet.Auto, SetLastError = true)]
            public static extern EXECUTION_STATE SetThreadExecutionState(EXECUTION_STATE state);

            /// <summary>
            /// The values are bit flags combined with OR, and they must match the Windows API
            /// constants exactly.
            /// </summary>
            [FlagsAttribute]
            public enum EXECUTION_STATE : uint
            {
                /// <summary>
                /// Enables away mode. This value must be specified with ES_CONTINUOUS.
                /// Away mode should be used only by media-recording and media-distribution applications
                /// that must perform critical background processing on desktop computers
                /// while the computer appears to be sleeping.
                /// </summary>
                ES_AWAYMODE_REQUIRED = 0x00000040,

                /// <summary>
                /// Informs the system that the state being set should remain in effect
                /// until the next call that uses ES_CONTINUOUS and one of the other state flags is cleared.
                /// </summary>
                ES_CONTINUOUS = 0x80000000,

                /// <summary>
                /// Forces the display to be on by resetting the display idle timer.
                /// </summary>
                ES_DISPLAY_REQUIRED = 0x00000002,

                /// <summary>
                /// Forces the system to be in the working state by resetting the system idle timer.
                /// </summary>
                ES_SYSTEM_REQUIRED = 0x00000001
            }

        }

        /// <summary>
        /// ES_CONTINUOUS keeps the system-required state in effect until this thread makes another
        /// call with ES_CONTINUOUS. Without it, the call would only reset the idle timer once.
        /// </summary>
        public void KeepSystemAwake()
        {
            //Sleepの抑止
            NativeMethods.SetThreadExecutionState(
                NativeMethods.EXECUTION_STATE.ES_SYSTEM_REQUIRED |
                NativeMethods.EXECUTION_STATE.ES_CONTINUOUS);
        }

    }
}

using System;
using System.Threading;
using System.Windows.Forms;
using Lorvolin.Common.DebugLog;

namespace Lorvolin.Common.AsyncFunc
{
    /// <summary>
    /// Base of the asynchronous sequences. StartInvoke runs executeFunc on a background thread
    /// (doAsyncMethod), and waitAsyncSequence calls the callback once the sequence has called
    /// finallyAsyncMethod, which may come later, from an event, after executeFunc has returned.
    /// </summary>
    abstract class CAsyncFunc
    {
        public delegate void AsyncCompletedCallback();

        protected CDebugLog cDebLog = new CDebugLog();

        private ManualResetEvent eventFinished = new ManualResetEvent(false);
        private AsyncCompletedCallback completedCallback;
        private Control ownerControl;
        private Thread threadWait;

        /// <summary>
        /// The sequence. It must call finallyAsyncMethod when it has completed.
        /// </summary>
        protected abstract void executeFunc();

        /// <summary>
        /// Tell that the sequence has completed.
        /// </summary>
        protected void finallyAsyncMethod()
        {
            eventFinished.Set();
        }

        /// <summary>
        /// Start the sequence.
        /// </summary>
        /// <param name="callback">Called on a background thread when the sequence has completed.</param>
        /// <param name="owner">The control that waits. When it has been disposed, the callback is not called.</param>
        /// <returns>false : could not start.</returns>
        public bool StartInvoke(AsyncCompletedCallback callback, Control owner)
        {
            if (threadWait != null && threadWait.IsAlive)
            {
                cDebLog.OutWithTag(this, 10, "Failed StartInvoke() : The sequence is running.");
                return false;
            }
            completedCallback = callback;
            ownerControl = owner;
            eventFinished.Reset();
            try
            {
                threadWait = new Thread(waitAsyncSequence);
                threadWait.IsBackground = true;
                threadWait.Start();
                Thread threadExecute = new Thread(doAsyncMethod);
                threadExecute.IsBackground = true;
                threadExecute.Start();
            }
            catch (Exception e)
            {
                cDebLog.OutWithTag(this, 10, "Failed StartInvoke() : Exception = {0}", e.ToString());
                return false;
            }
            return true;
        }

        private void doAsyncMethod()
        {
            try
            {
                executeFunc();
            }
            catch (Exception e)
            {
                cDebLog.OutWithTag(this, 10, "executeFunc() Failed : Exception = {0}", e.ToString());
                finallyAsyncMethod();
            }
        }

        private void waitAsyncSequence()
        {
            eventFinished.WaitOne();
            if (ownerControl != null && ownerControl.IsDisposed)
            {
                return;
            }
            completedCallback();
        }
    }
}

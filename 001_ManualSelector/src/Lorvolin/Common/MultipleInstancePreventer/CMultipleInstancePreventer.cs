/*
 * Keeps a second instance from running by claiming a named system mutex, optionally in the Global
 * namespace. Callers construct it, call GetMutex once and treat false as bad input, an error or
 * another holder of the name; ReleaseMutex or Dispose then gives up ownership.
 */
using System;
using System.Threading;
using System.IO;

namespace Lorvolin.Common.MultipleInstancePreventer
{
    class CMultipleInstancePreventer : IDisposable
    {
		private Mutex mMutexObject;
		private bool mCreateGlobal;
        /// <summary>
        /// Set from the constructor's out flag; ReleaseMutex acts only when it is true, so a handle
        /// this object does not own is never released.
        /// </summary>
        private bool mHasMutexOwnership;
		private Lorvolin.Common.DebugLog.CDebugLog cDebLog = new Lorvolin.Common.DebugLog.CDebugLog();
		private string mMutexName = "";

		public CMultipleInstancePreventer(string mutex_name, bool IsGlobal = false)
		{
			this.mMutexName = mutex_name;
            this.mCreateGlobal = IsGlobal;
		}
		public void Dispose()
		{
			this.ReleaseMutex();
			System.GC.SuppressFinalize(this);
		}
		public bool GetMutex()
		{
			this.cDebLog.OutWithTag(this, 1, "Mutex name = {0}.", this.mMutexName);
			if(string.IsNullOrWhiteSpace(this.mMutexName))
			{
				this.cDebLog.OutWithTag(this, 10, "Mutex name is null or white space.");
				return false;
			}
			// Whitespace and empty names already returned above, so this accepts lengths 1 to 239;
			// a 240-character name fails here.
			if(0 < this.mMutexName.Length && this.mMutexName.Length < 240)
			{
			}
			else
			{
				this.cDebLog.OutWithTag(this, 10, "Mutex name is null or over max length.");
				return false;
			}
			
			if (this.mCreateGlobal)
			{
                // The prefix is added after the length check, so a 239-character name becomes 246
                // characters when global.
                this.mMutexName = "Global\\" + this.mMutexName;
			}

			bool hasOwnership = false;
			try
			{
				// A false hasOwnership means another process already holds the name; this Mutex
				// handle is then closed below, as ReleaseMutex closes only owned handles.
				this.mMutexObject = new Mutex(true, this.mMutexName, out hasOwnership);
			}
			catch (WaitHandleCannotBeOpenedException ex)
			{
				this.cDebLog.OutWithTag(this, 10, "WaitHandleCannotBeOpenedException : {0}", ex.Message);
				return false;
			}
			catch (UnauthorizedAccessException ex)
			{
				this.cDebLog.OutWithTag(this, 10, "UnauthorizedAccessException : {0}", ex.Message);
				return false;
			}
			catch (ArgumentException ex)
			{
				this.cDebLog.OutWithTag(this, 10, "ArgumentException : {0}", ex.Message);
				return false;
			}
			catch (IOException ex)
			{
				this.cDebLog.OutWithTag(this, 10, "IOException : {0}", ex.Message);
				return false;
			}
			this.mHasMutexOwnership = hasOwnership;

            if (this.mHasMutexOwnership)
            {
            }
			else
			{
				this.cDebLog.OutWithTag(this, 10, "Mutex has existed.");
				this.mMutexObject.Close();
				this.mMutexObject = null;
				return false;
			}
			return true;
		}
		/// <summary>
		/// The flag is cleared after releasing, so a second call, such as Dispose after an explicit
		/// release, does nothing.
		/// </summary>
		public void ReleaseMutex()
		{
			//ミューテックスオブジェクトを解放
			if (this.mHasMutexOwnership)
			{
				this.mMutexObject.ReleaseMutex();
				this.mHasMutexOwnership = false;
				this.mMutexObject.Close();
				this.mMutexObject = null;
			}
		}
	}
}

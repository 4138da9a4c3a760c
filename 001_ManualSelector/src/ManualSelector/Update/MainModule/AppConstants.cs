using System;
using System.Configuration;
using System.IO;

namespace ManualSelector.Update.MainModule
{
    static class AppConstants
    {
        // Exit codes
        public const int APP_RESULT_SUCCESS = 0;
        public const int APP_RESULT_FAIL = 1;
        public const int APP_RESULT_UNDO = 2;
        public const int APP_RESULT_NO_EXIT_CODE = 3;

        public const string UPDATE_LOCAL_MUTEX_NAME = "ManuUpdate_LocalMutex";
        public const string UPDATE_GLOBAL_MUTEX_NAME = "Global\\ManuUpdate_GlobalMutex";

        /// <summary>
        /// Downloaded files land here. It is deleted when the window has closed.
        /// </summary>
        public static readonly string TEMP_FOLDER_PATH = Path.Combine(Path.GetTempPath(), "ManuUpdate");

        /// <summary>
        /// A self-update stages its files here, outside TEMP_FOLDER_PATH, for SelfUpdateHelper to move.
        /// </summary>
        public static readonly string TEMP_LASTEST_MANUSEL_FOLDER_PATH = Path.Combine(Path.GetTempPath(), "ManuUpdateLatest");

        public const string SELFUPDATE_EXENAME = "SelfUpdateHelper.exe";
        public const string SEARCHUPDATE_EXENAME = "SearchUpdate.exe";
        public const string MANUUPDATE_EXENAME = "ManuUpdate";

        /// <summary>
        /// Root URL of the update server, from the setting ASKPC_SERVER_LOOT in App.config.
        /// </summary>
        public static readonly string ASKPC_SERVER_LOOT = ConfigurationManager.AppSettings["ASKPC_SERVER_LOOT"];
    }
}

using System;

namespace ManualSelector.Update.MainModule
{
    static class CmdOption
    {
        private const string OPTION_TARGET_LIST = "/targetList:";

        /// <summary>
        /// The command line that the options are read from.
        /// </summary>
        internal static string[] Arguments = Environment.GetCommandLineArgs();

        /// <summary>
        /// Get the target list path from the option /targetList:PATH.
        /// </summary>
        /// <returns>false : the option is not given.</returns>
        public static bool GetTargetListPath(ref string path)
        {
            foreach (string item in Arguments)
            {
                if (item.Contains(OPTION_TARGET_LIST))
                {
                    path = item.Replace(OPTION_TARGET_LIST, "");
                    return !string.IsNullOrWhiteSpace(path);
                }
            }
            return false;
        }
    }
}

using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

namespace Lorvolin.Common.IniFile
{
    /*--- CIniFile class ---*/
    [SuppressMessage("Microsoft.Naming",
        "CA1722:IdentifiersShouldNotHaveIncorrectPrefix")]
    public class CIniFile
    {
        /*---Private method declaration---*/
        internal static class NativeMethods
        {
           /// <summary>
           /// get value from any section in ini file
           /// </summary>
            [DllImport("kernel32.dll", EntryPoint = "GetPrivateProfileString", CharSet = CharSet.Unicode)]
            public static extern uint GetPrivateProfileString(
               string lpAppName, string lpKeyName, string lpDefault,
               StringBuilder lpReturnedString, uint nSize, string lpFileName);

            /// <summary>
            /// This ANSI entry point fills a raw byte buffer, so the double-null-terminated lists
            /// of keys or sections come back intact, where a StringBuilder would stop at the first
            /// null.
            /// </summary>
            [DllImport("KERNEL32.DLL", EntryPoint = "GetPrivateProfileStringA", CharSet = CharSet.Ansi)]
            public static extern uint GetPrivateProfileStringByByteArray(
                 string lpAppName, string lpKeyName, string lpDefault,
                 byte[] lpReturnedString, uint nSize, string lpFileName);

            [DllImport("KERNEL32.DLL", EntryPoint = "GetPrivateProfileInt", CharSet = CharSet.Unicode)]
            public static extern uint GetPrivateProfileInt(
                string lpAppName, string lpKeyName, int nDefault, string lpFileName);

            /// <summary>
            /// write a value to specific section in inifile.
            /// </summary>
            [DllImport("KERNEL32.DLL", EntryPoint = "WritePrivateProfileString", CharSet = CharSet.Unicode)]
            public static extern uint WritePrivateProfileString(
                string lpAppName, string lpKeyName, string lpString, string lpFileName);
        }

        /// <summary>
        /// Nested exception thrown when a requested key cannot be read. The protected constructor
        /// lets it be deserialized.
        /// </summary>
        [SerializableAttribute]
        public class CInifileException : Exception
        {
            public CInifileException()
                : base()
            {
            }

            public CInifileException(string message)
                : base(message)
            {
            }

            public CInifileException(string message, Exception inner)
                : base(message, inner)
            {
            }

            protected CInifileException(
                SerializationInfo info,
                StreamingContext context)
                : base(info, context)
            {
            }
        }

        #region Ini file path
        /// <summary>
        /// ini file path
        /// </summary>
        private string _iniFilePath;
        public string IniFilePath
        {
            get
            {
                return _iniFilePath;
            }
            set
            {
                string extension = System.IO.Path.GetExtension(value);
                // Any path whose extension is not ".ini", in any letter case, is silently ignored.
                // The previous path is kept, or the path stays null, and every call then takes the
                // "path is null" branch.
                if (String.Equals(extension, ".ini", StringComparison.OrdinalIgnoreCase))
                {
                    _iniFilePath = value;
                }
            }
        }
        #endregion

        /*---Private valiable declaration---*/
        Lorvolin.Common.DebugLog.CDebugLog cDebLog = new Lorvolin.Common.DebugLog.CDebugLog();

        public CIniFile()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="iniFilePath"></param>
        public CIniFile(string iniFilePath)
        {
            // This goes through the property, so a path without the .ini extension leaves the
            // object with no path.
            this.IniFilePath = iniFilePath;
        }

        /// <summary>
        /// add section and key and the string (value) to ini file.
        /// </summary>
        /// <param name="lpAppName">name of section in the ini file</param>
        /// <param name="lpKeyName">Keyword</param>
        /// <param name="value">writing string</param>
        /// <returns></returns>
        public bool AddPrivateProfileString(string lpAppName, string lpKeyName, string value)
        {
            // Every public member first checks that a usable .ini path has been accepted by
            // IniFilePath.
            if (String.IsNullOrEmpty(this.IniFilePath))
            {
                cDebLog.OutWithTag(this, 10, "Failed WritePrivateProfileString(). Inifile path is null.");
                return false;
            }


            // A non-zero return means the write succeeded. If the file or section does not exist,
            // the API creates it.
            if (NativeMethods.WritePrivateProfileString(
                        lpAppName, lpKeyName, value, IniFilePath) != 0)
            {
                // Success
                cDebLog.OutWithTag(this, 1,
                    "Success write inifile ({0}). \n\tSection={1}\n\tKey={2}\n\tString={3}",
                    IniFilePath, lpAppName, lpKeyName, value);
                return true;
            }

            // Failed
            cDebLog.OutWithTag(this, 10,
                    "Failed write inifile ({0}). \n\tSection={1}\n\tKey={2}\n\tString={3}",
                    IniFilePath, lpAppName, lpKeyName, value);
            return false;
        }

        /// <summary>
        /// get value of key.
        /// </summary>
        /// <param name="lpAppName">name of section in the ini file</param>
        /// <param name="lpKeyName">Keyword</param>
        /// <param name="lpDefault"></param>
        /// <returns></returns>
        public string GetPrivateProfileString(string lpAppName, string lpKeyName, string lpDefault)
        {
            // Unlike the other members, a missing path here throws instead of returning a default
            // value.
            if (String.IsNullOrEmpty(this.IniFilePath))
            {
                cDebLog.OutWithTag(this, 10, "Failed GetPrivateProfileString(). Inifile path is null.");
                throw new InvalidOperationException("ini file path is not specified.");
            }

            // Values longer than 1023 characters are cut off by the API to fit this capacity, and
            // no error is raised.
            StringBuilder sb = new StringBuilder(1024);
            // The return value counts the characters copied, so 0 is a key that exists with an
            // empty value, or a missing key with an empty or null default, and both return "".
            if (NativeMethods.GetPrivateProfileString(
                lpAppName, lpKeyName, lpDefault, sb, (uint)sb.Capacity, IniFilePath) >= 0)
            {
                // Success
                cDebLog.OutWithTag(this, 1,
                    "Success get string from inifile ({0}). \n\tSection={1}\n\tKey={2}\n\tString={3}",
                    IniFilePath, lpAppName, lpKeyName, sb);
                return sb.ToString();
            }

            // Failed
            cDebLog.OutWithTag(this, 10,
                    "Failed get string from inifile ({0}). \n\tSection={1}\n\tKey={2}\n\tString={3}",
                    IniFilePath, lpAppName, lpKeyName, sb);
            string aMsg = "KeyName [" + lpKeyName + "] is not found in " + IniFilePath;
            throw new CInifileException(aMsg);
        }

        /// <summary>
        /// Get numeber
        /// </summary>
        /// <param name="lpAppName">name of section in the ini file</param>
        /// <param name="lpKeyName">Keyword</param>
        /// <param name="nDefault"></param>
        /// <returns></returns>
        public int GetPrivateProfileNumber(string lpAppName, string lpKeyName, int nDefault)
        {
            // With no path set, a negative default is replaced by 0, while a non-negative default
            // is returned as given.
            if (String.IsNullOrEmpty(this.IniFilePath))
            {
                cDebLog.OutWithTag(this, 10, "Failed GetPrivateProfileInt(). Inifile path is null.");
                if (nDefault < 0)
                {
                    return 0;
                }
                else
                {
                    return nDefault;
                }
            }
            // The API returns an unsigned value, so casting it back to int keeps negative numbers
            // in the file as negative results.
            return (int)NativeMethods.GetPrivateProfileInt(lpAppName, lpKeyName, nDefault, IniFilePath);
        }

        /// <summary>
        /// Get all keys of specified section. 
        /// if lpDefault is NULL, every keys of all sections will be stored.
        /// if lpAppName is null and lpDefault is NULL, 
        /// all sections and their keys will be gotten.
        /// </summary>
        /// <param name="lpAppName">If NULL, every keys of all sections will be stored.</param>
        /// <param name="lpDefault">If NULL, all sections and their keys will be gotten.</param>
        /// <returns>Array of gotten keys</returns>

        public string[] GetPrivateProfileKeys(string lpAppName, string lpDefault)
        {
            if (String.IsNullOrEmpty(this.IniFilePath))
            {
                cDebLog.OutWithTag(this, 10, "Failed GetPrivateProfileKeys(). Inifile path is null.");
                return new string[] { "" };
            }

            // If nSize is too small, you will only get "NULL NULL" as returned value. 
            // That means you should fix nSize to avoid the overflow.
            byte[] aTempArray = new byte[1024];
            // Passing null as the key name asks for every key name in the section. A list cut
            // short returns the buffer size less 2, so it is read again into a buffer twice as large.
            uint nSize;
            while ((nSize = NativeMethods.GetPrivateProfileStringByByteArray(
                    lpAppName, null, lpDefault, aTempArray, (uint)aTempArray.Length, this.IniFilePath))
                    == aTempArray.Length - 2)
            {
                aTempArray = new byte[aTempArray.Length * 2];
            }
            // An empty result gives a one-element array holding "", not an empty array, so callers
            // must check for that element.
            if (nSize == 0)
            {
                return new string[] { "" };
            }
            // nSize counts the bytes written without the final null, so dropping one more byte
            // removes the trailing separator. For "a\0b\0\0", nSize is 4 and the split gives "a"
            // and "b" with no empty last entry.
            string aKeys = System.Text.Encoding.Default.GetString(aTempArray, 0, (int)nSize - 1);
            return aKeys.Split('\0');
        }

        /// <summary>
        /// get the array that indicates section name each object of array is corresponding to each section in ini file.
        /// </summary>
        /// <param name="lpDefault">object of section</param>
        /// <returns></returns>
        public string[] GetPrivateProfileStringSections(string lpDefault)
        {
            if (String.IsNullOrEmpty(this.IniFilePath))
            {
                cDebLog.OutWithTag(this, 10, "Failed GetPrivateProfileKeys(). Inifile path is null.");
                return new string[] { "" };
            }

            // If nSize is too small, you will only get "NULL NULL" as returned value. 
            // That means you should fix nSize to avoid the overflow.
            byte[] aTempArray = new byte[1024];
            // Passing null for both section and key asks for every section name in the file, read
            // again into a larger buffer while cut short as above. Bytes are decoded with the
            // system ANSI code page, to match the A entry point.
            uint nSize;
            while ((nSize = NativeMethods.GetPrivateProfileStringByByteArray(
                    null, null, lpDefault, aTempArray, (uint)aTempArray.Length, this.IniFilePath))
                    == aTempArray.Length - 2)
            {
                aTempArray = new byte[aTempArray.Length * 2];
            }
            if (nSize == 0)
            {
                return new string[] { "" };
            }
            string aKeys = System.Text.Encoding.Default.GetString(aTempArray, 0, (int)nSize - 1);
            return aKeys.Split('\0');
        }

        /// <summary>
        /// delete key and value of table in ini file
        /// </summary>
        /// <param name="lpAppName"></param>
        /// <param name="lpKeyName"></param>
        /// <returns></returns>
        public bool DeletePrivateProfileKey(string lpAppName, string lpKeyName)
        {
            if (String.IsNullOrEmpty(this.IniFilePath))
            {
                cDebLog.OutWithTag(this, 10, "Failed GetPrivateProfileKeys(). Inifile path is null.");
                return false;
            }

            // A null value string tells the API to delete the key rather than write it.
            if (NativeMethods.WritePrivateProfileString(
                    lpAppName, lpKeyName, null, IniFilePath) != 0)
            {
                // Success
                cDebLog.OutWithTag(this, 1,
                    "Success delete key from inifile ({0}). \n\tSection={1}\n\tKey={2}",
                    IniFilePath, lpAppName, lpKeyName);
                return true;
            }

            // Failed
            cDebLog.OutWithTag(this, 10,
                    "Failed delete key from inifile ({0}). \n\tSection={1}\n\tKey={2}",
                    IniFilePath, lpAppName, lpKeyName);
            return false;
        }

        /// <summary>
        /// Delete all keys() in specified section.
        /// </summary>
        /// <param name="lpAppName"></param>
        /// <returns></returns>
        public bool DeletePrivateProfileAllKeysInSection(string lpAppName)
        {
            if (String.IsNullOrEmpty(this.IniFilePath))
            {
                cDebLog.OutWithTag(this, 10, "Failed GetPrivateProfileKeys(). Inifile path is null.");
                return false;
            }

            // A null key name deletes the whole section, including its header, not just its keys.
            if (NativeMethods.WritePrivateProfileString(
                    lpAppName, null, null, IniFilePath) != 0)
            {
                // Success
                cDebLog.OutWithTag(this, 1,
                    "Success delete all key in section from inifile ({0}). \n\tSection={1}",
                    IniFilePath, lpAppName);
                return true;
            }

            // Failed
            cDebLog.OutWithTag(this, 10,
                    "Failed delete all key in section from inifile ({0}). \n\tSection={1}",
                    IniFilePath, lpAppName);
            return false;
        }
    }
}

/*
 * Exercises CIniFile on a new temporary file for each test instance, which Dispose deletes:
 * writing values, reading them with defaults, parsing numbers, listing keys and sections in the
 * order they were written, and deleting single keys and whole sections. Further tests check that a
 * path not ending in .ini is refused while an upper-case .INI is accepted, and that
 * CKeepSystemAwake leaves the execution state at system-required plus continuous.
 */
using System;
using System.IO;
using Lorvolin.Common.IniFile;
using Lorvolin.Common.KeepSystemAwake;
using Xunit;

namespace ManuUpdate.Tests
{
    /// <summary>
    /// CIniFile and CKeepSystemAwake through the kernel32 stand-in of stubs/kernel32, loaded with LD_PRELOAD.
    /// </summary>
    public class CIniFileTests : IDisposable
    {
        /// <summary>
        /// The GUID in "N" format is 32 hex digits with no dashes, so each test gets its own file
        /// and no INI contents are shared.
        /// </summary>
        private readonly string path = Path.Combine(Path.GetTempPath(), "CIniFileTests_" + Guid.NewGuid().ToString("N") + ".ini");

        public void Dispose()
        {
            // File.Delete does not throw when a test never created the file.
            File.Delete(path);
        }

        [Fact]
        public void WritesReadsListsAndDeletes()
        {
            CIniFile ini = new CIniFile(path);

            Assert.True(ini.AddPrivateProfileString("Server", "Url", "http://127.0.0.1/"));
            Assert.True(ini.AddPrivateProfileString("Server", "Retry", "-3"));
            // A non-ASCII value must round-trip unchanged.
            Assert.True(ini.AddPrivateProfileString("Manual", "Name", "マニュアル"));
            Assert.True(ini.AddPrivateProfileString("Manual", "Empty", ""));

            Assert.Equal("http://127.0.0.1/", ini.GetPrivateProfileString("Server", "Url", ""));
            Assert.Equal("マニュアル", ini.GetPrivateProfileString("Manual", "Name", ""));
            Assert.Equal("default", ini.GetPrivateProfileString("Server", "Missing", "default"));
            Assert.Equal("", ini.GetPrivateProfileString("Server", "Missing", ""));
            // An empty stored value comes back empty and is not replaced by the default; only a
            // missing key yields the default, as the two lines above show.
            Assert.Equal("", ini.GetPrivateProfileString("Manual", "Empty", "default"));
            // "-3" is stored as text and read back as a signed number; the default 5 is used only
            // when the key is missing.
            Assert.Equal(-3, ini.GetPrivateProfileNumber("Server", "Retry", 5));
            Assert.Equal(5, ini.GetPrivateProfileNumber("Server", "Missing", 5));
            // Keys and sections are listed in the order they were first written.
            Assert.Equal(new[] { "Url", "Retry" }, ini.GetPrivateProfileKeys("Server", null));
            Assert.Equal(new[] { "Server", "Manual" }, ini.GetPrivateProfileStringSections(null));

            Assert.True(ini.DeletePrivateProfileKey("Server", "Url"));
            Assert.Equal(new[] { "Retry" }, ini.GetPrivateProfileKeys("Server", null));
            Assert.True(ini.DeletePrivateProfileAllKeysInSection("Server"));
            Assert.Equal(new[] { "Manual" }, ini.GetPrivateProfileStringSections(null));
            // Once the section is gone, the key list is one empty string, not an empty array.
            Assert.Equal(new[] { "" }, ini.GetPrivateProfileKeys("Server", null));
        }

        [Fact]
        public void PathWithoutIniExtension_IsIgnored()
        {
            CIniFile ini = new CIniFile(Path.ChangeExtension(path, ".txt"));

            // With a .txt path, writes return false, a string read throws
            // InvalidOperationException, a number read returns 0 whatever the default is, the key
            // list is one empty string, and no file is created.
            Assert.False(ini.AddPrivateProfileString("Server", "Url", "x"));
            Assert.Throws<InvalidOperationException>(() => ini.GetPrivateProfileString("Server", "Url", "x"));
            Assert.Equal(0, ini.GetPrivateProfileNumber("Server", "Retry", -1));
            Assert.Equal(new[] { "" }, ini.GetPrivateProfileKeys("Server", null));
            Assert.False(File.Exists(Path.ChangeExtension(path, ".txt")));
        }

        [Fact]
        public void PathWithUpperCaseIniExtension_IsKept()
        {
            // Only the letter case of the extension differs, so the .ini check must ignore case.
            string upperCasePath = Path.ChangeExtension(path, ".INI");
            CIniFile ini = new CIniFile(upperCasePath);

            try
            {
                Assert.True(ini.AddPrivateProfileString("Server", "Url", "x"));
                Assert.Equal("x", ini.GetPrivateProfileString("Server", "Url", ""));
            }
            finally
            {
                File.Delete(upperCasePath);
            }
        }

        [Fact]
        public void KeepSystemAwake_SetsSystemRequiredAndContinuous()
        {
            new CKeepSystemAwake().KeepSystemAwake();

            // SetThreadExecutionState returns the state that was in force before the call, so
            // calling it with 0 reads back the flags that KeepSystemAwake set.
            CKeepSystemAwake.NativeMethods.EXECUTION_STATE previous = CKeepSystemAwake.NativeMethods.SetThreadExecutionState(0);
            Assert.Equal(CKeepSystemAwake.NativeMethods.EXECUTION_STATE.ES_SYSTEM_REQUIRED | CKeepSystemAwake.NativeMethods.EXECUTION_STATE.ES_CONTINUOUS, previous);
        }
    }
}

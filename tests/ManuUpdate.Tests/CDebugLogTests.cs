/*
 * Checks that CDebugLog writes a format string unchanged when its placeholders have no arguments,
 * and formats it normally when they do, by reading the last two lines of the process log file.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Lorvolin.Common.DebugLog;
using Xunit;

namespace ManuUpdate.Tests
{
    public class CDebugLogTests
    {
        [Fact]
        public void FormatWithoutItsArguments_IsWrittenAsItStands()
        {
            string logPath = Path.Combine(Path.GetTempPath(), Process.GetCurrentProcess().ProcessName + ".log");

            // "{0}" with no arguments makes string.Format throw FormatException, so the raw text
            // is expected; passing this makes the tag the class name.
            new CDebugLog().OutWithTag(this, 10, "Failed : Could not start {0}.");
            new CDebugLog().OutWithTag("Main", 3, "Move[{0}] {1}.", 2, "File");

            string[] lines = File.ReadAllLines(logPath);
            Assert.EndsWith("[CDebugLogTests] (10) Failed : Could not start {0}.", lines[lines.Length - 2]);
            Assert.EndsWith("[Main] (3) Move[2] File.", lines.Last());
        }
    }
}

/*
 * Runs the helper as an external process in a temporary directory of its own per test, which the
 * constructor creates and Dispose removes with all its contents. runHelper quotes each argument,
 * waits up to 60 seconds and returns the exit code. The fact stages a file and a directory, keeps
 * a sleep process alive as the program to wait for, and checks the moves, the wait and the
 * restart. The theory checks that a missing option or a failed move ends with -1.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace ManuUpdate.Tests
{
    /// <summary>
    /// Runs the built SelfUpdateHelper.exe as ManuUpdate starts it.
    /// </summary>
    public class SelfUpdateHelperTests : IDisposable
    {
        /// <summary>
        /// The "N" format gives 32 hex digits without hyphens, so each test instance gets its own
        /// directory.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "SelfUpdateHelperTests_" + Guid.NewGuid().ToString("N"));

        public SelfUpdateHelperTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        private static int runHelper(params string[] args)
        {
            ProcessStartInfo info = new ProcessStartInfo(Path.Combine(ManuUpdateRunner.ManuUpdateDir, "SelfUpdateHelper.exe"),
                string.Join(" ", args.Select(a => "\"" + a + "\"")));
            info.UseShellExecute = false;
            using (Process helper = Process.Start(info))
            {
                Assert.True(helper.WaitForExit(60000));
                return helper.ExitCode;
            }
        }

        [Fact]
        public void WaitsMovesAndStartsTheProgramAfterUpdate()
        {
            File.WriteAllText(Path.Combine(dir, "a.dll"), "new a");
            Directory.CreateDirectory(Path.Combine(dir, "staged", "sub"));
            File.WriteAllText(Path.Combine(dir, "staged", "sub", "b.txt"), "new b");
            Directory.CreateDirectory(Path.Combine(dir, "app"));
            File.WriteAllText(Path.Combine(dir, "app", "b.txt"), "old b");
            string program = Path.Combine(dir, "program.sh");
            string started = Path.Combine(dir, "started");
            // The script writes the arguments it was started with into the "started" file, so the
            // test can see what the helper passed.
            File.WriteAllText(program, "#!/bin/sh\necho \"$@\" > " + started + "\n");
            // Makes the script executable; this test depends on Unix tools such as chmod, sleep
            // and sh.
            Process.Start("chmod", "+x " + program).WaitForExit();

            // The running "sleep 2" is the old program that the helper must wait for, matched by
            // the name given in /waitProcess.
            using (Process oldProgram = Process.Start("sleep", "2"))
            {
                // The file goes into app/lib, which does not exist yet, and staged is merged into
                // app.
                Assert.Equal(0, runHelper(
                    "/moveFile:" + Path.Combine(dir, "a.dll") + "," + Path.Combine(dir, "app", "lib", "a.dll"),
                    "/moveDir:" + Path.Combine(dir, "staged") + "," + Path.Combine(dir, "app"),
                    "/waitProcess:sleep", "/exePath:" + program, "/exeArgment:/noconfirmation"));
                // The helper returned only after the waited-for process had ended.
                Assert.True(oldProgram.HasExited);
            }

            Assert.Equal("new a", File.ReadAllText(Path.Combine(dir, "app", "lib", "a.dll")));
            Assert.Equal("new b", File.ReadAllText(Path.Combine(dir, "app", "sub", "b.txt")));
            // A file in app that staged does not contain is left untouched by the merge.
            Assert.Equal("old b", File.ReadAllText(Path.Combine(dir, "app", "b.txt")));
            Assert.False(File.Exists(Path.Combine(dir, "a.dll")));
            Assert.False(Directory.Exists(Path.Combine(dir, "staged")));
            // The program is started without being waited for, so this polls up to 100 times 100
            // ms, 10 seconds, for its output.
            for (int i = 0; i < 100 && !File.Exists(started); i++)
            {
                Thread.Sleep(100);
            }
            // Trim removes the newline that echo appends.
            Assert.Equal("/noconfirmation", File.ReadAllText(started).Trim());
        }

        [Theory]
        [InlineData("/waitProcess:NoSuchProcess", "/exePath:/bin/true")]
        [InlineData("/moveFile:a,b", "/exePath:/bin/true")]
        [InlineData("/moveFile:a,b", "/waitProcess:NoSuchProcess")]
        [InlineData("/moveFile:/no/such/file,/tmp/SelfUpdateHelperTests_none", "/waitProcess:NoSuchProcess", "/exePath:/bin/true")]
        public void MissingOptionOrFailedMove_EndsWithMinusOne(params string[] args)
        {
            // The cast through sbyte maps an exit code reported as 255 to -1, while -1 stays -1.
            // Each row leaves out one of the three options, or gives a source file that does not
            // exist.
            Assert.Equal(-1, unchecked((int)(sbyte)runHelper(args)));
        }
    }
}

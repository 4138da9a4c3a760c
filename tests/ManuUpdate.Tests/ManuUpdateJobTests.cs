/*
 * Runs the whole update program end to end through ManuUpdateRunner, serving manuals from a local
 * TestHttpServer and recording each dialog it would show, with its message and list rows. Each
 * test writes a target list into its own temporary folder, then checks the dialogs,
 * Environment.ExitCode and the files on disk for full success, partial failure, copy retries, an
 * unreachable server, an unusable target list, a self-update and a second instance. Tests run one
 * at a time because they share the process exit code, the fixed temp folders and the mutex.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Lorvolin.Common.MultipleInstancePreventer;
using ManualSelector.Update;
using ManualSelector.Update.MainModule;
using ManualSelector.Update.MainModule.Properties;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ManuUpdate.Tests
{
    public class ManuUpdateJobTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "ManuUpdateTests_" + Guid.NewGuid().ToString("N"));
        private readonly byte[] manualOne = Encoding.UTF8.GetBytes("manual one");
        /// <summary>
        /// 2,500,000 bytes appear in the rows as "2.5 MB", so sizes are divided by 1,000,000 and
        /// shown with one decimal; the 10 bytes of "manual one" appear as "0.0 MB".
        /// </summary>
        private readonly byte[] manualTwo = new byte[2500000];

        public ManuUpdateJobTests()
        {
            Directory.CreateDirectory(dir);
            // Seed 1 gives the same bytes on every run.
            new Random(1).NextBytes(manualTwo);
        }

        public void Dispose()
        {
            // ExitCode belongs to the process, so it is reset before the next test starts.
            Environment.ExitCode = 0;
            Directory.Delete(dir, true);
        }

        private static string sha256(byte[] data)
        {
            using (SHA256 sha = SHA256.Create())
            {
                // Two lowercase hex digits per byte, the format expected in FileHush.
                return string.Concat(sha.ComputeHash(data).Select(b => b.ToString("x2")));
            }
        }

        private UpdateManualInfo manual(string name, byte[] data, string localPath)
        {
            UpdateManualInfo info = new UpdateManualInfo();
            info.DisplayName = name;
            // The server root plus "manuals/" plus the name; the dictionaries passed to
            // TestHttpServer use the matching "/manuals/name" keys.
            info.DownloadPath = TestHttpServer.ROOT + "manuals/" + name;
            info.LocalPath = localPath;
            info.FileHush = sha256(data);
            return info;
        }

        [Fact]
        public void Update_DownloadsChecksAndCopiesEachFile()
        {
            // false marks the list as not updating the program itself; the second file also checks
            // that the missing "sub" folder is created.
            string list = ManuUpdateRunner.WriteTargetList(dir, false,
                manual("one.txt", manualOne, Path.Combine(dir, "one.txt")),
                manual("two.bin", manualTwo, Path.Combine(dir, "sub", "two.bin")));

            List<ManuUpdateRunner.Dialog> dialogs;
            using (new TestHttpServer(new Dictionary<string, byte[]> { { "/manuals/one.txt", manualOne }, { "/manuals/two.bin", manualTwo } }))
            {
                dialogs = ManuUpdateRunner.Run("/targetList:" + list);
            }

            Assert.Equal(Resources.UpdateComplete, Assert.Single(dialogs).Message);
            // Each row reads DisplayName|status|size.
            Assert.Equal(new[] { "one.txt|Complete|0.0 MB", "two.bin|Complete|2.5 MB" }, dialogs[0].Rows);
            Assert.Equal(AppConstants.APP_RESULT_SUCCESS, Environment.ExitCode);
            Assert.Equal(manualOne, File.ReadAllBytes(Path.Combine(dir, "one.txt")));
            Assert.Equal(manualTwo, File.ReadAllBytes(Path.Combine(dir, "sub", "two.bin")));
            // The download folder must be gone once the run has finished.
            Assert.False(Directory.Exists(AppConstants.TEMP_FOLDER_PATH));
        }

        [Fact]
        public void FailedFiles_AreNotCopied_TheOthersAre()
        {
            // The hash is taken from manualTwo, but the server returns manualOne for wrong.txt, so
            // its check fails; missing.txt is not served at all.
            UpdateManualInfo wrongHash = manual("wrong.txt", manualTwo, Path.Combine(dir, "wrong.txt"));
            string list = ManuUpdateRunner.WriteTargetList(dir, false,
                wrongHash,
                manual("missing.txt", manualOne, Path.Combine(dir, "missing.txt")),
                manual("one.txt", manualOne, Path.Combine(dir, "one.txt")));

            List<ManuUpdateRunner.Dialog> dialogs;
            using (new TestHttpServer(new Dictionary<string, byte[]> { { "/manuals/one.txt", manualOne }, { "/manuals/wrong.txt", manualOne } }))
            {
                dialogs = ManuUpdateRunner.Run("/targetList:" + list);
            }

            Assert.Equal(Resources.ErrorDownloadFailed, Assert.Single(dialogs).Message);
            // Failed files stay in the list at 0.0 MB, and the run still completes one.txt after
            // them.
            Assert.Equal(new[] { "wrong.txt|Failed|0.0 MB", "missing.txt|Failed|0.0 MB", "one.txt|Complete|0.0 MB" }, dialogs[0].Rows);
            Assert.Equal(AppConstants.APP_RESULT_FAIL, Environment.ExitCode);
            Assert.False(File.Exists(Path.Combine(dir, "wrong.txt")));
            Assert.False(File.Exists(Path.Combine(dir, "missing.txt")));
            Assert.Equal(manualOne, File.ReadAllBytes(Path.Combine(dir, "one.txt")));
        }

        [Fact]
        public void ManualThatCannotBeCopied_IsPromptedFiveTimes_ThenFails()
        {
            // A file occupies the place of the destination folder, so one.txt can never be copied
            // there.
            string blocked = Path.Combine(dir, "blocked");
            File.WriteAllText(blocked, "a file, not a folder");
            string list = ManuUpdateRunner.WriteTargetList(dir, false, manual("one.txt", manualOne, Path.Combine(blocked, "one.txt")));

            List<ManuUpdateRunner.Dialog> dialogs;
            using (new TestHttpServer(new Dictionary<string, byte[]> { { "/manuals/one.txt", manualOne } }))
            {
                dialogs = ManuUpdateRunner.Run("/targetList:" + list);
            }

            // Five CloseManualFile prompts come before the final error dialog.
            Assert.Equal(Enumerable.Repeat(Resources.CloseManualFile, 5).Concat(new[] { Resources.ErrorDownloadFailed }), dialogs.Select(d => d.Message));
            Assert.Equal(new[] { "one.txt|Failed|0.0 MB" }, dialogs.Last().Rows);
            Assert.Equal(AppConstants.APP_RESULT_FAIL, Environment.ExitCode);
        }

        [Fact]
        public void ServerThatDoesNotAnswer_EndsWithUndo()
        {
            string list = ManuUpdateRunner.WriteTargetList(dir, false, manual("one.txt", manualOne, Path.Combine(dir, "one.txt")));

            // No TestHttpServer is running here, so the connection check gets no answer.
            List<ManuUpdateRunner.Dialog> dialogs = ManuUpdateRunner.Run("/targetList:" + list);

            Assert.Equal(Resources.ErrorNoInternetConnection, Assert.Single(dialogs).Message);
            Assert.Equal(AppConstants.APP_RESULT_UNDO, Environment.ExitCode);
            Assert.False(File.Exists(Path.Combine(dir, "one.txt")));
        }

        [Theory]
        [InlineData(null)]
        [InlineData("/targetList:")]
        [InlineData("/targetList:/no/such/TargetList.xml")]
        [InlineData("empty list")]
        public void TargetListThatCannotBeHad_EndsWithUndo(string option)
        {
            // "empty list" is a marker that becomes a real list with no files, which counts as
            // unusable too.
            if (option == "empty list")
            {
                option = "/targetList:" + ManuUpdateRunner.WriteTargetList(dir, false);
            }

            // null runs with no option at all.
            List<ManuUpdateRunner.Dialog> dialogs = option == null ? ManuUpdateRunner.Run() : ManuUpdateRunner.Run(option);

            Assert.Equal(Resources.ErrorRequiredFileMissing, Assert.Single(dialogs).Message);
            Assert.Equal(AppConstants.APP_RESULT_UNDO, Environment.ExitCode);
        }

        [Fact]
        public void SelfUpdate_StagesTheFiles_AndSelfUpdateHelperMovesThemIntoPlace()
        {
            // The destination lies under the program's own folder, as a self-update requires.
            string placed = Path.Combine(ManuUpdateRunner.ManuUpdateDir, "SelfUpdateTest", "one.txt");
            string staged = Path.Combine(AppConstants.TEMP_LASTEST_MANUSEL_FOLDER_PATH, "SelfUpdateTest", "one.txt");
            string list = ManuUpdateRunner.WriteTargetList(dir, true, manual("one.txt", manualOne, placed));

            List<ManuUpdateRunner.Dialog> dialogs;
            using (new TestHttpServer(new Dictionary<string, byte[]> { { "/manuals/one.txt", manualOne } }))
            {
                dialogs = ManuUpdateRunner.Run("/targetList:" + list);
            }

            // A self-update shows no dialog; the files go to the staging folder first.
            Assert.Empty(dialogs);
            Assert.Equal(AppConstants.APP_RESULT_SUCCESS, Environment.ExitCode);
            // Waits up to 300 × 100 ms = 30 seconds for the staging folder to disappear, because
            // SelfUpdateHelper moves the files after the run has returned.
            for (int i = 0; i < 300 && Directory.Exists(AppConstants.TEMP_LASTEST_MANUSEL_FOLDER_PATH); i++)
            {
                Thread.Sleep(100);
            }
            Assert.False(File.Exists(staged));
            Assert.Equal(manualOne, File.ReadAllBytes(placed));
            // This folder lies outside dir, so Dispose does not remove it.
            Directory.Delete(Path.GetDirectoryName(placed), true);
        }

        [Fact]
        public void SecondStart_ByTheSameUser_EndsWithUndo()
        {
            // Holding the local mutex makes this test look like a first instance that is still
            // running.
            using (CMultipleInstancePreventer first = new CMultipleInstancePreventer(AppConstants.UPDATE_LOCAL_MUTEX_NAME, false))
            {
                Assert.True(first.GetMutex());

                List<ManuUpdateRunner.Dialog> dialogs = ManuUpdateRunner.Run("/targetList:/no/such/TargetList.xml");

                // The second start stops before it reads the target list, so even the missing-list
                // error dialog is not shown.
                Assert.Empty(dialogs);
                Assert.Equal(AppConstants.APP_RESULT_UNDO, Environment.ExitCode);
            }
        }
    }
}

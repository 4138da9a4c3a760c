/*
 * Starts ManuUpdate's entry point on its own STA thread with a chosen command line, calling the
 * non-public static Main through reflection. While Main runs, a WinForms timer on the same thread
 * checks the open forms every 100 ms, records each visible message box together with the MainForm
 * list rows, and closes it. Run waits up to 60 seconds, then fails the test if the thread is still
 * running or Main threw. WriteTargetList builds the TargetList.xml that a run can be pointed at.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using ManualSelector.Update;
using ManualSelector.Update.MainModule;
using Xunit;

namespace ManuUpdate.Tests
{
    /// <summary>
    /// Runs ManuUpdate's Program.Main in this process with a command line, as a user starts it,
    /// and answers each AppMsgBoxForm with OK. Each answered dialog is kept with the rows that
    /// the main window's list showed at that time.
    /// </summary>
    static class ManuUpdateRunner
    {
        public class Dialog
        {
            public string Message;
            public List<string> Rows = new List<string>();
        }

        public static string ManuUpdateDir
        {
            get { return Path.GetDirectoryName(typeof(AppConstants).Assembly.Location); }
        }

        public static List<Dialog> Run(params string[] args)
        {
            List<Dialog> dialogs = new List<Dialog>();
            Exception error = null;
            // Set before the thread starts so Main reads it; the given args follow the program
            // name from index 1 on, as in a started process's command line.
            CmdOption.Arguments = new[] { "ManuUpdate.exe" }.Concat(args).ToArray();
            Thread thread = new Thread(() =>
            {
                // A Forms timer raises Tick through the message loop of the thread that created
                // it, so ticks arrive only while Main's forms pump messages on this thread.
                using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer())
                {
                    timer.Interval = 100;
                    timer.Tick += (sender, e) => answerDialogs(dialogs);
                    timer.Start();
                    try
                    {
                        // Invoke passes no arguments, so this only works for a parameterless Main;
                        // exceptions from Main arrive wrapped in a TargetInvocationException.
                        typeof(AppConstants).Assembly.GetType("ManualSelector.Update.MainModule.Program")
                            .GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
                    }
                    catch (Exception e)
                    {
                        // Kept and checked after Join, so a failure inside Main fails the test on
                        // the test thread.
                        error = e;
                    }
                }
            });
            // WinForms forms and message loops need a single-threaded apartment.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            Assert.True(thread.Join(60000), "ManuUpdate did not end.");
            Assert.Null(error);
            return dialogs;
        }

        private static void answerDialogs(List<Dialog> dialogs)
        {
            // Copied with ToArray because Close removes the form from OpenForms during the loop.
            foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
            {
                if (form is AppMsgBoxForm && form.Visible)
                {
                    Dialog dialog = new Dialog();
                    // The first Label on the box is taken as its message text.
                    dialog.Message = form.Controls.OfType<Label>().First().Text;
                    foreach (ListView list in Application.OpenForms.OfType<MainForm>().SelectMany(f => f.Controls.OfType<ListView>()))
                    {
                        foreach (ListViewItem item in list.Items)
                        {
                            // One string per row, with the subitem texts joined by "|", e.g.
                            // "Manual A|Done".
                            dialog.Rows.Add(string.Join("|", item.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text)));
                        }
                    }
                    dialogs.Add(dialog);
                    // Closing it after recording keeps the next tick from recording the same box
                    // again.
                    form.Close();
                }
            }
        }

        /// <summary>
        /// Writes a target list and returns its path.
        /// </summary>
        public static string WriteTargetList(string dir, bool isUpdatingMyself, params UpdateManualInfo[] items)
        {
            string path = Path.Combine(dir, "TargetList.xml");
            // Each item becomes one UpdateManualInfo element, in the order given, with the values
            // inserted unescaped; with no items the list holds only IsUpdatingMyself.
            string entries = string.Concat(items.Select(i =>
                "<UpdateManualInfo><DisplayName>" + i.DisplayName + "</DisplayName><DownloadPath>" + i.DownloadPath +
                "</DownloadPath><LocalPath>" + i.LocalPath + "</LocalPath><FileHush>" + i.FileHush + "</FileHush></UpdateManualInfo>"));
            File.WriteAllText(path, "<?xml version=\"1.0\" encoding=\"utf-8\"?><TargetList><IsUpdatingMyself>" +
                (isUpdatingMyself ? "true" : "false") + "</IsUpdatingMyself>" + entries + "</TargetList>");
            return path;
        }
    }
}

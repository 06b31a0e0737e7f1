/*
 * Drives the report program end to end through the ProgramDriver helpers: each test builds a
 * throwaway crashed program and its .adr with ReportSetup, starts Main or a single form as a task,
 * clicks through the screens and checks the task's int result plus the files left on disk. Tests
 * wrap each run in try/finally so Finish is reached even when an assertion throws, and the using
 * block deletes the temporary folder afterwards. Form and control properties are read and written
 * through OnUi throughout. Waits are bounded polling loops, not events, so every check has a time
 * limit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Siemens.Automation.Diagnostics;
using Xunit;
using D = Siemens.Automation.Tests.ReportProgram.ProgramDriver;

namespace Siemens.Automation.Tests.ReportProgram
{
    /// <summary>
    /// The report program (005) through its start, ReportForm.Main, and its screens, on Xvfb.
    /// </summary>
    [Collection(ReportProgramCollection.Name)]
    public class ReportProgramTests
    {
        /// <summary>
        /// Reads a control's Text as a string, going through OnUi as every property access in these
        /// tests does.
        /// </summary>
        private static string Text(object control) => D.OnUi(control, () => (string)D.Get(control, "Text"));

        /// <summary>
        /// Polls the condition up to 200 times with 100 ms sleeps, about 20 seconds in all.
        /// </summary>
        private static bool WaitUntil(Func<bool> condition)
        {
            for (int i = 0; i < 200 && !condition(); i++)
            {
                Thread.Sleep(100);
            }
            // The condition is checked once more after the loop, so the result is the state after
            // the last sleep. A timeout returns false rather than throwing, so callers wrap this
            // in Assert.True.
            return condition();
        }

        /// <summary>
        /// Shared first step of the tests that start on AdrForm: waits for ReportForm, presses
        /// Create and waits for AdrForm to appear.
        /// </summary>
        private static object CreateAndWaitForAdrForm(Task<int> main)
        {
            object reportForm = D.WaitForForm("ReportForm", main);
            D.Click(reportForm, "buttonCreate");
            return D.WaitForForm("AdrForm", main);
        }

        [Fact]
        public void DefaultInvocationCollectsWithProgressAndOpensAdrForm()
        {
            using (var setup = new ReportSetup())
            {
                // The task's int result is what Wait yields and what the asserts compare with
                // ReturnValue names or raw exit codes.
                Task<int> main = D.StartMain(setup.Arguments());
                try
                {
                    object reportForm = D.WaitForForm("ReportForm", main);
                    // The header and the restart box name the crashed program.
                    Assert.Contains("crashy", Text(D.Field(reportForm, "labelHeader")));
                    Assert.Contains("crashy", Text(D.Field(reportForm, "checkBoxRestart")));
                    D.Click(reportForm, "buttonCreate");
                    // Checked right after Create because the progress window may show only while
                    // collection runs; the limit is 20 seconds.
                    Assert.True(D.SeesForm("ProgressForm", TimeSpan.FromSeconds(20)), "no progress shown");
                    object adrForm = D.WaitForForm("AdrForm", main);
                    D.Click(adrForm, "buttonCancel");
                    // Cancelling on AdrForm after a successful collection ends Main with the
                    // Canceled value.
                    Assert.Equal(D.ReturnValue("Canceled"), D.Wait(main));
                }
                finally
                {
                    D.Finish(main);
                }
            }
        }

        [Fact]
        public void AdrFormShowsDetailsTakesCommentAndAddedFilesAndViewsTheReport()
        {
            using (var setup = new ReportSetup())
            {
                string extraFile = Path.Combine(setup.Root, "extra-notes.txt");
                // The extra file is written before Main starts so it is ready for the Add File
                // dialog.
                File.WriteAllText(extraFile, "more to know");
                Task<int> main = D.StartMain(setup.Arguments());
                try
                {
                    object adrForm = CreateAndWaitForAdrForm(main);
                    var control = (IReportControl)D.Field(adrForm, "m_ReportControl");
                    D.Click(adrForm, "buttonDetails");
                    object tree = D.Field(adrForm, "treeViewReport");
                    object panel = D.Field(adrForm, "panelDetails");
                    Assert.True(D.OnUi(adrForm, () => (bool)D.Get(panel, "Visible")));

                    // The tree: one checked node per plug-in, its attachments below.
                    List<object> nodes = D.OnUi(adrForm, () => ((IEnumerable)D.Get(tree, "Nodes")).Cast<object>().ToList());
                    // One top-level tree node per plug-in: the node count must equal
                    // PlugInInfos.Count.
                    Assert.Equal(control.PlugInInfos.Count, nodes.Count);
                    Assert.All(nodes, node => Assert.True(D.OnUi(adrForm, () => (bool)D.Get(node, "Checked"))));
                    Assert.Contains(nodes, node => D.OnUi(adrForm, () => (string)D.Get(node, "Text")) == "Process information");
                    // Unticking a plug-in excludes it from the report.
                    object first = nodes[0];
                    // Each top-level node's Tag holds its IPlugInInfo, so toggling Checked on the
                    // node is seen through Exclude on that object.
                    var firstInfo = (IPlugInInfo)D.OnUi(adrForm, () => D.Get(first, "Tag"));
                    D.OnUi(adrForm, () => D.Set(first, "Checked", false));
                    Assert.True(firstInfo.Exclude);
                    D.OnUi(adrForm, () => D.Set(first, "Checked", true));
                    Assert.False(firstInfo.Exclude);
                    // The size label is only checked for its " KB" suffix, not for a number.
                    Assert.EndsWith(" KB", Text(D.Field(adrForm, "labelCurrentSize")));

                    // The header fields and the user's comment.
                    Assert.Equal("crashy", Text(D.Field(adrForm, "textBoxApplication")));
                    // The ReportID box shows the configuration's ReportId as text.
                    Assert.Equal(control.ReportConfiguration.ReportId, Text(D.Field(adrForm, "textBoxReportID")));
                    object comment = D.Field(adrForm, "textBoxComment");
                    D.OnUi(adrForm, () => D.Set(comment, "Text", "It broke while saving."));
                    // Setting the comment box's text is enough for UserComment to change; no other
                    // step is needed.
                    Assert.Equal("It broke while saving.", control.UserComment);

                    // Add files: the chosen file joins the report and the tree.
                    D.Click(adrForm, "buttonAddFile");
                    D.AcceptFileDialog(adrForm, D.Field(adrForm, "openFileDialogAddFile"), extraFile);
                    // The added file is asserted without polling, so this half-second pause gives
                    // the add time to finish.
                    Thread.Sleep(500);
                    // Searches the attachments of every plug-in, skipping plug-ins whose
                    // Attachments is null, and matches on OriginalFileName.
                    Assert.Contains(control.PlugInInfos.Where(p => p.Attachments != null).SelectMany(p => p.Attachments.Cast<IAttachmentInfo>()), a => a.OriginalFileName == "extra-notes.txt");
                    // Collects the texts of second-level nodes (attachments) under every plug-in
                    // node; EndsWith allows node text that holds more than the bare file name.
                    List<string> texts = D.OnUi(adrForm, () => ((IEnumerable)D.Get(tree, "Nodes")).Cast<object>()
                        .SelectMany(n => ((IEnumerable)D.Get(n, "Nodes")).Cast<object>()).Select(n => (string)D.Get(n, "Text")).ToList());
                    Assert.Contains(texts, t => t.EndsWith("extra-notes.txt"));

                    // View report: the rendered HTML in the Browser window (or, where Mono has no
                    // web engine, the program's message that it cannot be shown).
                    D.Click(adrForm, "buttonViewReport");
                    object shown = null;
                    // Waits up to 300 × 100 ms, about 30 seconds, for either the Browser window or
                    // a WinForms message box form, whichever the platform shows.
                    for (int i = 0; i < 300 && shown == null; i++)
                    {
                        shown = D.FindForm(D.ReportType("Browser")) ?? D.FindForm(D.WinForms.GetType("System.Windows.Forms.MessageBox+MessageBoxForm"));
                        Thread.Sleep(100);
                    }
                    Assert.NotNull(shown);
                    // The HTML file must exist whichever window appeared.
                    Assert.True(File.Exists(control.HtmlFile));
                    Thread.Sleep(500);
                    D.OnUi(shown, () => D.Call(shown, "Close"));
                    // AdrForm must be enabled again after the viewer closes, or its Cancel button
                    // could not be clicked.
                    Assert.True(WaitUntil(() => D.OnUi(adrForm, () => (bool)D.Get(adrForm, "Enabled"))));

                    D.Click(adrForm, "buttonCancel");
                    Assert.Equal(D.ReturnValue("Canceled"), D.Wait(main));
                }
                finally
                {
                    D.Finish(main);
                }
            }
        }

        [Fact]
        public void AdrFormSavesTheReportAsZipAndAsFolder()
        {
            using (var setup = new ReportSetup())
            {
                string zip = Path.Combine(setup.Root, "saved.zip");
                string folder = Path.Combine(setup.Root, "saved-folder");
                Task<int> main = D.StartMain(setup.Arguments());
                try
                {
                    object adrForm = CreateAndWaitForAdrForm(main);
                    object saveDialog = D.Field(adrForm, "saveFileDialog");

                    D.Click(adrForm, "buttonSaveAs");
                    D.AcceptFileDialog(adrForm, saveDialog, zip);
                    // Waits until the zip exists and is non-empty, then pauses so the write is
                    // complete before the bytes are read.
                    Assert.True(WaitUntil(() => File.Exists(zip) && new FileInfo(zip).Length > 0), "no zip saved");
                    Thread.Sleep(500);
                    byte[] head = File.ReadAllBytes(zip).Take(2).ToArray();
                    // A zip file starts with the bytes 'P' 'K', so the first two bytes show the
                    // save produced a zip.
                    Assert.Equal(new byte[] { (byte)'P', (byte)'K' }, head);

                    // The first filter saves an uncompressed folder: the report file and an Attachment folder.
                    D.OnUi(adrForm, () => D.Set(saveDialog, "FilterIndex", 1));
                    D.Click(adrForm, "buttonSaveAs");
                    D.AcceptFileDialog(adrForm, saveDialog, folder);
                    // The folder save passes only once an Attachment subfolder and at least one
                    // .xml file are present.
                    Assert.True(WaitUntil(() => Directory.Exists(Path.Combine(folder, "Attachment")) && Directory.GetFiles(folder, "*.xml").Length > 0), "no folder saved");

                    D.Click(adrForm, "buttonCancel");
                    Assert.Equal(D.ReturnValue("Canceled"), D.Wait(main));
                }
                finally
                {
                    D.Finish(main);
                }
            }
        }

        [Fact]
        public void SendHandsTheReportToTheReportCopierTarget()
        {
            using (var setup = new ReportSetup())
            {
                Task<int> main = D.StartMain(setup.Arguments());
                try
                {
                    object adrForm = CreateAndWaitForAdrForm(main);
                    // The visible "Close" button is the send button.
                    Assert.Equal("Close", Text(D.Field(adrForm, "buttonSend")));
                    Assert.False(D.OnUi(adrForm, () => (bool)D.Get(D.Field(adrForm, "buttonClose"), "Visible")));
                    D.Click(adrForm, "buttonSend");
                    // Sending ends Main with Ok. ReportSetup's .adr names SentFolder as the
                    // ReportCopier target, so a zip must land there.
                    Assert.Equal(D.ReturnValue("Ok"), D.Wait(main));
                    Assert.NotEmpty(Directory.GetFiles(setup.SentFolder, "*.zip"));
                }
                finally
                {
                    D.Finish(main);
                }
            }
        }

        [Fact]
        public void GeneralReportFormOpensOnTheScreenScrNamesAndCreatesTheReport()
        {
            // Direct invocation (the program reporting on its caller) shows GeneralReportForm. Main
            // reaches it only for a process whose own image has an .adr beside it (under Mono every
            // managed process's image is the runtime), so the form is run here as Main runs it.
            using (var setup = new ReportSetup())
            {
                // /scr:0 asks for placement on the first screen.
                Task<int> run = D.StartDefaultUI("GeneralReportForm", setup.Arguments("/scr:0"));
                try
                {
                    object form = D.WaitForForm("GeneralReportForm", run);
                    // Screen.AllScreens is read by reflection through the WinForms assembly the
                    // driver loads; element 0 is the first screen.
                    object screen = ((Array)D.WinForms.GetType("System.Windows.Forms.Screen").GetProperty("AllScreens").GetValue(null)).GetValue(0);
                    object area = D.Get(screen, "WorkingArea");
                    int left = D.OnUi(form, () => (int)D.Get(form, "Left"));
                    int width = D.OnUi(form, () => (int)D.Get(form, "Width"));
                    Assert.Equal("Manual", D.OnUi(form, () => D.Get(form, "StartPosition").ToString()));
                    // Expected Left centres the form horizontally in the working area with integer
                    // division, e.g. an area from 0 to 1024 and width 400 give 512 - 200 = 312;
                    // StartPosition must be Manual for this.
                    Assert.Equal(((int)D.Get(area, "Left") + (int)D.Get(area, "Right")) / 2 - width / 2, left);
                    D.Click(form, "createReport");
                    object adrForm = D.WaitForForm("AdrForm", run);
                    D.Click(adrForm, "buttonCancel");
                    Assert.Equal(D.ReturnValue("Canceled"), D.Wait(run));
                }
                finally
                {
                    D.Finish(run);
                }

                // A screen that does not exist: the form keeps its own start position.
                run = D.StartDefaultUI("GeneralReportForm", setup.Arguments("/scr:7"));
                try
                {
                    object form = D.WaitForForm("GeneralReportForm", run);
                    Assert.Equal("CenterScreen", D.OnUi(form, () => D.Get(form, "StartPosition").ToString()));
                    D.Click(form, "cancel");
                    Assert.Equal(D.ReturnValue("Canceled"), D.Wait(run));
                }
                finally
                {
                    D.Finish(run);
                }
            }
        }

        [Fact]
        public void SilentReportIsWrittenAndEndUserFormOffersTheRestart()
        {
            using (var setup = new ReportSetup())
            {
                // /s:true runs silently: the report is written without ReportForm and only
                // EndUserForm asks about the restart.
                Task<int> main = D.StartMain(setup.Arguments("/s:true"));
                try
                {
                    object endUserForm = D.WaitForForm("EndUserForm", main);
                    // The report is written before the question, with no other screen.
                    Assert.Null(D.FindForm(D.ReportType("ReportForm")));
                    // Reports may sit in subfolders, so the .xml search is recursive.
                    Assert.NotEmpty(Directory.GetFiles(setup.ReportsFolder, "*.xml", SearchOption.AllDirectories));
                    D.Click(endUserForm, "buttonRestart");
                    Assert.Equal(D.ReturnValue("Ok"), D.Wait(main));
                    // Restart runs crashy.sh, which touches the marker; the check polls up to 100
                    // × 100 ms, about 10 seconds.
                    for (int i = 0; i < 100 && !File.Exists(setup.RestartMarker); i++)
                    {
                        Thread.Sleep(100);
                    }
                    Assert.True(File.Exists(setup.RestartMarker), "the program was not restarted");
                }
                finally
                {
                    D.Finish(main);
                }
            }
        }

        [Fact]
        public void CustomUiNamedInTheAdrIsUsedAndABrokenOneFallsBack()
        {
            // Extra Report attributes that point the .adr at RecordingCustomUI by full type name
            // and assembly file path.
            string attributes = "CustomUiIndirectClass=\"" + typeof(RecordingCustomUI).FullName + "\" CustomUiIndirectAssembly=\"" + typeof(RecordingCustomUI).Assembly.Location + "\"";
            using (var setup = new ReportSetup(attributes))
            {
                RecordingCustomUI.Mode = "ok";
                // Runs and Mode are static, so the count is captured first and the test checks an
                // increase of exactly one.
                int runs = RecordingCustomUI.Runs;
                Task<int> main = D.StartMain(setup.Arguments());
                try
                {
                    Assert.Equal(D.ReturnValue("Ok"), D.Wait(main));
                    Assert.Equal(runs + 1, RecordingCustomUI.Runs);
                    Assert.NotEmpty(Directory.GetFiles(setup.ReportsFolder, "*.xml", SearchOption.AllDirectories));

                    // A custom UI that cannot start: the default UI takes over.
                    RecordingCustomUI.Mode = "broken";
                    // In broken mode Initialize throws, and the default ReportForm must appear
                    // instead.
                    main = D.StartMain(setup.Arguments());
                    object reportForm = D.WaitForForm("ReportForm", main);
                    D.Click(reportForm, "buttonCancel");
                    Assert.Equal(D.ReturnValue("Canceled"), D.Wait(main));

                    // A custom UI that fails while running ends the program with an unexpected error.
                    RecordingCustomUI.Mode = "run-fails";
                    main = D.StartMain(setup.Arguments());
                    // In run-fails mode Run throws after Initialize succeeded, and Main ends with
                    // UnexpectedError rather than falling back.
                    Assert.Equal(D.ReturnValue("UnexpectedError"), D.Wait(main));
                }
                finally
                {
                    // Mode is reset because it is static and would change how later runs behave.
                    RecordingCustomUI.Mode = "ok";
                    D.Finish(main);
                }
            }
        }

        [Fact]
        public void BadArgumentsEndWithMinusTwoAndAreLogged()
        {
            // A unique folder per run keeps log entries from other runs out of the check.
            string log = Path.Combine(Path.GetTempPath(), "report-eventlog-" + Guid.NewGuid().ToString("N"));
            // Points Mono's event log at local files under that folder so the logged text can be
            // read back.
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + log);
            try
            {
                Task<int> main = D.StartMain("/p:not-a-number", "/x:unknown");
                Assert.Equal(-2, D.Wait(main));
                // Joins the text of every .log file below the folder, since entries may be spread
                // over several files.
                string entries = string.Join("\n", Directory.GetFiles(log, "*.log", SearchOption.AllDirectories).Select(File.ReadAllText));
                Assert.Contains("No valid configuration given!", entries);
                Assert.Contains("/p:not-a-number", entries);
                Assert.Contains("/x:unknown", entries);
            }
            finally
            {
                // Environment variables are process-wide, so this one is cleared and the folder
                // removed even when an assertion failed.
                Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", null);
                if (Directory.Exists(log))
                {
                    Directory.Delete(log, true);
                }
            }
        }

        [Fact]
        public void ExitCodesOfCancelAndOfAFailedCollection()
        {
            using (var setup = new ReportSetup())
            {
                Task<int> main = D.StartMain(setup.Arguments());
                try
                {
                    object reportForm = D.WaitForForm("ReportForm", main);
                    D.Click(reportForm, "buttonCancel");
                    // Cancelling on ReportForm, before any report is made, ends Main with 1.
                    Assert.Equal(1, D.Wait(main));
                }
                finally
                {
                    D.Finish(main);
                }
            }
            // A collect plug-in that cannot be loaded: the report cannot be created.
            using (var setup = new ReportSetup(collectPlugIns: "<CollectPlugIn Path=\"NoSuch.PlugIn.dll\" Type=\"NoSuch.PlugIn\" />"))
            {
                Task<int> main = D.StartMain(setup.Arguments());
                try
                {
                    object reportForm = D.WaitForForm("ReportForm", main);
                    D.Click(reportForm, "buttonCreate");
                    // Creating the report shows an error message box; it must have text, and
                    // closing it lets Main end with -5.
                    Assert.NotEmpty(D.CloseMessageBox(main));
                    Assert.Equal(-5, D.Wait(main));
                }
                finally
                {
                    D.Finish(main);
                }
            }
        }

        [Fact]
        public void DeveloperPanelReadsTheExceptionFromSharedMemory()
        {
            // What a crashing process leaves under the name the StackTrace plug-in reads.
            int pid = 400000 + new Random().Next(100000);
            string xml = "<Exception><Type>System.IO.IOException</Type><Message>disk gone</Message><Stack><Frame><FileName>Saver.cs</FileName><LineNumber>42</LineNumber></Frame></Stack></Exception>";
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(xml);
            // The memory is sized exactly to the UTF-8 bytes and named with the StackTrace prefix
            // plus the pid.
            using (SharedMemoryStream stream = SharedMemoryStream.Create(@"Local\Siemens.Automation.Diagnostics.2006.StackTrace" + pid, bytes.Length))
            {
                stream.Write(bytes, 0, bytes.Length);
                // Read inside the using block, while the shared memory still exists.
                string text = D.ReadExceptionStream(pid);
                Assert.Contains("System.IO.IOException", text);
                Assert.Contains("disk gone", text);
            }
        }
    }
}

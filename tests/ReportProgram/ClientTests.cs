using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Xml;
using Microsoft.Win32;
using Siemens.Automation.CommonTrace.TraceIntegrationDotNet;
using Siemens.Automation.Diagnostics;
using Siemens.Automation.Diagnostics.Client;
using Siemens.Automation.Diagnostics.Client.Diagnostics.Client;
using Siemens.Automation.Diagnostics.Client.Diagnostics.Client.UndoStack;
using Siemens.Automation.Diagnostics.Client.Utilities;
using Xunit;

namespace Siemens.Automation.Tests.ReportProgram
{
    /// <summary>
    /// The crash-report client (001): starting the report program, handing on exception and undo
    /// stack, and the WER checks.
    /// </summary>
    [Collection(ReportProgramCollection.Name)]
    public class ClientTests
    {
        /// <summary>A tracer that keeps the lines it gets (the trace engine is silent here).</summary>
        private sealed class RecordingTrace : TracerMockup, ITrace
        {
            public readonly List<string> Infos = new List<string>();
            public readonly List<string> Errors = new List<string>();
            /// <summary>
            /// The members are hidden with new rather than overridden. Because the class lists
            /// ITrace again, calls made through ITrace map to these members instead of the mock's.
            /// </summary>
            public new bool IsInfoAllowed => true;
            public new bool IsErrorAllowed => true;
            /// <summary>
            /// Adds are locked because List is not thread-safe and the trace may be called from
            /// more than one thread.
            /// </summary>
            public new void Info(string sourceMethod, string message) { lock (Infos) Infos.Add(message); }
            public new void Error(string sourceMethod, string message) { lock (Errors) Errors.Add(message); }
        }

        /// <summary>Starts through the real starter and keeps what was started.</summary>
        private sealed class KeepingStarter : IProcessStarter
        {
            public string FileName;
            public string Arguments;
            public int ExitCode;
            public string ExceptionText;
            public string UndoStackXml;

            /// <summary>
            /// Records the file name and arguments it was asked to start, and captures the
            /// exception text and undo-stack XML from shared memory keyed by this process id. It
            /// then starts the real process and wraps it so its exit code is kept.
            /// </summary>
            public IProcess Start(string fileName, string arguments)
            {
                FileName = fileName;
                Arguments = arguments;
                // While the report program runs, the shared memory is there for it to read.
                int pid = Process.GetCurrentProcess().Id;
                ExceptionText = ProgramDriver.ReadExceptionStream(pid);
                using (SharedMemoryStream stream = SharedMemoryStream.Open(@"Local\Siemens.Automation.Diagnostics.2014.UndoStack" + pid))
                using (var reader = new StreamReader(stream))
                {
                    UndoStackXml = reader.ReadToEnd();
                }
                IProcess process = new SystemProcessStarter().Start(fileName, arguments);
                return new ExitCodeKeeper(process, this);
            }
        }

        private sealed class ExitCodeKeeper : IProcess
        {
            private readonly IProcess m_Process;
            private readonly KeepingStarter m_Starter;
            public ExitCodeKeeper(IProcess process, KeepingStarter starter) { m_Process = process; m_Starter = starter; }
            public int Id => m_Process.Id;
            public IntPtr Handle => m_Process.Handle;
            public int ExitCode => m_Process.ExitCode;
            /// <summary>
            /// The exit code is copied before Close, since the test reads it only after
            /// GenerateCrashReport has closed the process.
            /// </summary>
            public void Close() { m_Starter.ExitCode = m_Process.ExitCode; m_Process.Close(); }
            public void WaitForExit() => m_Process.WaitForExit();
        }

        [Fact]
        public void SystemProcessStarterRoutesOutputToTheTrace()
        {
            var trace = new RecordingTrace();
            // Swaps the private static trace of SystemProcess by reflection so the recorder sees
            // the child's output; the original goes back in finally.
            FieldInfo traceField = typeof(SystemProcess).GetField("s_Trace", BindingFlags.NonPublic | BindingFlags.Static);
            object original = traceField.GetValue(null);
            traceField.SetValue(null, trace);
            try
            {
                // The shell writes one line to standard output and one to standard error, then
                // exits with 3; stdout is expected as Info and stderr as Error.
                IProcess process = new SystemProcessStarter().Start("/bin/sh", "-c \"echo line-out; echo line-err 1>&2; exit 3\"");
                process.WaitForExit();
                Assert.Equal(3, process.ExitCode);
                process.Close();
                Assert.Contains("line-out", trace.Infos);
                Assert.Contains("line-err", trace.Errors);
            }
            finally
            {
                traceField.SetValue(null, original);
            }
        }

        [Fact]
        public void SystemProcessStarterStartsTheReportProgram()
        {
            // Arguments with neither a process nor an .adr file: the report program logs them and ends with -2.
            IProcess process = new SystemProcessStarter().Start(ProgramDriver.ReportExe, "/x:unknown");
            process.WaitForExit();
            // The cast folds an exit status reported as an unsigned byte back to its signed value,
            // so 254 becomes -2 and compares with the enum value.
            Assert.Equal(ProgramDriver.ReturnValue("GlobalInitializationError"), unchecked((sbyte)process.ExitCode));
            process.Close();
        }

        [Fact]
        public void GenerateCrashReportHandsExceptionAndUndoStackOnAndStartsTheReportProgram()
        {
            IUndoStackRepository repository = DiagnosticServices.UndoStackRepository;
            repository.AddStackItem(new StackItem { CommandId = "Cmd.Rename", UndoAction = "Rename", CommandResult = "Ok", Project = new ProjectData { ProjectName = "P1" } });
            var before = repository.StackItems;
            repository.AddStackItem(new StackItem { CommandId = "Cmd.Delete", UndoAction = "Delete", CommandResult = "Failed" });
            // The repository hands out snapshots: the earlier one keeps its length.
            Assert.Equal(before.Length + 1, repository.StackItems.Length);
            Assert.Throws<ArgumentNullException>(() => repository.AddStackItem(null));

            var starter = new KeepingStarter();
            IProcessStarter original = DiagnosticServices.ProcessStarter;
            // GenerateCrashReport starts the report program through
            // DiagnosticServices.ProcessStarter, so replacing it lets KeepingStarter capture what
            // is handed over.
            DiagnosticServices.ProcessStarter = starter;
            try
            {
                Exception thrown;
                // The exception is thrown and caught rather than just constructed, so it carries a
                // stack trace as a real one would.
                try
                {
                    throw new InvalidOperationException("journal broken", new IOException("disk gone"));
                }
                catch (Exception ex)
                {
                    thrown = ex;
                }
                DiagnosticServices.GenerateCrashReport(thrown);
            }
            finally
            {
                DiagnosticServices.ProcessStarter = original;
            }

            // The report program is expected beside the assembly that holds InstallationFinder.
            Assert.Equal(Path.Combine(Path.GetDirectoryName(typeof(InstallationFinder).Assembly.Location), "Siemens.Automation.Diagnostics.Report.exe"), starter.FileName);
            Assert.Contains("/p:" + Process.GetCurrentProcess().Id, starter.Arguments);
            Assert.Contains("/r:crash", starter.Arguments);
            // The report program ran (this test host has no .adr beside it, so it ends with -2).
            Assert.Equal(ProgramDriver.ReturnValue("GlobalInitializationError"), unchecked((sbyte)starter.ExitCode));

            // The report program's developer panel reads the exception, with its inner exception.
            Assert.Contains("System.InvalidOperationException", starter.ExceptionText);
            Assert.Contains("journal broken", starter.ExceptionText);
            Assert.Contains("disk gone", starter.ExceptionText);

            // The undo stack in the form the undo stack plug-in reads.
            var undo = new XmlDocument();
            undo.LoadXml(starter.UndoStackXml);
            XmlNodeList items = undo.SelectNodes("/UndoStack/StackItem");
            // At least two items are expected, as the shared repository may hold items added by
            // other tests; the two added here are the last ones.
            Assert.True(items.Count >= 2);
            XmlNode last = items[items.Count - 1];
            Assert.Equal("Cmd.Delete", last.SelectSingleNode("CommandId").InnerText);
            // The item before the last is the rename, which carried the project P1.
            Assert.Equal("P1", items[items.Count - 2].SelectSingleNode("WorkingContextHierachy/WorkingContext/ProjectName").InnerText);
        }

        [Fact]
        public void WerIntegrationValidatorReadsTheRegistry()
        {
            IWerIntegrationValidator validator = new WerIntegrationValidator();
            // A fresh GUID in the name makes sure no LocalDumps key exists for it before the test.
            string processName = "wer-test-" + Guid.NewGuid().ToString("N") + ".exe";
            const string localDumps = @"SOFTWARE\Microsoft\Windows\Windows Error Reporting\LocalDumps\";
            const string global = @"Software\Wow6432Node\Siemens\Automation\Global";

            Assert.False(validator.IsApplicationRegisteredForWER(processName));
            // Creating the key under LocalDumps is what registers the name; it is deleted in
            // finally so nothing is left behind.
            Registry.LocalMachine.CreateSubKey(localDumps + processName).Close();
            try
            {
                Assert.True(validator.IsApplicationRegisteredForWER(processName));
            }
            finally
            {
                Registry.LocalMachine.DeleteSubKeyTree(localDumps + processName);
            }

            RegistryKey key = Registry.CurrentUser.CreateSubKey(global);
            // The current EnableWER value is saved and written back afterwards if there was one.
            object saved = key.GetValue("EnableWER");
            try
            {
                key.SetValue("EnableWER", 1, RegistryValueKind.DWord);
                Assert.True(validator.IsWERIntegrationEnabled());
                // A string "0" is expected to read as disabled, as is the value's absence below.
                key.SetValue("EnableWER", "0");
                Assert.False(validator.IsWERIntegrationEnabled());
                key.DeleteValue("EnableWER");
                Assert.False(validator.IsWERIntegrationEnabled());
            }
            finally
            {
                if (saved != null)
                {
                    key.SetValue("EnableWER", saved);
                }
                key.Close();
            }
        }
    }
}

/*
 * Runs shell scripts as child processes through ChildProcess and checks exit codes, line-by-line
 * output capture, cancellation and timeouts. It then checks the dynamic configuration layer built
 * on the application configuration. Each script is written into a per-instance temporary folder
 * and run with /bin/sh, so these tests need a POSIX shell. The dynamic configuration test installs
 * a process-wide configuration with SetConfiguration and resets it in finally, so later tests do
 * not inherit it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using Siemens.Automation.Utilities;
using Siemens.Automation.Utilities.ApplicationConfiguration;
using Siemens.Automation.Utilities.Diagnostics;
using Siemens.Automation.Utilities.DynamicConfiguration;
using Xunit;

namespace Siemens.Automation.Tests.Libraries
{
    public sealed class UtilitiesProcessAndDynamicConfigurationTests : IDisposable
    {
        private readonly string m_Base = Path.Combine(Path.GetTempPath(), "util-" + Guid.NewGuid().ToString("N"));

        public UtilitiesProcessAndDynamicConfigurationTests()
        {
            Directory.CreateDirectory(m_Base);
        }

        public void Dispose()
        {
            Directory.Delete(m_Base, true);
        }

        private string Write(string relativePath, string content)
        {
            string path = Path.Combine(m_Base, UtilitiesFileSystemTests.Sys(relativePath));
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, content);
            return path;
        }

        /// <summary>
        /// Output and error lines are appended to the given lists as they arrive. The script path
        /// is quoted so that spaces in the temporary path survive. The child is already started
        /// when it is returned; callers wait on it and dispose it. The default timeout is 30
        /// seconds.
        /// </summary>
        private ChildProcess Run(string script, List<string> output, List<string> errors, int timeoutSeconds = 30)
        {
            var child = new ChildProcess("/bin/sh", "\"" + Write("child.sh", script) + "\"")
            {
                StandardOutputLineAction = output.Add,
                StandardErrorLineAction = errors.Add,
                Timeout = TimeSpan.FromSeconds(timeoutSeconds)
            };
            child.Start();
            return child;
        }

        [Fact]
        public void AChildProcessReturnsItsExitCodeAndOutput()
        {
            var output = new List<string>();
            var errors = new List<string>();
            using (ChildProcess child = Run("echo first\necho second\necho problem 1>&2\nexit 3\n", output, errors))
            {
                child.WaitForExit();

                // Exit code 3 becomes an error result carrying 3. The line redirected with 1>&2
                // ends up in the error list, not in the output.
                Assert.Equal(ProcessResult.Error(3), child.Result);
                Assert.Equal(new[] { "first", "second" }, output);
                Assert.Equal(new[] { "problem" }, errors);
            }

            output.Clear();
            using (ChildProcess child = Run("echo done\n", output, new List<string>()))
            {
                child.WaitForExit();
                Assert.Equal(ProcessResult.Success, child.Result);
                Assert.Equal(new[] { "done" }, output);
            }

            // A child that cannot start reports why.
            using (var missing = new ChildProcess(Path.Combine(m_Base, "missing"), "") { StandardOutputLineAction = output.Add, StandardErrorLineAction = errors.Add })
            {
                missing.Start();
                Assert.Throws<Win32Exception>(() => missing.WaitForExit());
            }
        }

        [Fact]
        public void ACancelledChildProcessIsToldOnItsInputAndReportsCancelled()
        {
            var output = new List<string>();
            // The script blocks on read. The canceller's condition returns true, so the child is
            // cancelled and receives the line "Cancel" on its input, which it echoes. Even though
            // the script exits with 0, the result is Cancelled.
            using (ChildProcess child = Run("read line\necho \"got $line\"\nexit 0\n", output, new List<string>()))
            using (var canceller = new ProcessCanceller(child, () => true))
            {
                child.WaitForExit();

                Assert.True(canceller.Cancelled);
                Assert.Equal(ProcessResult.Cancelled, child.Result);
                Assert.Equal(new[] { "got Cancel" }, output);
            }

            // A child killed at its timeout while its output stays open leaves a later child's output whole.
            using (ChildProcess child = Run("(sleep 20) &\necho hi\nsleep 20\n", new List<string>(), new List<string>(), 1))
            {
                child.WaitForExit();
            }
            output.Clear();
            using (ChildProcess child = Run("echo a\necho b\n", output, new List<string>()))
            {
                child.WaitForExit();
                Assert.Equal(new[] { "a", "b" }, output);
            }
        }

        /// <summary>
        /// A minimal IFileContent that returns a new stream over the UTF-8 text on each call.
        /// </summary>
        private sealed class Content : IFileContent
        {
            private readonly string m_Text;

            public Content(string text)
            {
                m_Text = text;
            }

            public Stream OpenReadStream()
            {
                return new MemoryStream(Encoding.UTF8.GetBytes(m_Text));
            }
        }

        /// <summary>
        /// OpenFile returns null for a file removed by the change set, as asserted below. This
        /// helper passes that null through instead of handing it to a reader.
        /// </summary>
        private static string ReadOrNull(Stream stream)
        {
            return stream == null ? null : UtilitiesFileSystemTests.Read(stream);
        }

        [Fact]
        public void TheDynamicConfigurationReadsTheFileSystemAndOverlaysAChangeSet()
        {
            Write("Install/Meta/a.xml", "A");
            Write("Install/Meta/b.xml", "B");
            // Here the directory paths are absolute, because the configuration is installed
            // globally rather than opened with a base folder.
            string config = Write("TIA-Configuration.xml",
                "<Configuration name='Test'><Directory path='" + Path.Combine(m_Base, "Install") + "'/>" +
                "<Directory path='" + Path.Combine(m_Base, "Overlay") + "' writable='true'/></Configuration>");
            // Overlay must exist but starts empty, so every file read at first comes from Install.
            Directory.CreateDirectory(Path.Combine(m_Base, "Overlay"));

            AppConfigFacade.SetConfiguration(config);
            try
            {
                IDynamicAccess access = DynConfigFacade.GetDynamicAccess(new FileSystemParams());
                string a = Path.Combine("Meta", "a.xml");
                string b = Path.Combine("Meta", "b.xml");
                string added = Path.Combine("Meta", "added.xml");
                Assert.Equal("A", ReadOrNull(access.ReadFile(a)));

                // The change set adds added.xml, removes a.xml and replaces b.xml. It takes effect
                // while the object returned by Change is alive; disposing that object undoes the
                // changes, as the checks after the using block show.
                var changes = new ChangeSet();
                changes.Add(ChangeAction.AddOne, added, new Content("ADDED"));
                changes.Add(ChangeAction.RemoveOne, a);
                changes.Add(ChangeAction.ReplaceOne, b, new Content("REPLACED"));
                using (((IDynamicConfiguration)access).Change(changes))
                {
                    Assert.True(access.FileExists(added));
                    Assert.False(access.FileExists(a));
                    Assert.Equal("REPLACED", ReadOrNull(access.ReadFile(b)));
                    Assert.Equal("ADDED", ReadOrNull(access.OpenFile(added)));
                    Assert.Null(access.OpenFile(a));
                    // The listing reflects the change set: added.xml appears and a.xml does not.
                    // It is sorted because order is not asserted.
                    Assert.Equal(new[] { added, b }, access.GetFiles("Meta", "*.xml").OrderBy(x => x, StringComparer.Ordinal));
                    // A second Change while one is still active throws
                    // DynamicConfigurationException.
                    Assert.Throws<DynamicConfigurationException>(() => ((IDynamicConfiguration)access).Change(new ChangeSet()));
                }

                Assert.True(access.FileExists(a));
                Assert.False(access.FileExists(added));
                Assert.Equal("B", ReadOrNull(access.ReadFile(b)));

                // Writing goes to the writable directory; the folder is created when missing.
                using (var writer = new StreamWriter(access.CreateFile(Path.Combine("New", "n.xml"), null)))
                {
                    writer.Write("N");
                }
                Assert.Equal("N", File.ReadAllText(Path.Combine(m_Base, "Overlay", "New", "n.xml")));
                Assert.Equal("N", ReadOrNull(access.ReadFile(Path.Combine("New", "n.xml"))));
            }
            finally
            {
                AppConfigFacade.ResetConfiguration();
            }
        }
    }
}

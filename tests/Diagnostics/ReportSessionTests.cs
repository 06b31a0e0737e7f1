/*
 * Drives a report session through a ReportHost that the test's ReportWorkspace builds, in the
 * order the report program uses: Initialize with program, reason and .adr switches, then Report or
 * CollectData, then Close or Cancel. Each test writes an .adr into the workspace, runs the host
 * and checks what lands on disk and in the host. That covers the report folder under the base
 * folder, its Attachment subfolder, the XML files, the logbook and the event log text. The
 * workspace is shared by every host a test creates, so several hosts in one test see each other's
 * folders.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using Xunit;

namespace Siemens.Automation.Tests.Diagnostics
{
    /// <summary>
    /// A report session through ReportManager (011) as the report program drives it: Initialize from
    /// the command line and the .adr, all phases into the report folder, then Close or Cancel.
    /// </summary>
    public sealed class ReportSessionTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance per test, so each test gets its own workspace, and Dispose
        /// below releases it.
        /// </summary>
        private readonly ReportWorkspace m_Work = new ReportWorkspace();

        public void Dispose()
        {
            m_Work.Dispose();
        }

        /// <summary>
        /// Example: Args("x.adr", "Crash") gives "/pe:" plus the workspace's program file,
        /// "/r:Crash" and "/c:x.adr", which are the program, reason and configuration switches.
        /// </summary>
        private string[] Args(string adr, string reason)
        {
            return new[] { "/pe:" + m_Work.ProgramFile, "/r:" + reason, "/c:" + adr };
        }

        /// <summary>
        /// One PlugIn element per type name, in the given order, inside a single CollectPlugIns
        /// element; Collect("StackTrace") yields a list with one collect plug-in.
        /// </summary>
        private static string Collect(params string[] types)
        {
            return "<CollectPlugIns>" + string.Concat(types.Select(t => ReportWorkspace.PlugIn("CollectPlugIn", t))) + "</CollectPlugIns>";
        }

        [Fact]
        public void InitializeWithProgramReasonAndAdrGivesAReportControl()
        {
            // Reason "Crash" matches the /r: switch passed below, so this report entry is the one
            // chosen; Keep asks for the folder to stay after Close.
            string adr = m_Work.WriteAdr("app.adr", "Reason=\"Crash\" Keep=\"true\">" + Collect("StackTrace"));
            ReportHost host = m_Work.CreateHost();

            Assert.True(host.Initialize(Args(adr, "Crash")));

            Assert.Equal("Initialized", host.CurrentPhase);
            // The report folder is created directly under the base folder, not deeper.
            Assert.Equal(m_Work.BaseFolder, Path.GetDirectoryName(host.ReportFolder));
            // The Attachment subfolder already exists after Initialize, before any phase has run.
            Assert.True(Directory.Exists(Path.Combine(host.ReportFolder, "Attachment")));
        }

        [Fact]
        public void AnAdrFailingItsSchemaGivesNoControlAndLogsTheError()
        {
            // The file is read against the report schema: a root element of the report namespace
            // that the schema does not declare fails.
            string adr = Path.Combine(m_Work.Root, "wrong.adr");
            File.WriteAllText(adr, "<Siemens.Automation.Diagnostics xmlns=\"" + ReportWorkspace.ReportNamespace + "\"><Report /></Siemens.Automation.Diagnostics>");
            string broken = Path.Combine(m_Work.Root, "broken.adr");
            // Unclosed elements, so this file is not even well-formed XML, unlike the
            // schema-invalid one above.
            File.WriteAllText(broken, "<Siemens.Automation.Diagnostics><Report>");

            // Each host is created fresh, because a failed Initialize leaves a host without a
            // session.
            Assert.False(m_Work.CreateHost().Initialize(Args(adr, "Crash")));
            Assert.False(m_Work.CreateHost().Initialize(Args(broken, "Crash")));

            string log = m_Work.EventLog;
            Assert.Contains("Configuration file not well formed! The 'http://www.siemens.com/Automation/2004/09/Diagnostics/Report:Siemens.Automation.Diagnostics' element is not declared", log);
            // Splitting on the message yields one more piece than it has occurrences, so 2 means
            // each failed Initialize logged the error exactly once.
            Assert.Equal(2, log.Split(new[] { "Configuration file not well formed!" }, StringSplitOptions.None).Length - 1);
            // A failed Initialize creates no report folder at all, not even the base folder.
            Assert.False(Directory.Exists(m_Work.BaseFolder));
        }

        [Fact]
        public void AReasonTheAdrLacksUsesTheReportWithoutReasonElseGivesNoControl()
        {
            // The second text adds a report entry with no Reason attribute, which serves as the
            // fallback for reasons the file does not name.
            string withDefault = m_Work.WriteAdr("default.adr", "Reason=\"Other\">" + Collect("StackTrace"), ">" + Collect("StackTrace"));
            string withoutDefault = m_Work.WriteAdr("other.adr", "Reason=\"Other\">" + Collect("StackTrace"));

            ReportHost host = m_Work.CreateHost();
            // "Unknown" matches no Reason, so the entry without a Reason is used.
            Assert.True(host.Initialize(Args(withDefault, "Unknown")));
            // Here no entry matches and there is no fallback, so Initialize fails.
            Assert.False(m_Work.CreateHost().Initialize(Args(withoutDefault, "Unknown")));

            Assert.Contains("Loading of configuration file failed!", m_Work.EventLog);
        }

        [Fact]
        public void AllPhasesFillTheReportFolderTheLogbookAndRaiseProgressEvents()
        {
            // Two collect plug-ins and one send plug-in that copies the report into Root/Sent
            // without zipping attachments; IncludeConfigFile makes the .adr itself an attachment.
            string adr = m_Work.WriteAdr("app.adr", "Keep=\"true\" IncludeConfigFile=\"true\"><CollectPlugIns>"
                + ReportWorkspace.PlugIn("CollectPlugIn", "ProcessInformation", "<ProcessInformationSettings Categories=\"BasicInformation\" />")
                + ReportWorkspace.PlugIn("CollectPlugIn", "StackTrace") + "</CollectPlugIns><SendPlugIns>"
                + ReportWorkspace.PlugIn("SendPlugIn", "ReportCopier", "<PathInfo>" + Path.Combine(m_Work.Root, "Sent") + "</PathInfo><ZipSettings ZipAttachments=\"false\" />") + "</SendPlugIns>");
            ReportHost host = m_Work.CreateHost();
            Assert.True(host.Initialize(Args(adr, "Crash")));

            // Report runs every phase in turn, collect and then send.
            Assert.True(host.Report());

            string folder = host.ReportFolder;
            // The Attachment copy of app.adr appears only because of IncludeConfigFile.
            foreach (string file in new[] { "ErrorReportCollected.xml", "ErrorReport.xml", "ErrorReportLog.xml", Path.Combine("Attachment", "app.adr") })
            {
                Assert.True(File.Exists(Path.Combine(folder, file)), file);
            }
            XmlDocument report = ReportWorkspace.Load(Path.Combine(folder, "ErrorReport.xml"));
            XmlNamespaceManager ns = ReportWorkspace.Namespaces(report);
            Assert.Equal("Crash", report.SelectSingleNode("/adr:ErrorReport/adr:Report/@Reason", ns).Value);
            // The .adr file comes in through the description-only plug-in ConfigurationAttachmentStatic.
            string[] plugIns = { "ProcessInformation", "StackTrace", "ConfigurationAttachmentStatic" };
            // Split('.').Last() drops the namespace part of each class name; the order is the
            // configured order, followed by the attachment plug-in.
            Assert.Equal(plugIns, report.SelectNodes("/adr:ErrorReport/adr:Report/adr:PlugIns/adr:PlugIn/@ClassName", ns).Cast<XmlNode>().Select(n => n.Value.Split('.').Last()));
            XmlDocument log = ReportWorkspace.Load(Path.Combine(folder, "ErrorReportLog.xml"));
            Assert.Equal(plugIns, log.SelectNodes("/adr:ErrorReport/adr:Report/adr:PlugIns/adr:Collect/adr:PlugIn/@ClassName", ReportWorkspace.Namespaces(log)).Cast<XmlNode>().Select(n => n.Value.Split('.').Last()));
            Assert.Equal(new[] { "Process information", "Stack trace", "Configured attachments" }, host.PlugInDisplayNames);

            XmlDocument logbook = ReportWorkspace.Load(Path.Combine(m_Work.BaseFolder, "ErrorReports.xml"));
            // The logbook keys each entry by the report folder's name as ReportID.
            XmlNode entry = logbook.SelectSingleNode("/log:Logbook/log:Entry/log:Report[@ReportID='" + Path.GetFileName(folder) + "']", ReportWorkspace.Namespaces(logbook));
            Assert.NotNull(entry);
            Assert.Equal(folder, entry.Attributes["FolderPath"].Value);

            // Indices are zero-based and the counts cover only the configured plug-ins: Collect
            // starts with 2, and ConfigurationAttachmentStatic raises no progress events even
            // though it appears in the report.
            Assert.Equal(new[]
            {
                "Started Collect 2", "Processing Collect 0 Process information", "Processed Collect 0",
                "Processing Collect 1 Stack trace", "Processed Collect 1", "Finished Collect",
                "Started Send 1", "Processing Send 0 Report copier", "Processed Send 0", "Finished Send",
            }, host.Events);
            // After Report the session stands in Postprocess, not back at Initialized.
            Assert.Equal("Postprocess", host.CurrentPhase);

            // A handler of the processing event skips a plug-in by setting Cancel on its args.
            ReportHost skipping = m_Work.CreateHost();
            Assert.True(skipping.Initialize(Args(adr, "Crash")));
            // With false only the named plug-in is skipped and collection goes on; with true (as
            // further below) the whole session is cancelled.
            skipping.CancelAt("Process information", false);
            // Skipping a plug-in still counts as a successful phase.
            Assert.True(skipping.CollectData());
            XmlDocument skipped = ReportWorkspace.Load(Path.Combine(skipping.ReportFolder, "ErrorReport.xml"));
            Assert.Equal(new[] { "StackTrace", "ConfigurationAttachmentStatic" }, skipped.SelectNodes("/adr:ErrorReport/adr:Report/adr:PlugIns/adr:PlugIn/@ClassName", ReportWorkspace.Namespaces(skipped)).Cast<XmlNode>().Select(n => n.Value.Split('.').Last()));
        }

        [Fact]
        public void CloseKeepsOrRemovesTheFolderCancelRemovesItAndOldReportsBeyondTheLimitGo()
        {
            string keep = m_Work.WriteAdr("keep.adr", "Keep=\"true\">" + Collect("StackTrace"));
            string dontKeep = m_Work.WriteAdr("nokeep.adr", "Keep=\"false\">" + Collect("StackTrace"));

            ReportHost removed = m_Work.CreateHost();
            Assert.True(removed.Initialize(Args(dontKeep, "Crash")));
            Assert.True(removed.CollectData());
            // With Keep false, Close deletes the report folder.
            removed.Close();
            Assert.False(Directory.Exists(removed.ReportFolder));

            ReportHost cancelled = m_Work.CreateHost();
            Assert.True(cancelled.Initialize(Args(keep, "Crash")));
            Assert.True(cancelled.CollectData());
            // Cancel deletes the folder even though Keep is true.
            cancelled.Cancel();
            Assert.False(Directory.Exists(cancelled.ReportFolder));
            // A session can be ended only once; a second Cancel throws.
            Assert.Throws<InvalidOperationException>(() => cancelled.Cancel());

            // Cancelled while a phase runs: the phase ends with false and the folder goes.
            ReportHost cancelledInPhase = m_Work.CreateHost();
            Assert.True(cancelledInPhase.Initialize(Args(keep, "Crash")));
            // The folder path is taken before the run, since the cancel removes the folder.
            string cancelledFolder = cancelledInPhase.ReportFolder;
            cancelledInPhase.CancelAt("Stack trace", true);
            Assert.False(cancelledInPhase.CollectData());
            Assert.False(Directory.Exists(cancelledFolder));

            // Three older reports; two reports are kept.
            string[] old = Enumerable.Range(1, 3).Select(i => Path.Combine(m_Work.BaseFolder, "old" + i)).ToArray();
            for (int i = 0; i < old.Length; i++)
            {
                Directory.CreateDirectory(old[i]);
                Directory.SetLastWriteTimeUtc(old[i], new DateTime(2001 + i, 1, 1, 0, 0, 0, DateTimeKind.Utc));
            }
            // CreateHost(2) limits the base folder to two reports. The folders of the removed and
            // cancelled sessions are already gone, so four remain: old1, old2, old3 and the new
            // one.
            ReportHost kept = m_Work.CreateHost(2);
            Assert.True(kept.Initialize(Args(keep, "Crash")));
            Assert.True(kept.CollectData());
            kept.Close();
            Assert.True(File.Exists(Path.Combine(kept.ReportFolder, "ErrorReport.xml")));
            // Keeping the newest two leaves the new report and old3, so old1 and old2 are deleted.
            Assert.Equal(new[] { false, false, true }, old.Select(Directory.Exists).ToArray());
            // Close, like Cancel, can be called only once per session.
            Assert.Throws<InvalidOperationException>(() => kept.Close());
        }
    }
}

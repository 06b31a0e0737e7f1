using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using Siemens.Automation.Diagnostics;
using Xunit;

namespace Siemens.Automation.Tests.Diagnostics
{
    /// <summary>
    /// The plug-ins of 012 as a report session (011) loads them from the .adr: what each writes
    /// into the report folder.
    /// </summary>
    public sealed class PlugInTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so every test gets its own workspace and
        /// Dispose removes it.
        /// </summary>
        private readonly ReportWorkspace m_Work = new ReportWorkspace();

        public void Dispose()
        {
            m_Work.Dispose();
        }

        private static string Property(XmlNode item, string name)
        {
            XmlNode property = item.SelectSingleNode("adr:Property[@Name='" + name + "']", ReportWorkspace.Namespaces(item.OwnerDocument));
            // Null when the item has no such property, which makes NotNull a check for presence.
            return property == null ? null : property.Attributes["Value"].Value;
        }

        private static XmlNode Item(XmlNode parent, string path)
        {
            // "A/B" becomes adr:Item[@Name='A']/adr:Item[@Name='B'], going one item level down per
            // name.
            return parent.SelectSingleNode(string.Join("/", path.Split('/').Select(n => "adr:Item[@Name='" + n + "']")), ReportWorkspace.Namespaces(parent.OwnerDocument));
        }

        [Fact]
        public void ProcessInformationCollectsBasicInformationEnvironmentCulturesAndProcesses()
        {
            // A running program reported by its process id; its .adr lies beside it.
            string program = Path.Combine(m_Work.Root, "target");
            // A real executable copied under a new name, so its module appears as "target"; the
            // test needs a system with /bin/sleep and /bin/sh.
            File.Copy("/bin/sleep", program);
            // WriteAdr writes "<Report " in front of this body, so the leading ">" closes that
            // start tag when there are no attributes.
            m_Work.WriteAdr("target.adr", ">" + "<CollectPlugIns>" + ReportWorkspace.PlugIn("CollectPlugIn", "ProcessInformation") + "</CollectPlugIns>");
            // Started through a shell, so that the target is no child of this process, as a crashed program is none of the report program's.
            using (Process shell = Process.Start(new ProcessStartInfo("/bin/sh", "-c '\"" + program + "\" 60 & echo $!'") { UseShellExecute = false, RedirectStandardOutput = true }))
            using (Process target = Process.GetProcessById(int.Parse(shell.StandardOutput.ReadLine())))
            {
                try
                {
                    ReportHost host = m_Work.CreateHost();
                    Assert.True(host.Initialize(new[] { "/p:" + target.Id, "/r:Crash" }));
                    Assert.True(host.CollectData());

                    XmlNode data = ReportWorkspace.PlugInData(host.ReportFolder, "ProcessInformation");
                    Assert.Equal(Environment.MachineName, Property(Item(data, "Basic information"), "MachineName"));
                    Assert.Equal(Environment.GetEnvironmentVariable("PATH"), Property(Item(data, "EnvironmentVariables"), "PATH"));
                    Assert.NotNull(Property(Item(data, "CultureInfos/CurrentCulture"), "Name"));
                    Assert.NotNull(Item(data, "RegionInfo"));
                    // Mono names a process after its file or, at times, its full path.
                    Assert.NotNull(Item(data, "Processes").SelectSingleNode("adr:Item[adr:Property[@Name='ProcessId' and @Value='" + target.Id + "']]", ReportWorkspace.Namespaces(data.OwnerDocument)));
                    Assert.Equal(target.Id.ToString(), Property(Item(data, "Process information"), "Id"));
                    Assert.NotNull(Property(Item(data, "Process information"), "WorkingSet"));
                    // The module item is named after the copied file, and its path is the copy's
                    // full path.
                    Assert.Equal(program, Property(Item(data, "Modules/target"), "FileName"));
                    Assert.NotNull(Property(Item(data, "Threads/Thread"), "Id"));
                    // The target is still running during collection, so this warning must not
                    // appear.
                    Assert.DoesNotContain("Target process does not run", File.ReadAllText(Path.Combine(host.ReportFolder, "ErrorReport.xml")));
                }
                finally
                {
                    // Killed in finally, so the 60-second sleep does not outlive a failing
                    // assertion.
                    target.Kill();
                }
            }
        }

        [Fact]
        public void ReportCopierSendsTheReportToAFolderAsFilesAndAsAZip()
        {
            string files = Path.Combine(m_Work.Root, "Files");
            string zips = Path.Combine(m_Work.Root, "Zips");
            // IncludeConfigFile copies the .adr into the report's attachments. Of the two copiers,
            // the first writes the files into a report-named folder and the second writes only a
            // zip.
            string adr = m_Work.WriteAdr("app.adr", "IncludeConfigFile=\"true\"><CollectPlugIns>" + ReportWorkspace.PlugIn("CollectPlugIn", "StackTrace") + "</CollectPlugIns><SendPlugIns>"
                + ReportWorkspace.PlugIn("SendPlugIn", "ReportCopier", "<PathInfo>" + files + "</PathInfo><ZipSettings ZipAttachments=\"false\" />")
                + ReportWorkspace.PlugIn("SendPlugIn", "ReportCopier", "<PathInfo CreateReportFolder=\"false\">" + zips + "</PathInfo><ZipSettings ZipAttachments=\"true\" IncludeReport=\"true\" />")
                + "</SendPlugIns>");
            ReportHost host = m_Work.CreateHost();
            Assert.True(host.Initialize(new[] { "/pe:" + m_Work.ProgramFile, "/r:Crash", "/c:" + adr }));
            Assert.True(host.CollectData());
            Assert.True(host.SendReport());

            string name = Path.GetFileName(host.ReportFolder);
            Assert.Equal(File.ReadAllText(Path.Combine(host.ReportFolder, "ErrorReport.xml")), File.ReadAllText(Path.Combine(files, name, "ErrorReport.xml")));
            Assert.Equal(File.ReadAllText(adr), File.ReadAllText(Path.Combine(files, name, "Attachment", "app.adr")));

            // The zip holds the report and its attachments below the report folder's name.
            string zip = Path.Combine(zips, name + ".zip");
            // CreateReportFolder="false" puts the zip straight into the folder, with no subfolder.
            Assert.Equal(new[] { zip }, Directory.GetFileSystemEntries(zips));
            // Entry names are stored as plain text in a zip, so reading the bytes as a string
            // finds them; the separators are normalised because either kind may appear.
            string content = Encoding.UTF8.GetString(File.ReadAllBytes(zip));
            Assert.StartsWith("PK", content);
            Assert.Contains(name + "\\ErrorReport.xml", content.Replace('/', '\\'));
            Assert.Contains(name + "\\Attachment\\app.adr", content.Replace('/', '\\'));
            // The staging folder beside the report is gone again.
            Assert.Equal(new[] { host.ReportFolder }, Directory.GetDirectories(m_Work.BaseFolder));
        }

        [Fact]
        public void ReportCopierKeepsTheReportFolderAndItsDottedName()
        {
            // A name with a dot in it: the zip must keep the part after the last dot instead of
            // treating it as an extension.
            string folder = Path.Combine(m_Work.Root, "report.2024-01-02");
            string zips = Path.Combine(m_Work.Root, "Zips");
            string adr = m_Work.WriteAdr("app.adr", "><CollectPlugIns>" + ReportWorkspace.PlugIn("CollectPlugIn", "StackTrace") + "</CollectPlugIns><SendPlugIns>"
                + ReportWorkspace.PlugIn("SendPlugIn", "ReportCopier", "<PathInfo CreateReportFolder=\"false\" ClearFolderBeforeCopy=\"true\">" + folder + "/</PathInfo><ZipSettings ZipAttachments=\"false\" />")
                + ReportWorkspace.PlugIn("SendPlugIn", "ReportCopier", "<PathInfo CreateReportFolder=\"false\">" + zips + "</PathInfo><ZipSettings ZipAttachments=\"true\" IncludeReport=\"true\" />")
                + "</SendPlugIns>");
            ReportHost host = m_Work.CreateHost();
            Assert.True(host.Initialize(new[] { "/pe:" + m_Work.ProgramFile, "/r:Crash", "/c:" + adr, "/rfo:" + folder }));
            Assert.True(host.CollectData());
            host.SendReport();

            // The report folder, named with a trailing separator, is not cleared; the zip keeps the whole dotted name.
            Assert.True(File.Exists(Path.Combine(folder, "ErrorReportCollected.xml")));
            Assert.True(File.Exists(Path.Combine(zips, "report.2024-01-02.zip")));
        }

        [Fact]
        public void FilesTheUserAddsAreInTheReport()
        {
            string adr = m_Work.WriteAdr("app.adr", "><CollectPlugIns>" + ReportWorkspace.PlugIn("CollectPlugIn", "StackTrace") + "</CollectPlugIns>");
            string userFile = Path.Combine(m_Work.Root, "notes.txt");
            File.WriteAllText(userFile, "what I did");
            ReportHost host = m_Work.CreateHost();
            Assert.True(host.Initialize(new[] { "/pe:" + m_Work.ProgramFile, "/r:Crash", "/c:" + adr }));
            Assert.True(host.CollectData());

            // Attached after CollectData, and it must still land in the report folder and in
            // ErrorReport.xml.
            host.AddAttachmentFile(userFile);

            Assert.Equal("what I did", File.ReadAllText(Path.Combine(host.ReportFolder, "Attachment", "notes.txt")));
            XmlDocument report = ReportWorkspace.Load(Path.Combine(host.ReportFolder, "ErrorReport.xml"));
            XmlNode attachment = report.SelectSingleNode("//adr:PlugIn[@ClassName='Siemens.Automation.Diagnostics.PlugIn.UserAttachment']/adr:Attachments/adr:Attachment", ReportWorkspace.Namespaces(report));
            Assert.Equal("notes.txt", attachment.Attributes["FileName"].Value);
            // OriginalPath holds the folder the file came from, not the file's full path.
            Assert.Equal(m_Work.Root, attachment.Attributes["OriginalPath"].Value);
            Assert.Contains("User attachments", host.PlugInDisplayNames);
        }

        [Fact]
        public void StackTraceAndUndoStackReadWhatTheClientLeftInSharedMemory()
        {
            // The shared memory names end in a process id, so this test plays the client under its
            // own id.
            int processId = Process.GetCurrentProcess().Id;
            string adr = m_Work.WriteAdr("app.adr", "><CollectPlugIns>" + ReportWorkspace.PlugIn("CollectPlugIn", "StackTrace")
                + ReportWorkspace.PlugIn("CollectPlugIn", "UndoStack.UndoStackWriter") + "</CollectPlugIns>");
            // Both mappings stay open until the using block ends, so they exist while the data is
            // collected.
            using (SharedMemoryStream stack = Write(StackTraceConstants.SharedMemoryDefaultName + processId,
                "<Exception><Type>System.InvalidOperationException</Type><Message>broken</Message>"
                + "<Stack><Frame><MethodName>Run</MethodName><LineNumber>12</LineNumber></Frame></Stack></Exception>"))
            using (SharedMemoryStream undo = Write(StackTraceConstants.SharedMemoryUndoStackName + processId,
                "<UndoStack><StackItem><CommandId>Rename</CommandId><CommandResult>Done</CommandResult></StackItem></UndoStack>"))
            {
                ReportHost host = m_Work.CreateHost();
                Assert.True(host.Initialize(new[] { "/p:" + processId, "/pe:" + m_Work.ProgramFile, "/r:Crash", "/c:" + adr }));
                Assert.True(host.CollectData());

                XmlNode exception = Item(ReportWorkspace.PlugInData(host.ReportFolder, "StackTrace"), "Item/Exception");
                Assert.Equal("System.InvalidOperationException", Property(exception, "Type"));
                Assert.Equal("broken", Property(exception, "Message"));
                Assert.Equal("12", Property(Item(exception, "Stack/Frame"), "LineNumber"));
                XmlNode command = Item(ReportWorkspace.PlugInData(host.ReportFolder, "UndoStack.UndoStackWriter"), "CommandStack/StackItem");
                Assert.Equal("Rename", Property(command, "CommandId"));
                Assert.Equal("Done", Property(command, "CommandResult"));
                // A mapping already there is not handed out again with a larger size than it has.
                Assert.Null(SharedMemoryStream.Create(StackTraceConstants.SharedMemoryDefaultName + processId, 20000));
            }

            // Without the client's shared memory both plug-ins warn instead.
            ReportHost without = m_Work.CreateHost();
            Assert.True(without.Initialize(new[] { "/p:" + processId, "/pe:" + m_Work.ProgramFile, "/r:Crash", "/c:" + adr }));
            Assert.True(without.CollectData());
            XmlDocument report = ReportWorkspace.Load(Path.Combine(without.ReportFolder, "ErrorReport.xml"));
            // The warnings come in the order the plug-ins are listed in the .adr.
            Assert.Equal(new[] { "No stack trace available", "No undo stack trace available" },
                report.SelectNodes("//adr:PlugIn/adr:Warning/adr:Item/adr:Property[@Name='Reason']/@Value", ReportWorkspace.Namespaces(report)).Cast<XmlNode>().Select(n => n.Value));
        }

        private static SharedMemoryStream Write(string name, string xml)
        {
            // A fixed size of 4096 bytes: the XML must fit in it.
            SharedMemoryStream stream = SharedMemoryStream.Create(name, 4096);
            byte[] bytes = Encoding.UTF8.GetBytes(xml);
            stream.Write(bytes, 0, bytes.Length);
            return stream;
        }
    }
}

/*
 * Runs the mupt session commands in-process against the class's shared server, using two imported
 * projects: one that receives sessions and one that receives an import of them. Sessions are
 * created and named through the facade, and each command's effect is then checked through the
 * facade's workspace data rather than only in mupt's output. The order matters: the export must
 * run before the import that reads its files, and the remove test needs the session made earlier.
 */
using System.IO;
using System.Linq;
using Siemens.Automation.Multiuser.Communication;
using Siemens.Automation.Multiuser.Powertools.Exceptions;
using Xunit;

namespace Siemens.Automation.Tests.Powertools
{
    public class SessionTests : IClassFixture<PowertoolsServer>
    {
        private readonly PowertoolsServer m_Server;

        public SessionTests(PowertoolsServer server)
        {
            m_Server = server;
        }

        [Fact]
        public void ShowExportImportMoveAndRemove()
        {
            var url = m_Server.Url;
            var facade = m_Server.Facade;
            var source = PowertoolsServer.NewProjectFolder("Sessions", "content");
            var name = Path.GetFileName(source);
            var other = PowertoolsServer.NewProjectFolder("Target", "content");
            var otherName = Path.GetFileName(other);
            var target = TestPlaces.NewFolder("mupt-sessions-");
            try
            {
                Assert.Equal((int)ErrorCode.OK, Mupt.Run(out var output, "project", "import", "-s", url, "-t", source));
                Assert.Equal((int)ErrorCode.OK, Mupt.Run(out output, "project", "import", "-s", url, "-t", other));
                var project = new ProjectAddress(name, m_Server.Address);
                // A freshly imported project has no user sessions, so show prints a message and
                // still exits OK.
                Assert.Equal((int)ErrorCode.OK, Mupt.Run(out output, "session", "show", "-s", url, "-p", name));
                Assert.Contains("There are no sessions in the project.", output);

                var alice = facade.CreateWorkspace(project, new WorkspaceInitData("pc-alice", "/home/alice/line"));
                // The user name that show prints comes from the workspace's custom data; the
                // change ticket is read just before the update, which passes it back.
                facade.UpdateWorkspaceCustomData(alice, "{\"UserName\":\"alice\"}", facade.GetWorkspaceData(alice).CustomdataChangeTicket);
                var bob = facade.CreateWorkspace(project, new WorkspaceInitData("pc-bob", "/home/bob/line"));
                facade.UpdateWorkspaceCustomData(bob, "{\"UserName\":\"bob\"}", facade.GetWorkspaceData(bob).CustomdataChangeTicket);

                // show
                Assert.Equal((int)ErrorCode.OK, Mupt.Run(out output, "session", "show", "-s", url, "-p", name, "-d", "short"));
                // In the short style the fields are id, user, computer and local path, separated
                // by semicolons.
                Assert.Contains(alice.WorkspaceId + ";alice;pc-alice;/home/alice/line;", output);
                Assert.Contains(bob.WorkspaceId + ";bob;pc-bob;/home/bob/line;", output);

                // export: every session, or the one given
                Assert.Equal((int)ErrorCode.OK, Mupt.Run(out output, "session", "export", "-s", url, "-p", name, "-t", Path.Combine(target, "all")));
                // An export without -i writes one file per session, two here; with -i it writes
                // only that session's file.
                Assert.Equal(2, Directory.GetFiles(Path.Combine(target, "all")).Length);
                Assert.Equal((int)ErrorCode.OK, Mupt.Run(out output, "session", "export", "-s", url, "-p", name, "-t", Path.Combine(target, "one"), "-i", bob.WorkspaceId.ToString()));
                Assert.Single(Directory.GetFiles(Path.Combine(target, "one")));
                // Id 42 does not belong to either session made here, so the export ends with
                // WorkspaceNotFound.
                Assert.Equal((int)ErrorCode.WorkspaceNotFound, Mupt.Run(out output, "session", "export", "-s", url, "-p", name, "-t", Path.Combine(target, "none"), "-i", "42"));

                // import into another project
                Assert.Equal((int)ErrorCode.OK, Mupt.Run(out output, "session", "import", "-s", url, "-p", otherName, "-t", Path.Combine(target, "all")));
                Assert.Contains("2 session(s) have been imported", output);
                // Workspace id 0 is left out, since the check-in history shows the initial upload
                // under that id; the remaining two are the imported sessions, compared sorted by
                // computer name.
                var imported = facade.GetProjectWorkspaceData(new ProjectAddress(otherName, m_Server.Address)).Where(w => w.Address.WorkspaceId != 0).ToArray();
                Assert.Equal(new[] { "pc-alice", "pc-bob" }, imported.Select(w => w.InitData.ComputerName).OrderBy(x => x));
                Assert.Contains(imported, w => w.CustomData.Contains("alice"));
                // A source folder that does not exist ends with DirectoryNotFound.
                Assert.Equal((int)ErrorCode.DirectoryNotFound, Mupt.Run(out output, "session", "import", "-s", url, "-p", otherName, "-t", Path.Combine(target, "missing")));

                // move
                Assert.Equal((int)ErrorCode.OK, Mupt.Run(out output, "session", "move", "-s", url, "-p", name, "-i", alice.WorkspaceId.ToString(), "-t", "/data/alice", "-m", "pc-new", "-f"));
                var moved = facade.GetWorkspaceData(alice);
                Assert.Equal("pc-new", moved.InitData.ComputerName);
                Assert.Equal("/data/alice", moved.InitData.LocalDirectoryPath);

                // remove: declined, forced
                Assert.Equal((int)ErrorCode.NotConfirmed, Mupt.Run(out output, "session", "remove", "-s", url, "-p", name, "-i", bob.WorkspaceId.ToString()));
                Assert.Equal((int)ErrorCode.OK, Mupt.Run(out output, "session", "remove", "-s", url, "-p", name, "-i", bob.WorkspaceId.ToString(), "-f"));
                Assert.DoesNotContain(facade.GetProjectWorkspaceData(project), w => w.Address.WorkspaceId == bob.WorkspaceId);
            }
            finally
            {
                // Deletes both source trees and the export folder even when an assert fails.
                TestPlaces.TryDelete(Path.GetDirectoryName(source));
                TestPlaces.TryDelete(Path.GetDirectoryName(other));
                TestPlaces.TryDelete(target);
            }
        }
    }
}

/*
 * Runs the mupt project commands in-process against the class's shared server and follows one
 * project through its whole life. The first test imports a folder as revision 1 and checks in
 * revision 2 through a facade session. It then exports by revision, exports all projects, and
 * makes a metadata copy that it imports again as a second project. After that it toggles
 * commissioning, unlocks, rolls back and removes the project, checking each result through the
 * facade rather than only the printed output. The second test covers the three display styles and
 * the -l switch.
 */
using System.IO;
using System.Linq;
using Siemens.Automation.Multiuser.Communication;
using Siemens.Automation.Multiuser.Powertools.Exceptions;
using Xunit;

namespace Siemens.Automation.Tests.Powertools
{
    public class ProjectTests : IClassFixture<PowertoolsServer>
    {
        private readonly PowertoolsServer m_Server;

        public ProjectTests(PowertoolsServer server)
        {
            m_Server = server;
        }

        [Fact]
        public void ImportShowExportCommissioningUnlockRollbackAndRemove()
        {
            var url = m_Server.Url;
            var source = PowertoolsServer.NewProjectFolder("Line", "first");
            var name = Path.GetFileName(source);
            var target = TestPlaces.NewFolder("mupt-export-");
            try
            {
                // import: the folder's name is the project's name
                Assert.Equal((int)ErrorCode.OK, Mupt.Run(out var output, "project", "import", "-s", url, "-t", source));
                Assert.Contains("The project has been imported to the server.", output);
                // Importing the same folder again fails, because the folder's name, and so the
                // project's name, is already taken.
                Assert.Equal((int)ErrorCode.ProjectAlreadyExists, Mupt.Run(out output, "project", "import", "-s", url, "-t", source));

                // a second revision, checked in through a session
                var project = new ProjectAddress(name, m_Server.Address);
                // A facade session is needed because only a session can hold the project lock that
                // CheckIn takes before it uploads.
                var session = m_Server.Facade.CreateWorkspace(project, new WorkspaceInitData("pc-alice", "/home/alice/" + name));
                File.WriteAllText(Path.Combine(source, "Program blocks", "Main.txt"), "second");
                m_Server.CheckIn(session, source, "second check-in");

                // show, and show -v
                Assert.Equal((int)ErrorCode.OK, Mupt.Run(out output, "project", "show", "-s", url));
                Assert.Contains(name, output);
                Assert.Contains("Initial Upload", output);
                Assert.Equal((int)ErrorCode.OK, Mupt.Run(out output, "project", "show", "-s", url, "-p", name, "-v"));
                // The -v listing shows revision numbers: 1 from the import and 2 from the
                // check-in.
                Assert.Contains("1,2", output);

                // export: the last revision, a revision, every project, and -m (the form import takes back)
                Assert.Equal((int)ErrorCode.OK, Mupt.Run(out output, "project", "export", "-s", url, "-p", name, "-t", Path.Combine(target, "last")));
                Assert.Equal("second", File.ReadAllText(Path.Combine(target, "last", name, "Program blocks", "Main.txt")));
                Assert.True(File.Exists(Path.Combine(target, "last", name, name + ".ap15")), output);
                Assert.True(File.Exists(Path.Combine(target, "last", name + ".Info")), output);

                // Revision 1 still holds the import's content, first; revision 9 does not exist,
                // so that export ends with InvalidArgument.
                Assert.Equal((int)ErrorCode.OK, Mupt.Run(out output, "project", "export", "-s", url, "-p", name, "-t", Path.Combine(target, "rev1"), "-v", "1"));
                Assert.Equal("first", File.ReadAllText(Path.Combine(target, "rev1", name, "Program blocks", "Main.txt")));
                Assert.Equal((int)ErrorCode.InvalidArgument, Mupt.Run(out output, "project", "export", "-s", url, "-p", name, "-t", Path.Combine(target, "rev9"), "-v", "9"));

                // Without -p every project on this class's server is exported, each into its own
                // subfolder named after it.
                Assert.Equal((int)ErrorCode.OK, Mupt.Run(out output, "project", "export", "-s", url, "-t", Path.Combine(target, "all")));
                Assert.Equal("second", File.ReadAllText(Path.Combine(target, "all", name, "Program blocks", "Main.txt")));
                // a revision that a project lacks fails before the existing export is cleared
                Assert.Equal((int)ErrorCode.InvalidArgument, Mupt.Run(out output, "project", "export", "-s", url, "-t", Path.Combine(target, "all"), "-v", "9", "-f"));
                Assert.Equal("second", File.ReadAllText(Path.Combine(target, "all", name, "Program blocks", "Main.txt")));
                Assert.True(File.Exists(Path.Combine(target, "all", name + ".Info")), output);

                // The -m export is the form that import accepts. The folder is moved to a new name
                // because import takes the project's name from the folder, giving a second project
                // instead of ProjectAlreadyExists.
                Assert.Equal((int)ErrorCode.OK, Mupt.Run(out output, "project", "export", "-s", url, "-p", name, "-t", Path.Combine(target, "complete"), "-m"));
                var copy = Path.Combine(target, "copies", name + "-copy");
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                Directory.Move(Path.Combine(target, "complete", name), copy);
                // without its database the export is refused before a project is made
                File.Move(Path.Combine(copy, "Database.zip"), Path.Combine(target, "Database.zip"));
                // GetProjects is queried directly to show that the failed import left no half-made
                // project behind.
                Assert.Equal((int)ErrorCode.ProjectFileNotFound, Mupt.Run(out output, "project", "import", "-s", url, "-t", copy));
                Assert.DoesNotContain(name + "-copy", m_Server.Facade.GetProjects(m_Server.Address));
                File.Move(Path.Combine(target, "Database.zip"), Path.Combine(copy, "Database.zip"));
                Assert.Equal((int)ErrorCode.OK, Mupt.Run(out output, "project", "import", "-s", url, "-t", copy));
                // the copy has the revisions and the history of the project
                Assert.Equal((int)ErrorCode.OK, Mupt.Run(out output, "checkin", "show", "-s", url, "-p", name + "-copy"));
                Assert.Contains("Initial Upload", output);
                Assert.Contains("second check-in", output);
                Assert.Equal((int)ErrorCode.OK, Mupt.Run(out output, "project", "export", "-s", url, "-p", name + "-copy", "-t", Path.Combine(target, "copy-rev1"), "-v", "1"));
                Assert.Equal("first", File.ReadAllText(Path.Combine(target, "copy-rev1", name + "-copy", "Program blocks", "Main.txt")));

                // commissioning
                Assert.Equal((int)ErrorCode.OK, Mupt.Run(out output, "project", "commissioning", "-s", url, "-p", name, "-m", "enabled"));
                // The setting is checked in the project's info JSON on the server, not in mupt's
                // output.
                Assert.Contains("\"enableCommissioning\":true", m_Server.Facade.GetProjectInfo(project));

                // unlock: declined at the prompt (any key but Y), then forced
                Assert.True(m_Server.Facade.TryAcquireProjectLock(session));
                Mupt.Run(out output, "project", "unlock", "-s", url, "-p", name);
                Assert.Contains("The operation has been cancelled.", output);
                Assert.Equal(session.WorkspaceId, m_Server.Facade.GetProjectState(project).ProjectLockOwner);
                Assert.Equal((int)ErrorCode.OK, Mupt.Run(out output, "project", "unlock", "-s", url, "-p", name, "-f"));
                Assert.Contains("has been released", output);
                // An owner of -1 is what the facade reports once no session holds the lock.
                Assert.Equal(-1, m_Server.Facade.GetProjectState(project).ProjectLockOwner);

                // rollback to revision 1: a new revision with the first content
                Assert.Equal((int)ErrorCode.NotConfirmed, Mupt.Run(out output, "project", "rollback", "-s", url, "-p", name, "-v", "1"));
                Assert.Equal((int)ErrorCode.OK, Mupt.Run(out output, "project", "rollback", "-s", url, "-p", name, "-v", "1", "-f"));
                Assert.Contains("has been rolled back to revision 1", output);
                // Rollback adds a revision instead of deleting any: 1 import, 2 check-in, 3
                // rollback; the export of the last revision then reads first.
                Assert.Equal(3, m_Server.Facade.GetRevisionInfos(project).Max(r => r.Number));
                Assert.Equal((int)ErrorCode.OK, Mupt.Run(out output, "project", "export", "-s", url, "-p", name, "-t", Path.Combine(target, "rolledback")));
                Assert.Equal("first", File.ReadAllText(Path.Combine(target, "rolledback", name, "Program blocks", "Main.txt")));

                // remove: declined, forced, and a project that is gone
                Assert.Equal((int)ErrorCode.NotConfirmed, Mupt.Run(out output, "project", "remove", "-s", url, "-p", name));
                Assert.Equal((int)ErrorCode.OK, Mupt.Run(out output, "project", "remove", "-s", url, "-p", name, "-f"));
                Assert.DoesNotContain(name, m_Server.Facade.GetProjects(m_Server.Address));
                // Removing a project that is already gone with -f still exits OK, reporting that
                // it does not exist, while show -v on it ends with ProjectNotFound.
                Assert.Equal((int)ErrorCode.OK, Mupt.Run(out output, "project", "remove", "-s", url, "-p", name, "-f"));
                Assert.Contains("does not exist", output);
                Assert.Equal((int)ErrorCode.ProjectNotFound, Mupt.Run(out output, "project", "show", "-s", url, "-p", name, "-v"));
            }
            finally
            {
                // Both temp trees are deleted even when an assert fails; the server-side projects
                // stay on the shared fixture.
                TestPlaces.TryDelete(Path.GetDirectoryName(source));
                TestPlaces.TryDelete(target);
            }
        }

        [Fact]
        public void DisplayStylesAndPaging()
        {
            var url = m_Server.Url;
            var source = PowertoolsServer.NewProjectFolder("Styles", "content");
            var name = Path.GetFileName(source);
            try
            {
                Assert.Equal((int)ErrorCode.OK, Mupt.Run(out var output, "project", "import", "-s", url, "-t", source));

                // cascade (the default): one "name: value" line per field
                Mupt.Run(out output, "project", "show", "-s", url);
                // The name is a prefix plus six hex digits, so it holds no regex metacharacters;
                // the optional carriage return lets the line end match on both line-ending styles.
                Assert.Matches(@"(?m)^Name +:\t" + name + "\r?$", output);

                // short: one header line and one line per project, fields separated by semicolons
                Mupt.Run(out output, "project", "show", "-s", url, "-d", "short");
                // The short style's header starts with these columns, and each project row starts
                // with its name followed by a semicolon.
                Assert.Matches(@"(?m)^Name;Created By;Created;", output);
                Assert.Matches(@"(?m)^" + name + ";", output);

                // tab: a table between lines of underscores
                Mupt.Run(out output, "project", "show", "-s", url, "-d", "tab");
                // A run of at least twenty underscores at a line start marks the tab style's rule
                // lines.
                Assert.Matches(@"(?m)^_{20,}", output);
                Assert.Contains("Created By", output);
                Assert.Matches(@"(?m)^ *" + name + " ", output);

                // -l: output that goes to a file or pipe is printed at once, without page prompts
                Assert.Equal((int)ErrorCode.OK, Mupt.Run(out output, "project", "show", "-s", url, "-d", "tab", "-l"));
                Assert.Contains(name, output);
                Assert.DoesNotContain("Press any key", output);
            }
            finally
            {
                TestPlaces.TryDelete(Path.GetDirectoryName(source));
            }
        }
    }
}

/*
 * Runs the mupt command line in-process against a repository server to test the checkin show and
 * alert commands. xUnit builds one PowertoolsServer per test class and passes it to each test
 * through the constructor, so a project or alert change made by one test stays visible to the
 * other. The check-in test imports a project (revision 1, workspace 0), checks a change in through
 * a facade session (revision 2), and then reads the history filtered in several ways.
 */
using System.IO;
using Siemens.Automation.Multiuser.Communication;
using Siemens.Automation.Multiuser.Powertools.Exceptions;
using Xunit;

namespace Siemens.Automation.Tests.Powertools
{
    public class CheckinAndAlertTests : IClassFixture<PowertoolsServer>
    {
        private readonly PowertoolsServer m_Server;

        public CheckinAndAlertTests(PowertoolsServer server)
        {
            m_Server = server;
        }

        [Fact]
        public void CheckinShowWithAndWithoutASession()
        {
            var url = m_Server.Url;
            var source = PowertoolsServer.NewProjectFolder("History", "first");
            var name = Path.GetFileName(source);
            try
            {
                Assert.Equal((int)ErrorCode.OK, Mupt.Run(out var output, "project", "import", "-s", url, "-t", source));
                var session = m_Server.Facade.CreateWorkspace(new ProjectAddress(name, m_Server.Address), new WorkspaceInitData("pc-alice", "/home/alice/line"));
                // Changes the block's text so that the check-in below uploads a folder that
                // differs from revision 1.
                File.WriteAllText(Path.Combine(source, "Program blocks", "Main.txt"), "second");
                m_Server.CheckIn(session, source, "Block Main changed");

                Assert.Equal((int)ErrorCode.OK, Mupt.Run(out output, "checkin", "show", "-s", url, "-p", name, "-d", "short"));
                Assert.Matches(@"(?m)^Workspace +Id;Revision;User +Name;Date +Time;Comment", output);
                Assert.Matches(@"(?m)^0;1;[^;]*;[^;]*;Initial Upload", output);
                // The user column reads tester because PowertoolsServer.CheckIn writes that
                // userName into the JSON comment of each upload it makes.
                Assert.Matches(@"(?m)^" + session.WorkspaceId + ";2;tester;[^;]*;Block Main changed", output);

                // Filtering with -i keeps only this session's check-ins, so the initial upload,
                // which belongs to workspace 0, drops out.
                Assert.Equal((int)ErrorCode.OK, Mupt.Run(out output, "checkin", "show", "-s", url, "-p", name, "-i", session.WorkspaceId.ToString()));
                Assert.Contains("Block Main changed", output);
                Assert.DoesNotContain("Initial Upload", output);

                // An id that has no check-ins is not an error: the exit code is still OK and only
                // a message is printed.
                Assert.Equal((int)ErrorCode.OK, Mupt.Run(out output, "checkin", "show", "-s", url, "-p", name, "-i", "9"));
                Assert.Contains("There are no check-ins of the session 9", output);
                Assert.Equal((int)ErrorCode.ProjectNotFound, Mupt.Run(out output, "checkin", "show", "-s", url, "-p", name + "-missing"));
            }
            finally
            {
                // NewProjectFolder nests the project inside its own temp folder, so deleting the
                // parent removes both.
                TestPlaces.TryDelete(Path.GetDirectoryName(source));
            }
        }

        [Fact]
        public void AlertShowAndRemove()
        {
            var url = m_Server.Url;
            Assert.Equal((int)ErrorCode.OK, Mupt.Run(out var output, "alert", "show", "-s", url));
            Assert.Contains("Disk space for repository is critically low.", output);

            // Removing an alert that is already gone still exits with OK; only the message
            // changes, as the second call shows.
            Assert.Equal((int)ErrorCode.OK, Mupt.Run(out output, "alert", "remove", "-s", url, "-a", "DiskFull"));
            Assert.Contains("The alert DiskFull has been deleted.", output);
            Assert.Equal((int)ErrorCode.OK, Mupt.Run(out output, "alert", "remove", "-s", url, "-a", "DiskFull"));
            Assert.Contains("There is no alert named DiskFull.", output);
            Mupt.Run(out output, "alert", "show", "-s", url);
            Assert.DoesNotContain("critically low", output);
        }
    }
}

/*
 * Runs the mupt user commands in-process against the class's shared server, first for roles on the
 * whole server and then for roles on one project. After each command, the role is read back
 * through the facade, by server address or by project address. A role change for a user who
 * already has a role needs confirmation, so each change is tried once without -f and once with it.
 * The server-level test removes its users at the end.
 */
using System.IO;
using Siemens.Automation.Multiuser.Communication;
using Siemens.Automation.Multiuser.Powertools.Exceptions;
using Xunit;

namespace Siemens.Automation.Tests.Powertools
{
    /// <summary>
    /// Users are this machine's accounts (the identity stand-in reads /etc/passwd): daemon and
    /// games exist on Debian.
    /// </summary>
    public class UserTests : IClassFixture<PowertoolsServer>
    {
        private readonly PowertoolsServer m_Server;

        public UserTests(PowertoolsServer server)
        {
            m_Server = server;
        }

        [Fact]
        public void ShowAddAndRemoveOnTheServer()
        {
            var url = m_Server.Url;
            // Users are given comma-separated, and the lowercase role name is reported as
            // Contributor.
            Assert.Equal((int)ErrorCode.OK, Mupt.Run(out var output, "user", "add", "-s", url, "-u", "daemon,games", "-r", "contributor"));
            Assert.Contains("The users daemon, games have the role Contributor.", output);
            Assert.Equal((int)ErrorCode.OK, Mupt.Run(out output, "user", "show", "-s", url, "-d", "short"));
            Assert.Contains("daemon;Contributor", output);
            Assert.Contains("games;Contributor", output);

            // A user who has another role: the prompt (declined here), then -f.
            Assert.Equal((int)ErrorCode.NotConfirmed, Mupt.Run(out output, "user", "add", "-s", url, "-u", "daemon", "-r", "Member"));
            Assert.Contains("The user has the role Contributor already and gets the role Member instead.", output);
            Assert.Equal("Contributor", m_Server.Facade.GetRoleForUser("daemon", m_Server.Address));
            Assert.Equal((int)ErrorCode.OK, Mupt.Run(out output, "user", "add", "-s", url, "-u", "daemon", "-r", "Member", "-f"));
            Assert.Equal("Member", m_Server.Facade.GetRoleForUser("daemon", m_Server.Address));

            // Chief is not a role, so that call ends with InvalidArgument; a random account name
            // that does not exist ends with UnknownUser.
            Assert.Equal((int)ErrorCode.InvalidArgument, Mupt.Run(out output, "user", "add", "-s", url, "-u", "daemon", "-r", "Chief"));
            Assert.Equal((int)ErrorCode.UnknownUser, Mupt.Run(out output, "user", "add", "-s", url, "-u", "nobody-here-" + System.Guid.NewGuid().ToString("N").Substring(0, 6), "-r", "Manager"));

            // Removal also needs -f; the short listing afterwards has no rows for either user.
            Assert.Equal((int)ErrorCode.NotConfirmed, Mupt.Run(out output, "user", "remove", "-s", url, "-u", "daemon,games"));
            Assert.Equal((int)ErrorCode.OK, Mupt.Run(out output, "user", "remove", "-s", url, "-u", "daemon,games", "-f"));
            Mupt.Run(out output, "user", "show", "-s", url, "-d", "short");
            Assert.DoesNotContain("daemon;", output);
            Assert.DoesNotContain("games;", output);
        }

        [Fact]
        public void ShowAddAndRemoveOnAProject()
        {
            var url = m_Server.Url;
            var source = PowertoolsServer.NewProjectFolder("Users", "content");
            var name = Path.GetFileName(source);
            try
            {
                Assert.Equal((int)ErrorCode.OK, Mupt.Run(out var output, "project", "import", "-s", url, "-t", source));
                var project = new ProjectAddress(name, m_Server.Address);

                // With -p the role applies to the project, so it is read back through the
                // project's address rather than the server's.
                Assert.Equal((int)ErrorCode.OK, Mupt.Run(out output, "user", "add", "-s", url, "-p", name, "-u", "games", "-r", "Contributor"));
                Assert.Equal("Contributor", m_Server.Facade.GetRoleForUser("games", project));
                Assert.Equal((int)ErrorCode.OK, Mupt.Run(out output, "user", "show", "-s", url, "-p", name, "-d", "short"));
                Assert.Contains("games;Contributor", output);

                // Changing a project role needs confirmation just as on the server.
                Assert.Equal((int)ErrorCode.NotConfirmed, Mupt.Run(out output, "user", "add", "-s", url, "-p", name, "-u", "games", "-r", "Member"));
                Assert.Equal((int)ErrorCode.OK, Mupt.Run(out output, "user", "add", "-s", url, "-p", name, "-u", "games", "-r", "Member", "-f"));
                Assert.Equal("Member", m_Server.Facade.GetRoleForUser("games", project));

                Assert.Equal((int)ErrorCode.OK, Mupt.Run(out output, "user", "remove", "-s", url, "-p", name, "-u", "games", "-f"));
                Mupt.Run(out output, "user", "show", "-s", url, "-p", name, "-d", "short");
                Assert.DoesNotContain("games;", output);
                // A project that does not exist ends with ProjectNotFound.
                Assert.Equal((int)ErrorCode.ProjectNotFound, Mupt.Run(out output, "user", "show", "-s", url, "-p", name + "-missing"));
            }
            finally
            {
                // Deletes the project's source tree even when an assert fails; the imported
                // project stays on the shared server.
                TestPlaces.TryDelete(Path.GetDirectoryName(source));
            }
        }
    }
}

/*
 * Runs custom data, chat, alert and role calls through the shared server fixture's facade, against
 * the repository server and against fresh projects. The first test adds custom data for three
 * object ids, reads it back singly, by list and by paging from zero, removes two entries and then
 * reads chat messages back for one user. The second acknowledges a server alert and a project
 * alert written as a file into the project's folder. It then gives a user a role and takes it
 * away, first on the server and then on a project. Each test asks the fixture for a new project,
 * so project data from other tests does not show up.
 */
using System;
using System.IO;
using System.Linq;
using Siemens.Automation.Multiuser.Communication;
using Xunit;

namespace Siemens.Automation.Tests.Client
{
    [Collection(ClientCollection.Name)]
    public class CustomdataChatAlertRoleTests
    {
        /// <summary>
        /// Supplied by the collection fixture, so every client test talks to the same repository
        /// server.
        /// </summary>
        private readonly RepositoryServerHost m_Server;

        public CustomdataChatAlertRoleTests(RepositoryServerHost server)
        {
            m_Server = server;
        }

        [Fact]
        public void CustomdataIsAddedReadPagedAndRemovedAndChatMessagesArrive()
        {
            var facade = m_Server.Facade;
            var project = m_Server.NewProject();
            var one = Guid.NewGuid();
            var two = Guid.NewGuid();
            var three = Guid.NewGuid();

            facade.AddCustomdata(project, new CustomdataInfo(one, "first"));
            // The list overload adds the two remaining records in one call.
            facade.AddCustomdata(project, new[] { new CustomdataInfo(two, "second"), new CustomdataInfo(three, "third") });

            Assert.Equal("first", facade.GetCustomdata(project, one).Single().Customdata);
            // The order of the returned records is not fixed, so the values are sorted before
            // comparing.
            Assert.Equal(new[] { "second", "third" }, facade.GetCustomdata(project, new[] { two, three }).Select(x => x.Customdata).OrderBy(x => x));
            // Paging from 0 on a new project returns all three records; Succeeded must be true
            // before the records are read.
            var all = facade.GetNextCustomdata(project, 0);
            Assert.True(all.Succeeded);
            Assert.Equal(new[] { one, two, three }.OrderBy(x => x), all.Records.Select(x => x.Guid).OrderBy(x => x));

            facade.RemoveCustomdata(project, one);
            // The records read back for two go to the overload that removes by record instead of
            // by id.
            facade.RemoveCustomdata(project, facade.GetCustomdata(project, two));
            // The server answers for an object without custom data with an empty placeholder.
            Assert.All(facade.GetCustomdata(project, one), x => Assert.Equal(string.Empty, x.Customdata));
            Assert.All(facade.GetCustomdata(project, two), x => Assert.Equal(string.Empty, x.Customdata));
            // Removing one and two leaves three untouched.
            Assert.Equal("third", facade.GetCustomdata(project, three).Single().Customdata);

            // A message with no recipient and a message addressed to the first sender both reach
            // that user's ChatGet.
            var id = facade.ChatPut(new ChatMessage("alice", null, "hello"), project);
            facade.ChatPut(new ChatMessage("bob", "alice", "hi alice"), project);
            var messages = facade.ChatGet(0, "alice", project);
            Assert.Contains(messages, x => x.Id == id && x.FromUser == "alice" && x.Text == "hello");
            Assert.Contains(messages, x => x.FromUser == "bob" && x.Text == "hi alice");
            // The first argument acts as an exclusive lower bound: asking from the largest id seen
            // leaves out the first message.
            Assert.DoesNotContain(facade.ChatGet(messages.Max(x => x.Id), "alice", project), x => x.Id == id);
        }

        [Fact]
        public void AlertsAreListedAndAcknowledgedAndRolesGivenAndTaken()
        {
            var facade = m_Server.Facade;
            var server = m_Server.Address;

            // The server read its alert left from an earlier run when it started.
            Assert.Equal("Disk space for repository is critically low.", facade.GetAlerts(server)["DiskFull"]);
            // Acknowledging returns true, and the key is gone from later GetAlerts results.
            Assert.True(facade.AcknowledgeAlert("DiskFull", server));
            Assert.False(facade.GetAlerts(server).ContainsKey("DiskFull"));

            // A project server reads its project's alerts when it starts.
            var project = m_Server.NewProject();
            // Project alerts live in an alerts folder under the repository's proj folder and the
            // project's name.
            var alerts = Path.Combine(m_Server.Repository, "proj", project.Name, "alerts");
            Directory.CreateDirectory(alerts);
            // The key is the file name without .alert and the value is the file's text, as the
            // check on "Check" shows.
            File.WriteAllText(Path.Combine(alerts, "Check.alert"), "Check the project.");
            Assert.True(facade.CanGetOrAcknowledgeAlerts(project));
            Assert.Equal("Check the project.", facade.GetAlerts(project)["Check"]);
            Assert.True(facade.AcknowledgeAlert("Check", project));
            // Once its only alert is acknowledged, the project reports none.
            Assert.Empty(facade.GetAlerts(project));

            // The server offers exactly these three roles; sorting makes their order irrelevant.
            Assert.Equal(new[] { "Contributor", "Manager", "Member" }, facade.GetRoles(server).OrderBy(x => x));
            facade.AddUsersToRoles(new[] { "nobody" }, "Contributor", server);
            Assert.Equal("Contributor", facade.GetRoleForUser("nobody", server));
            Assert.Contains("nobody", facade.GetUsersInRole("Contributor", server));
            // A name the server does not know is refused rather than created.
            Assert.Throws<UnknownUserException>(() => facade.AddUsersToRoles(new[] { "no-such-user-4711" }, "Member", server));
            facade.RemoveUsers(new[] { "nobody" }, server);
            // After RemoveUsers the role may come back as null or empty; both count as no role.
            Assert.True(string.IsNullOrEmpty(facade.GetRoleForUser("nobody", server)));

            // The repository restarts its project servers when the server's roles change; the
            // facade reaches the project's new server.
            Assert.Equal(new[] { "Contributor", "Manager", "Member" }, facade.GetRoles(project).OrderBy(x => x));
            facade.AddUsersToRoles(new[] { "nobody" }, "Contributor", project);
            Assert.Equal("Contributor", facade.GetRoleForUser("nobody", project));
            Assert.Contains("nobody", facade.GetUsersInRole("Contributor", project));
            // The user already holds Contributor on the project, so asking for Member here fails.
            Assert.Throws<UserInvalidRoleException>(() => facade.AddUsersToRoles(new[] { "nobody" }, "Member", project));
            // Project roles step down one at a time; RemoveUsers takes them all.
            facade.RemoveUsers(new[] { "nobody" }, project);
            Assert.True(string.IsNullOrEmpty(facade.GetRoleForUser("nobody", project)));
        }
    }
}

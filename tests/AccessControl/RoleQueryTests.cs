using System.Linq;
using System.ServiceModel;
using Siemens.Automation.Multiuser.AccessControl.ServiceContract;
using Xunit;
using static Siemens.Automation.Tests.AccessControl.Accounts;

namespace Siemens.Automation.Tests.AccessControl
{
    /// <summary>
    /// Jobs 2 and 3: the roles of a user, a project user and groups, all roles, and the users and
    /// groups in a role at server and at project level, asked through a client of the contract.
    /// </summary>
    public class RoleQueryTests
    {
        private const string Project = "P1";

        [Fact]
        public void Roles_of_users_project_users_and_groups()
        {
            var users = Users(3);
            using (var server = new AccessControlServerProcess())
            {
                var client = server.Open();
                client.AddUsersToRole(new[] { User(users[0]) }, "Manager");
                client.AddUsersToRole(new[] { User(users[1]), Group("Administrators") }, "Member");
                client.AddProjectUsersToRole(Project, new[] { User(users[1]) }, "Contributor");
                client.AddProjectUsersToRole(Project, new[] { Group("Administrators") }, "Manager");

                Assert.Equal(new[] { "Manager" }, client.GetRolesForUser(users[0]));
                Assert.Empty(client.GetRolesForUser(users[2]));
                // Project roles are those given in the project only.
                Assert.Equal(new[] { "Contributor" }, client.GetRolesForProjectUser(Project, users[1]));
                Assert.Empty(client.GetRolesForProjectUser(Project, users[0]));
                Assert.Empty(client.GetRolesForProjectUser("P2", users[1]));
                Assert.Equal(new[] { "Member" }, client.GetRolesForGroupIds(new[] { AdministratorsSid, "S-1-22-2-12345" }));
                Assert.Equal(new[] { "Manager" }, client.GetProjectRolesForGroupIds(new[] { AdministratorsSid }, Project));
                Assert.Equal(new[] { "Manager", "Contributor", "Member" }, client.GetAllRoles());

                // Argument checks reach the client as the contract's fault.
                var fault = Assert.Throws<FaultException<InvalidAccessControlArgumentFault>>(() => client.GetRolesForProjectUser("", users[0]));
                Assert.Equal("System.ArgumentNullException", fault.Detail.ExceptionType);
            }
        }

        [Fact]
        public void Users_and_groups_in_a_role_at_server_and_project_level()
        {
            var users = Users(3);
            using (var server = new AccessControlServerProcess())
            {
                var client = server.Open();
                client.AddUsersToRole(new[] { User(users[0]), User(users[1]), Group("Administrators") }, "Contributor");
                client.AddProjectUsersToRole(Project, new[] { User(users[2]) }, "Contributor");
                client.AddProjectUsersToRole(Project, new[] { User(users[1]) }, "Member");

                Assert.Equal(new[] { users[0], users[1], Administrators }.OrderBy(x => x), client.GetUsersInRole("Contributor").OrderBy(x => x));
                Assert.Empty(client.GetUsersInRole("Manager"));
                // At project level: the server's users in the role, unless the project gives them a
                // role of their own, and the project's users in the role.
                Assert.Equal(new[] { users[0], Administrators, users[2] }.OrderBy(x => x), client.GetProjectUsersInRole(Project, "Contributor").OrderBy(x => x));
                Assert.Equal(new[] { users[1] }, client.GetProjectUsersInRole(Project, "Member"));

                var serverGroup = Assert.Single(client.GetGroupsAtServer());
                Assert.Equal(Administrators, serverGroup.GroupName);
                Assert.Equal(2, serverGroup.RoleId);
                Assert.Empty(client.GetGroupsAtProject());
                client.AddProjectUsersToRole(Project, new[] { Group("Administrators") }, "Manager");
                var projectGroup = Assert.Single(client.GetGroupsAtProject());
                Assert.Equal(Administrators, projectGroup.GroupName);
                Assert.Equal(3, projectGroup.RoleId);
            }
        }
    }
}

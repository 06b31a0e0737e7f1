using System.Security.Principal;
using Siemens.Automation.Multiuser.AccessControl.Facade;
using Siemens.Automation.Multiuser.AccessControl.Security;
using Xunit;
using static Siemens.Automation.Tests.AccessControl.Accounts;

namespace Siemens.Automation.Tests.AccessControl
{
    /// <summary>
    /// The role resolver the repository and project servers bind resolves a caller's
    /// identity through the access-control server: the higher of its server and project role, and
    /// the highest role of its groups where it has none of its own. The caller is root, which the
    /// identity stand-in puts into the Administrators group.
    /// </summary>
    public class RoleResolverWorkFlowTests
    {
        private const string Project = "P1";

        [Fact]
        public void Higher_of_server_and_project_role_with_groups_as_fallback()
        {
            using (var server = new AccessControlServerProcess())
            {
                IRoleResolverWorkFlow resolver = new RoleResolverWorkFlow(new AccessControlCommunicationFacade(null));
                var root = new WindowsIdentity("root");
                string role;

                Assert.False(resolver.TryGetProjectRoleForEntity(server.Address, root, Project, out role));

                // No role of its own: its groups' roles. (The client channel is made only now:
                // Mono's client connects it when it is made, and the server reads one connection's
                // preamble at a time.)
                var client = server.Open();
                client.AddUsersToRole(new[] { Group("Administrators") }, "Member");
                Assert.True(resolver.TryGetRoleForEntity(server.Address, root, out role));
                Assert.Equal("Member", role);
                client.AddProjectUsersToRole(Project, new[] { Group("Administrators") }, "Contributor");
                Assert.True(resolver.TryGetProjectRoleForEntity(server.Address, root, Project, out role));
                Assert.Equal("Contributor", role);

                // Its own roles win over its groups'; the higher of server and project counts.
                client.AddUsersToRole(new[] { User("root") }, "Manager");
                client.AddProjectUsersToRole(Project, new[] { User("root") }, "Member");
                Assert.True(resolver.TryGetProjectRoleForEntity(server.Address, root, Project, out role));
                Assert.Equal("Manager", role);
                client.RemoveUsersFromRole(new[] { User("root") }, "Manager");
                client.AddUsersToRole(new[] { User("root") }, "Member");
                client.RemoveProjectUsersFromRole(Project, new[] { User("root") }, "Member");
                client.AddProjectUsersToRole(Project, new[] { User("root") }, "Manager");
                Assert.True(resolver.TryGetProjectRoleForEntity(server.Address, root, Project, out role));
                Assert.Equal("Manager", role);
                Assert.True(resolver.TryGetRoleForEntity(server.Address, root, out role));
                Assert.Equal("Member", role);
            }
        }
    }
}

using System.Collections.Generic;
using System.ServiceModel;
using Siemens.Automation.Multiuser.AccessControl.ServiceContract;
using Siemens.Automation.Multiuser.Server.Common;
using Siemens.Automation.Multiuser.Server.Common.UserManagement;
using Siemens.Automation.Multiuser.Server.DataAccess;
using Xunit;
using static Siemens.Automation.Tests.AccessControl.Accounts;

namespace Siemens.Automation.Tests.AccessControl
{
    /// <summary>
    /// Jobs 4 and 5: users are added to and removed from a role at server and at project level;
    /// unknown users, invalid roles, users that already hold the role, the service account and the
    /// Administrators group end in the contract's faults.
    /// </summary>
    public class AddRemoveTests
    {
        private const string Project = "P1";
        private const string UnknownUser = "no-such-user-9f3c";

        [Fact]
        public void Users_are_added_to_a_role_and_bad_requests_fail_with_their_fault()
        {
            var users = Users(2);
            using (var server = new AccessControlServerProcess())
            {
                var client = server.Open();
                client.AddUsersToRole(new[] { User(users[0]) }, "Member");
                client.AddProjectUsersToRole(Project, new[] { User(users[0]) }, "Manager");
                Assert.Equal(new[] { "Member" }, client.GetRolesForUser(users[0]));
                Assert.Equal(new[] { "Manager" }, client.GetRolesForProjectUser(Project, users[0]));

                Assert.Throws<FaultException<UnknownUserFault>>(() => client.AddUsersToRole(new[] { User(UnknownUser) }, "Member"));
                Assert.Throws<FaultException<UnknownUserFault>>(() => client.AddProjectUsersToRole(Project, new[] { User(UnknownUser) }, "Member"));
                // A role the database does not know breaks its constraint; nothing is stored.
                Assert.Throws<FaultException<InvalidTransactionalFault>>(() => client.AddUsersToRole(new[] { User(users[1]) }, "Boss"));
                Assert.Throws<FaultException<InvalidTransactionalFault>>(() => client.AddProjectUsersToRole(Project, new[] { User(users[1]) }, "Boss"));
                Assert.Empty(client.GetRolesForUser(users[1]));
                // A user whose current role is as high as the new one.
                var holder = User(users[1]);
                holder.Role = "Manager";
                Assert.Throws<FaultException<UserRoleFault>>(() => client.AddUsersToRole(new[] { holder }, "Contributor"));
                // A user who already has a server role gets no second one.
                Assert.Throws<FaultException<InvalidTransactionalFault>>(() => client.AddUsersToRole(new[] { User(users[0]) }, "Manager"));
                Assert.Equal(new[] { "Member" }, client.GetRolesForUser(users[0]));
            }
        }

        [Fact]
        public void Users_are_removed_from_a_role_but_not_the_service_account_or_the_administrators()
        {
            var users = Users(2);
            // As the installer seeds it on Windows; the service account is no local account here,
            // so the server finds it among the stored accounts.
            using (var server = new AccessControlServerProcess(access => access.AddUsersToRole(new List<UserEntity>
            {
                new UserEntity("S-1-5-80-1-2-3-4-5", (int)Role.Manager, ProductInfo.ServiceAccountName, (int)UserType.LocalUser),
                new UserEntity(AdministratorsSid, (int)Role.Manager, Administrators, (int)UserType.LocalUserGroup),
            })))
            {
                var client = server.Open();
                client.AddUsersToRole(new[] { User(users[0]) }, "Contributor");
                client.AddProjectUsersToRole(Project, new[] { User(users[0]), Group("Administrators") }, "Contributor");

                // A user without the role in the same request does not stop the others' removal.
                client.RemoveUsersFromRole(new[] { User(users[1]), User(users[0]) }, "Contributor");
                client.RemoveProjectUsersFromRole(Project, new[] { User(users[1]), User(users[0]) }, "Contributor");
                Assert.Empty(client.GetRolesForUser(users[0]));
                Assert.Empty(client.GetRolesForProjectUser(Project, users[0]));

                Assert.Throws<FaultException<RemoveAccessRuleFault>>(() => client.RemoveUsersFromRole(new[] { User(ProductInfo.ServiceAccountName) }, "Manager"));
                Assert.Throws<FaultException<RemoveAccessRuleFault>>(() => client.RemoveUsersFromRole(new[] { Group("Administrators") }, "Manager"));
                Assert.Throws<FaultException<RemoveAccessRuleFault>>(() => client.RemoveProjectUsersFromRole(Project, new[] { Group("Administrators") }, "Contributor"));
                Assert.Equal(new[] { Administrators, ProductInfo.ServiceAccountName }, new SortedSet<string>(client.GetUsersInRole("Manager")));
                Assert.Equal(new[] { "Contributor" }, client.GetProjectRolesForGroupIds(new[] { AdministratorsSid }, Project));

                Assert.Throws<FaultException<UnknownUserFault>>(() => client.RemoveUsersFromRole(new[] { User(UnknownUser) }, "Manager"));
                Assert.Throws<FaultException<UnknownUserFault>>(() => client.RemoveProjectUsersFromRole(Project, new[] { User(UnknownUser) }, "Manager"));
            }
        }
    }
}

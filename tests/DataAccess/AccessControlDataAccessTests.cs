/*
 * Tests the access control data access over a fresh database per test, whose schema and seed data
 * come from the kernel that DatabaseFolder.AccessControl builds. The first test checks the seeded
 * roles, user types and their ids, then adds, queries and removes server users and then project
 * users. The second checks that a failing batch leaves none of its rows behind, and that default
 * users are added only while no Manager exists.
 */
using System.Collections.Generic;
using System.Linq;
using Ninject;
using Siemens.Automation.Multiuser.Server.DataAccess;
using Xunit;

namespace Siemens.Automation.Tests.DataAccess
{
    public class AccessControlDataAccessTests
    {
        /// <summary>
        /// Account SIDs used as user ids; Team is added with user type 2, which the first test
        /// shows is LocalUserGroup, so lookups treat it as a group.
        /// </summary>
        private const string Alice = "S-1-5-21-1000-2000-3000-1001";
        private const string Bob = "S-1-5-21-1000-2000-3000-1002";
        private const string Team = "S-1-5-21-1000-2000-3000-2001";

        [Fact]
        public void RolesAndUserTypesAreSeededAndUsersAddedListedAndRemoved()
        {
            using (var folder = new DatabaseFolder())
            {
                var access = folder.AccessControl().Get<IAccessControlDataAccess>();

                // GetRoleId gives Manager 3, and the entities below show Contributor is 2 and
                // Member 1.
                Assert.Equal(new[] { "Manager", "Contributor", "Member" }, access.GetAllRoles());
                Assert.Equal(new[] { "LocalUser", "DomainUser", "LocalUserGroup", "DomainUserGroup", "DomainController" }, access.GetUserTypes());
                Assert.Equal(3, access.GetRoleId("Manager"));
                Assert.Equal(2, access.GetUserTypeId("LocalUserGroup"));

                // Server users.
                access.AddUsersToRole(new List<UserEntity> { new UserEntity(Alice, 3, "alice", 0), new UserEntity(Team, 1, "team", 2) });
                // UserEntity takes SID, role id, name and user type id; alice with role 3 is
                // listed under Manager by name.
                Assert.Equal(new[] { "alice" }, access.GetUsersInRole("Manager"));
                Assert.Equal("Manager", access.GetRoleForUserId(Alice));
                // Bob has no entry, so the roles found for these ids come from Team alone.
                Assert.Equal(new[] { "Member" }, access.GetRolesForGroupIds(new[] { Team, Bob }));
                var group = access.GetGroupsAtServer().Single();
                Assert.Equal("team", group.GroupName);
                Assert.Equal(1, group.RoleId);
                // Server accounts hold users and groups alike; sorting makes the check independent
                // of storage order.
                Assert.Equal(new[] { Alice, Team }, access.GetServerAccounts().Select(a => a.Sid.Value).OrderBy(s => s));
                access.RemoveUsersFromRole(new List<UserEntity> { new UserEntity(Alice, 3) });
                Assert.Empty(access.GetUsersInRole("Manager"));
                // A user with no role gets an empty string, not null.
                Assert.Equal(string.Empty, access.GetRoleForUserId(Alice));

                // Project users.
                access.AddProjectUsersToRole(new List<UserEntity> { new UserEntity(Bob, 2, "bob", 0, "P1"), new UserEntity(Team, 1, "team", 2, "P1") });
                // The fifth argument is the project id, and roles are kept per project, so P2
                // finds nothing for the same group further down.
                Assert.Equal(new[] { "bob" }, access.GetProjectUsersInRole("P1", "Contributor"));
                Assert.Equal("Contributor", access.GetProjectRoleForUserId(Bob, "P1"));
                Assert.Equal(new[] { "Contributor" }, access.GetProjectRolesForUser("P1", "bob"));
                Assert.Equal(new[] { "Member" }, access.GetProjectRolesForGroupIds(new[] { Team }, "P1"));
                Assert.Empty(access.GetProjectRolesForGroupIds(new[] { Team }, "P2"));
                Assert.Equal("team", access.GetGroupsAtProject().Single().GroupName);
                // Removal gives only SID, role and project, without name or user type.
                access.RemoveProjectUsersFromRole(new List<UserEntity> { new UserEntity(Bob, 2, projectId: "P1") });
                Assert.Empty(access.GetProjectUsersInRole("P1", "Contributor"));
                // After bob is removed, only the group remains as a project account.
                Assert.Equal(new[] { Team }, access.GetProjectAccounts().Select(a => a.Sid.Value));
            }
        }

        [Fact]
        public void BatchesAreAllOrNothing()
        {
            using (var folder = new DatabaseFolder())
            {
                var access = folder.AccessControl().Get<IAccessControlDataAccess>();
                access.AddUsersToRole(new List<UserEntity> { new UserEntity(Alice, 2, "alice", 0) });

                // The same user twice, and a role that does not exist, break constraints; nothing of the batch stays.
                Assert.Throws<DatabaseConstraintException>(() => access.AddUsersToRole(new List<UserEntity> { new UserEntity(Bob, 1, "bob", 0), new UserEntity(Alice, 1, "alice", 0) }));
                Assert.Throws<DatabaseConstraintException>(() => access.AddProjectUsersToRole(new List<UserEntity> { new UserEntity(Bob, 1, "bob", 0, "P1"), new UserEntity(Team, 7, "team", 2, "P1") }));
                Assert.Empty(access.GetUsersInRole("Member"));
                Assert.Empty(access.GetProjectUsersInRole("P1", "Member"));

                // Removing a user from a role it does not hold fails the whole batch.
                Assert.Throws<DatabaseTransactionalException>(() => access.RemoveUsersFromRole(new List<UserEntity> { new UserEntity(Alice, 2), new UserEntity(Bob, 1) }));
                // Alice still holds Contributor, so the valid first removal in the failed batch
                // was undone too.
                Assert.Equal(new[] { "alice" }, access.GetUsersInRole("Contributor"));

                // Default users are added only while no Manager exists.
                access.AddDefaultUsers(new List<UserEntity> { new UserEntity(Bob, 3, "bob", 0) });
                access.AddDefaultUsers(new List<UserEntity> { new UserEntity(Team, 3, "team", 2) });
                Assert.Equal(new[] { "bob" }, access.GetUsersInRole("Manager"));
            }
        }
    }
}

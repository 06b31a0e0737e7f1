using System;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.ServiceModel.Description;
using Ninject.Activation;
using Siemens.Automation.Multiuser.Server.Common.Logging;
using Siemens.Automation.Multiuser.Server.Common.Security;
using Siemens.Automation.Multiuser.Server.Common.Security.Exceptions;
using Siemens.Automation.Multiuser.Server.Common.UserManagement;
using Xunit;

namespace Siemens.Automation.Tests.ServerCommon
{
    /// <summary>
    /// Roles on this machine, through the role provider the repository server uses (028
    /// RepositoryRoleProvider is an AclBasedRoleProvider on the repository folder). The accounts
    /// are local ones every Debian system has: daemon, nobody.
    /// </summary>
    public sealed class RolesTests : IDisposable
    {
        private readonly string m_Repository;

        public RolesTests()
        {
            m_Repository = Path.Combine(Path.GetTempPath(), "RolesTests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(m_Repository);
        }

        public void Dispose()
        {
            Directory.Delete(m_Repository, true);
        }

        [Fact]
        public void UserIsGivenARoleAskedForAndRemoved()
        {
            using (var roles = new AclBasedRoleProvider(m_Repository, NullLog.Instance))
            {
                roles.AddUsersToRoles(new[] { "nobody" }, new[] { Roles.Contributor });

                Assert.Equal(new[] { Roles.Contributor }, roles.GetRolesForUser("nobody"));
                Assert.True(roles.IsUserInRole("nobody", Roles.Member));
                Assert.False(roles.IsUserInRole("nobody", Roles.Manager));
                Assert.Contains("nobody", roles.GetUsersInRole(Roles.Contributor));
                Assert.Throws<UserRoleException>(() => roles.AddUsersToRoles(new[] { "nobody" }, new[] { Roles.Member }));

                roles.RemoveUsersFromRoles(new[] { "nobody" }, new[] { Roles.Member });

                Assert.Empty(roles.GetRolesForUser("nobody"));
                Assert.DoesNotContain("nobody", roles.GetUsersInRole(Roles.Contributor));

                // A user removed from a role above the one they hold keeps their role.
                roles.AddUsersToRoles(new[] { "nobody" }, new[] { Roles.Member });
                roles.RemoveUsersFromRoles(new[] { "nobody" }, new[] { Roles.Manager });
                Assert.Equal(new[] { Roles.Member }, roles.GetRolesForUser("nobody"));
                roles.RemoveUsersFromRoles(new[] { "nobody" }, new[] { Roles.Member });
            }

            // The rules are kept in the repository folder, so a new provider sees them too.
            using (var roles = new AclBasedRoleProvider(m_Repository, NullLog.Instance))
            {
                Assert.Empty(roles.GetRolesForUser("nobody"));
            }
        }

        [Fact]
        public void UnknownUsersAndAdministratorsAreRefused()
        {
            using (var roles = new AclBasedRoleProvider(m_Repository, NullLog.Instance))
            {
                Assert.Throws<UnknownUserException>(() => roles.AddUsersToRoles(new[] { "no-such-user-4711" }, new[] { Roles.Member }));
                Assert.Throws<UnknownUserException>(() => roles.RemoveUsersFromRoles(new[] { "no-such-user-4711" }, new[] { Roles.Member }));
                Assert.Empty(roles.GetRolesForUser("no-such-user-4711"));
                Assert.Throws<RemoveAccessRuleException>(() => roles.RemoveUsersFromRoles(new[] { "Administrators" }, new[] { Roles.Manager }));
            }

            Assert.Throws<UnknownUserException>(() => UserTypeResolver.ResolveUserType("no-such-user-4711"));
        }

        /// <summary>
        /// A role given by hand in the repository's acl.txt, and the account the server runs
        /// under, which is Manager of its repository.
        /// </summary>
        [Fact]
        public void RoleFromTheRepositoryFileAndTheServerAccount()
        {
            File.WriteAllText(Path.Combine(m_Repository, DirectoryAccessRules.FileName), "daemon Manager  # given by hand\nS-1-22-1-4000000 Manager  # an account deleted since\n");
            using (var roles = new AclBasedRoleProvider(m_Repository, NullLog.Instance))
            {
                Assert.Equal(new[] { Roles.Manager }, roles.GetRolesForUser("daemon"));
                Assert.True(roles.IsUserInRole(WindowsIdentity.GetCurrent(), Roles.Manager));

                // A deleted account is found by the name its rules show and loses them; a Manager
                // removed from Manager in the same request steps down to Contributor.
                var deleted = Assert.Single(roles.GetUsersInRole(Roles.Manager), name => name.Contains("S-1-22-1-4000000"));
                roles.RemoveUsersFromRoles(new[] { deleted, "daemon" }, new[] { Roles.Manager });
                Assert.DoesNotContain(deleted, roles.GetUsersInRole(Roles.Manager).Concat(roles.GetUsersInRole(Roles.Contributor)));
                Assert.Equal(new[] { Roles.Contributor }, roles.GetRolesForUser("daemon"));
            }
            Assert.Equal(UserType.LocalUser, UserTypeResolver.ResolveUserType("daemon"));
            Assert.Equal(UserType.LocalUserGroup, UserTypeResolver.ResolveUserType("nogroup"));
        }

        /// <summary>
        /// As the servers bind it: the authorization behavior with AclRolesPolicy over the role
        /// provider. A call then runs with the server account's name and its role.
        /// </summary>
        [Fact]
        public void ServiceCallHasAUserNameAndARole()
        {
            using (var roles = new AclBasedRoleProvider(m_Repository, NullLog.Instance))
            {
                // Built by reflection because the test project does not reference
                // System.IdentityModel, where IAuthorizationPolicy lives.
                object policy = Activator.CreateInstance(typeof(AclRolesPolicy), roles);
                var provider = (IProvider)Activator.CreateInstance(typeof(ServiceAuthorizationBehaviorProvider), policy, NullLog.Instance);
                var authorization = (IServiceBehavior)provider.Create(null);
                int port = TestPlaces.GetFreePort();
                var hostBox = HostingTests.CreateHostBox(port, authorization);
                hostBox.Open();
                try
                {
                    Assert.Equal(WindowsIdentity.GetCurrent().Name + "|True", HostingTests.Call(port, service => service.WhoAmI()));
                }
                finally
                {
                    hostBox.Close();
                }
            }
        }
    }
}

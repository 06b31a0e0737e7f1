using System.IO;
using System.Linq;
using System.Security.Principal;
using System.Text;
using Ninject;
using Siemens.Automation.Multiuser.Server.Common.Security;
using Siemens.Automation.Multiuser.Server.DataAccess;
using Xunit;

namespace Siemens.Automation.Tests.DataAccess
{
    /// <summary>
    /// Accounts here come from the identity stand-in of the server common layer: local users and
    /// groups get the SIDs S-1-22-1-uid / S-1-22-2-gid, "Administrators" is S-1-5-32-544.
    /// </summary>
    public class AccessControlSeedingTests
    {
        private const string Administrators = "S-1-5-32-544";

        [Fact]
        public void InitializersMakeTheServerAccountsManagers()
        {
            using (var folder = new DatabaseFolder())
            {
                // Started locally: the account the server runs under and the Administrators group.
                var local = folder.AccessControl();
                local.Load(new LocalServerAccessControlDataInitializerModule());
                local.Get<LocalServerAccessControlDataInitializer>();
                var access = local.Get<IAccessControlDataAccess>();
                Account current;
                Assert.True(new AccountManager().TryGetAccountFromName(WindowsIdentity.GetCurrent().Name, out current));
                Assert.Equal("Manager", access.GetRoleForUserId(current.Sid.Value));
                Assert.Equal("Manager", access.GetRoleForUserId(Administrators));
                Assert.Equal(new[] { "Manager" }, access.GetRolesForGroupIds(new[] { Administrators }));
            }

            using (var folder = new DatabaseFolder())
            {
                // Installed (the installer resolves it when no ACL backup exists): the service account, if it
                // is known, and the Administrators group; a second run adds nothing.
                var installed = folder.AccessControl();
                installed.Load(new AccessControlDataInitializerModule());
                installed.Get<AccessControlDataInitializer>();
                installed.Get<AccessControlDataInitializer>();
                var access = installed.Get<IAccessControlDataAccess>();
                Assert.Equal("Manager", access.GetRoleForUserId(Administrators));
                Assert.Equal(new[] { "Manager" }, access.GetRolesForGroupIds(new[] { Administrators }));
            }
        }

        [Fact]
        public void AclBackupOfTheRepositoryGivesTheServerUsers()
        {
            using (var folder = new DatabaseFolder())
            {
                var users = File.ReadAllLines("/etc/passwd").Select(l => l.Split(':')).Where(f => f.Length > 3 && f[2] != "0").Take(3).ToArray();
                string Sid(string[] user) => "S-1-22-1-" + user[2];
                // "icacls /save" output: UTF-16, the repository folder first, then its SDDL.
                var backup = Path.Combine(folder.Path, "serverAcl_v1.bak");
                File.WriteAllText(backup,
                    "repository\r\n" +
                    "D:PAI(A;OICI;FA;;;S-1-22-1-0)(A;OICI;0x1301bf;;;" + Sid(users[0]) + ")(A;OICI;0x1200a9;;;" + Sid(users[1]) + ")" +
                    "(A;OICIIO;FA;;;" + Sid(users[2]) + ")(A;OICI;FA;;;" + Sid(users[1]) + ")(D;OICI;WD;;;" + Sid(users[1]) + ")\r\n" +
                    "repository\\sub\r\nD:AI(A;OICIID;FA;;;" + Sid(users[2]) + ")\r\n",
                    new UnicodeEncoding(false, false));
                var kernel = folder.AccessControl();
                var access = kernel.Get<IAccessControlDataAccess>();

                kernel.Get<IAclToDatabaseConverter>().UpgradeAccessControlDatabase(backup, folder.Path);

                Assert.Equal("Manager", access.GetRoleForUserId("S-1-22-1-0"));
                Assert.Equal("Contributor", access.GetRoleForUserId(Sid(users[0])));
                // Full control less a denied right is no longer full control.
                Assert.Equal("Contributor", access.GetRoleForUserId(Sid(users[1])));
                // Rights only inherited by what lies below the folder give no role.
                Assert.Equal(string.Empty, access.GetRoleForUserId(Sid(users[2])));
                Assert.Contains(users[0][0], access.GetUsersInRole("Contributor"));

                File.WriteAllText(backup, "repository\r\nnot a descriptor\r\n", Encoding.Unicode);
                Assert.Throws<AutoUpgradeFailedException>(() => kernel.Get<IAclToDatabaseConverter>().UpgradeAccessControlDatabase(backup, folder.Path));
            }
        }
    }
}

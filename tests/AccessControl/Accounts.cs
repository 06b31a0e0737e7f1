using System.IO;
using System.Linq;
using Siemens.Automation.Multiuser.AccessControl.ServiceContract.DataAccess;
using Siemens.Automation.Multiuser.Server.Common.UserManagement;

namespace Siemens.Automation.Tests.AccessControl
{
    /// <summary>
    /// Accounts of this machine as the identity stand-in of the server common layer sees them:
    /// local users from /etc/passwd (SID S-1-22-1-uid), "Administrators" (BUILTIN\Administrators,
    /// S-1-5-32-544, which holds root).
    /// </summary>
    internal static class Accounts
    {
        public const string Administrators = "BUILTIN\\Administrators";
        public const string AdministratorsSid = "S-1-5-32-544";

        /// <summary>
        /// Local users other than root, in the order of /etc/passwd.
        /// </summary>
        public static string[] Users(int count)
        {
            return File.ReadAllLines("/etc/passwd").Select(l => l.Split(':')).Where(f => f.Length > 3 && f[2] != "0").Select(f => f[0]).Take(count).ToArray();
        }

        public static User User(string name) => new User { UserName = name, UserType = UserType.LocalUser, UserGroups = new UserGroup[0] };

        public static User Group(string name) => new User { UserName = name, UserType = UserType.LocalUserGroup, UserGroups = new UserGroup[0] };
    }
}

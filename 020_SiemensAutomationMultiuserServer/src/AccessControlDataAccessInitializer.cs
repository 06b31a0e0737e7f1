/*
 * Defines UserGroup, the group-name and role-id pair returned by the group listings, and a Ninject
 * IInitializable that seeds default server users at startup. The initializer looks up the current
 * process's Windows account and the "Administrators" group through the account manager. It builds
 * a UserEntity for each lookup that succeeds and passes the list to AddDefaultUsers, which inserts
 * it only when no Manager exists yet.
 */
using System.Collections.Generic;
using System.Security.Principal;
using Ninject;
using Siemens.Automation.Multiuser.Server.Common;
using Siemens.Automation.Multiuser.Server.Common.Security;
using Siemens.Automation.Multiuser.Server.Common.UserManagement;

namespace Siemens.Automation.Multiuser.Server.DataAccess
{
	/// <summary>
	/// Filled by GetGroupsAtServer and GetGroupsAtProject from ServerUser or ProjectUser rows.
	/// </summary>
	public class UserGroup
    {
        public string GroupName { get; set; }
        public int RoleId  { get; set; }
    }

    public class LocalServerAccessControlDataInitializer : IInitializable
    {
        private readonly IAccessControlDataAccess m_AccessControlDataAccess;
        private readonly IAccountManager m_AccountManager;

        public LocalServerAccessControlDataInitializer(IAccessControlDataAccess accessControlDataAccess, IAccountManager accountManager)
        {
            m_AccessControlDataAccess = accessControlDataAccess;
            m_AccountManager = accountManager;
        }

        void IInitializable.Initialize()
        {
            // Ninject calls this after construction, so seeding happens once per created instance.
            this.InitializeDataTables();
        }

        private void InitializeDataTables()
        {
            var defaultUsers = new List<UserEntity>();

            Account defaultUser;
            // If the lookup fails, the current process account is not seeded.
            if (m_AccountManager.TryGetAccountFromName(WindowsIdentity.GetCurrent().Name, out defaultUser))
            {
                var user = new UserEntity(defaultUser.Sid.ToString(), (int)Role.Manager, defaultUser.Name, (int) UserTypeResolver.ResolveUserType(defaultUser.Name), string.Empty, null);
                defaultUsers.Add(user);
            }

            Account administratorsGroup;
            if (m_AccountManager.TryGetAccountFromName("Administrators", out administratorsGroup))
            {
                // Role id 3 and user type id 2 match the seeded Role row Manager and UserType row
                // LocalUserGroup in CreateTablesQuery.
                var anotherUser = new UserEntity(administratorsGroup.Sid.ToString(), 3, administratorsGroup.Name, 2, string.Empty, null);    
                defaultUsers.Add(anotherUser);
            }

            // If both lookups fail, the list is empty, and AddUsersToRole then commits a batch
            // with no inserts.
            m_AccessControlDataAccess.AddDefaultUsers(defaultUsers);
        }
    }
}

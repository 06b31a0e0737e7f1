using System.Collections.Generic;
using Ninject;
using Siemens.Automation.Multiuser.Server.Common;
using Siemens.Automation.Multiuser.Server.Common.Security;
using Siemens.Automation.Multiuser.Server.Common.UserManagement;

namespace Siemens.Automation.Multiuser.Server.DataAccess
{
    /// <summary>
    /// Runs once when Ninject activates the object (the installer resolves it after creating the
    /// access-control database when no ACL backup exists): makes the server's service account
    /// and the local Administrators group server-wide Managers, while no Manager is stored yet.
    /// The installed counterpart of LocalServerAccessControlDataInitializer, which seeds the
    /// account the server runs under when it is started locally.
    /// </summary>
    public class AccessControlDataInitializer : IInitializable
    {
        private readonly IAccessControlDataAccess m_AccessControlDataAccess;
        private readonly IAccountManager m_AccountManager;

        public AccessControlDataInitializer(IAccessControlDataAccess accessControlDataAccess, IAccountManager accountManager)
        {
            m_AccessControlDataAccess = accessControlDataAccess;
            m_AccountManager = accountManager;
        }

        void IInitializable.Initialize()
        {
            var defaultUsers = new List<UserEntity>();

            Account serviceAccount;
            if (m_AccountManager.TryGetAccountFromName(ProductInfo.ServiceAccountName, out serviceAccount))
            {
                defaultUsers.Add(new UserEntity(serviceAccount.Sid.ToString(), (int)Role.Manager, serviceAccount.Name, (int)UserType.LocalUser, string.Empty, null));
            }

            Account administratorsGroup;
            if (m_AccountManager.TryGetAccountFromName("Administrators", out administratorsGroup))
            {
                defaultUsers.Add(new UserEntity(administratorsGroup.Sid.ToString(), (int)Role.Manager, administratorsGroup.Name, (int)UserType.LocalUserGroup, string.Empty, null));
            }

            m_AccessControlDataAccess.AddDefaultUsers(defaultUsers);
        }
    }
}

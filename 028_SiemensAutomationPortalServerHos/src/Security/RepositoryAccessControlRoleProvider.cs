/*
 * Answers role queries and changes for an access control address by delegating to the access
 * control communication facade and a role resolver workflow. Role lookups for a user go through
 * UserRolesWorkFlow, while role membership changes and listings go straight to the facade. Before
 * users are added to a role, their names are resolved into User objects with group data, and each
 * user's first existing server role is attached.
 */
using System.Linq;
using System.Security.Principal;
using Siemens.Automation.Multiuser.AccessControl.Security;
using Siemens.Automation.Multiuser.AccessControl.ServiceContract;
using Siemens.Automation.Multiuser.AccessControl.ServiceContract.DataAccess;
using Siemens.Automation.Multiuser.AccessControl.ServiceContract.Facade;
using Siemens.Automation.Multiuser.Server.Common.Configuration;

namespace Siemens.Automation.Portal.Server.Host.Security
{
    internal class RepositoryAccessControlRoleProvider : AccessControlRoleProvider
    {
        /// <summary>
        /// The facade is passed to the base class and also kept here for the direct calls below.
        /// </summary>
        public RepositoryAccessControlRoleProvider(IAccessControlCommunicationFacade accessControlCommunicationFacade, AccessControlServerSettings accessControlServerSettings, IRoleResolverWorkFlow roleResolverWorkFlow) : 
            base(accessControlCommunicationFacade, accessControlServerSettings)
        {
            m_AccessControlCommunicationFacade = accessControlCommunicationFacade;
            m_RoleResolverWorkFlow = roleResolverWorkFlow;
        }

        protected override bool TryGetRole(AccessControlAddress accessControlAddress, WindowsIdentity identifier, out string roleName)
        {
            return m_RoleResolverWorkFlow.TryGetRoleForEntity(accessControlAddress, identifier, out roleName);
        }

        protected override string[] GetRolesForUser(AccessControlAddress accessControlAddress, string userName)
        {
            // Wraps the name in a User that carries no other data.
            return GetRolesForServerUser(accessControlAddress, new User {UserName = userName}).ToArray();
        }

        protected override void AddUsersToRoles(AccessControlAddress accessControlAddress, string[] userNames, string roleName)
        {
            // Resolves the names into enriched User objects before they are sent to the facade.
            User[] usersWithData = PrepareUsersWithData(userNames, accessControlAddress);
            
            m_AccessControlCommunicationFacade.AddUsersToRole(accessControlAddress, usersWithData, roleName);
        }

        protected override void RemoveUsersFromRoles(AccessControlAddress accessControlAddress, User[] users, string roleName)
        {
            m_AccessControlCommunicationFacade.RemoveUsersFromRole(accessControlAddress, users, roleName);
        }

        protected override string[] GetUsersInRole(AccessControlAddress accessControlAddress, string roleName)
        {
            return m_AccessControlCommunicationFacade.GetUsersInRole(accessControlAddress, roleName);
        }

        private string[] GetRolesForServerUser(AccessControlAddress accessControlAddress, User user)
        {
            return UserRolesWorkFlow.GetRolesForServerUser(accessControlAddress, user).ToArray();
        }

        private User[] PrepareUsersWithData(System.Collections.Generic.IEnumerable<string> userNames, AccessControlAddress accessControlAddress)
        {
            User[] users = GetUsersWithGroupData(userNames, accessControlAddress);

            // Each resolved user is checked separately, so n users cost n role lookups.
            foreach (User user in users)
            {
                string[] roleNames = GetRolesForServerUser(accessControlAddress, user);
                // Only the first role is kept. If the lookup returns two roles, the second is
                // ignored, and with none the user's Role is left as the resolver set it.
                if (roleNames.Any())
                    user.Role = roleNames.First();
            }
            return users;
        }

        private User[] GetUsersWithGroupData(System.Collections.Generic.IEnumerable<string> userNames, AccessControlAddress accessControlAddress)
        {
            // A new resolver is created per call and bound to this address.
            IUsersResolver serverUsersResolver = new ServerUsersResolver(m_AccessControlCommunicationFacade, accessControlAddress);
            // ToArray materializes the results once, so the loop in PrepareUsersWithData changes
            // the same User objects that are returned.
            return serverUsersResolver.Resolve(userNames).ToArray();
        }

        private readonly IAccessControlCommunicationFacade m_AccessControlCommunicationFacade;
        private readonly IRoleResolverWorkFlow m_RoleResolverWorkFlow;
    }
}

/*
 * Lists the roles of a User, server-wide or for a project. Every direct role found under the
 * user's resolved account name is returned as is. When there are none, the roles come from the
 * user's groups and are reduced to one highest role through GroupManager. The project lookup falls
 * back to the whole server lookup when the project gives the user no direct roles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Siemens.Automation.Multiuser.AccessControl.ServiceContract;
using Siemens.Automation.Multiuser.AccessControl.ServiceContract.DataAccess;
using Siemens.Automation.Multiuser.AccessControl.ServiceContract.Facade;
using Siemens.Automation.Multiuser.Server.Common.Security;
using Siemens.Automation.Multiuser.Server.Common.UserManagement;

namespace Siemens.Automation.Multiuser.AccessControl.Security
{
    internal class UserRolesWorkFlow : IUserRolesWorkFlow
    {
        private readonly IAccessControlCommunicationFacade m_AccessControlCommunicationFacade;

        public UserRolesWorkFlow(IAccessControlCommunicationFacade accessControlCommunicationFacade)
        {
            m_AccessControlCommunicationFacade = accessControlCommunicationFacade;
        }

        IEnumerable<string> IUserRolesWorkFlow.GetRolesForServerUser(AccessControlAddress accessControlAddress, User user)
        {
            ThrowExceptionIfUserNull(user);

            var roles = new List<string>();
            // Every facade call uses the Name of the account that AccountManager finds for the
            // given user name, not the raw user name.
            var userAccountName = GetUserAccountName(user.UserName);

            string[] rolesForUser = m_AccessControlCommunicationFacade.GetRolesForUser(accessControlAddress, userAccountName);

            if (rolesForUser.Any())
            {
                // All direct roles are returned, unlike RoleResolverWorkFlow, which keeps only the
                // first.
                return rolesForUser;
            }

            IEnumerable<UserGroup> userGroups = new List<UserGroup>();

            // A null group list means the groups were never loaded, so they are fetched by
            // resolving this one account name. First takes the single user that comes back.
            if (user.UserGroups == null)
            {
                userGroups = ((IUsersResolver)new ServerUsersResolver(m_AccessControlCommunicationFacade, accessControlAddress))
                    .Resolve(new[] { userAccountName }).First().UserGroups;
            }
            else
            {
                userGroups = user.UserGroups;
            }

            // No groups gives an empty list. Otherwise the list holds exactly one role, the
            // highest.
            if (userGroups.Any())
            {
                roles.Add(GetMaxRoleForGroup(userGroups));
            }

            return roles;
        }

        IEnumerable<string> IUserRolesWorkFlow.GetRolesForProjectUser(AccessControlAddress accessControlAddress, string projectName, User user)
        {
            ThrowExceptionIfUserNull(user);

            var userAccountName = GetUserAccountName(user.UserName);

            string[] rolesForUser = m_AccessControlCommunicationFacade.GetRolesForProjectUser(accessControlAddress, projectName, userAccountName);

            if (rolesForUser.Length == 0)
            {
                // The fallback runs the full server lookup, including server group roles. Project
                // group roles are not consulted on this path.
                return ((IUserRolesWorkFlow)this).GetRolesForServerUser(accessControlAddress, user).ToArray();
            }
            return rolesForUser;
        }

        private static void ThrowExceptionIfUserNull(User user)
        {
            if (user == null)
            {
                throw new ArgumentNullException("user");
            }
        }

        private static string GetUserAccountName(string userName)
        {
            Account account;
            new AccountManager().TryGetAccountFromName(userName, out account);
            return account.Name;
        }

        private static string GetMaxRoleForGroup(IEnumerable<UserGroup> userGroups)
        {
            var resultList = userGroups.Select(
                userGroup =>
                {
                    Role matchingRole;
                    // Each group's RoleId is turned into a Role name through its string form, so
                    // GroupManager can compare the groups.
                    RoleParser.TryGetRole(userGroup.RoleId.ToString(), out matchingRole);
                    return matchingRole.ToString();
                });

            return GroupManager.GetMaxRoleForGroup(resultList);
        }
    }
}

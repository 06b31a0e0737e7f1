/*
 * Works out one role string for a Windows identity, either server-wide or for a project. The
 * server lookup asks the facade for the user's direct roles by name and takes the first one. If
 * there is none, it gets the SIDs of the user's groups from AccountManager and takes the highest
 * group role through GroupManager. The project lookup does the same against project roles, then
 * also runs the server lookup and returns the higher of the two. A null or empty string counts as
 * no role, and an identity that AccountManager cannot resolve gets no role.
 */
using System;
using System.Linq;
using System.Security.Principal;
using Siemens.Automation.Multiuser.AccessControl.ServiceContract;
using Siemens.Automation.Multiuser.AccessControl.ServiceContract.Facade;
using Siemens.Automation.Multiuser.Server.Common.Security;
using Siemens.Automation.Multiuser.Server.Common.UserManagement;

namespace Siemens.Automation.Multiuser.AccessControl.Security
{
    public class RoleResolverWorkFlow : IRoleResolverWorkFlow
    {
        private readonly IAccessControlCommunicationFacade m_AccessControlCommunicationFacade;
        private readonly IAccountManager m_AccountManager;

        public RoleResolverWorkFlow(IAccessControlCommunicationFacade accessControlCommunicationFacade)
        {
            m_AccessControlCommunicationFacade = accessControlCommunicationFacade;
            // The AccountManager is always created here, so the user and group lookups cannot be
            // supplied through the constructor.
            m_AccountManager = new AccountManager();
        }

        bool IRoleResolverWorkFlow.TryGetRoleForEntity(AccessControlAddress accessControlAddress, WindowsIdentity identity, out string role)
        {
            ThrowExceptionIfIdentityNull(identity);

            // The result is exactly that of the server lookup, including its fallback to group
            // roles.
            return TryGetRoleAtServer(accessControlAddress, identity, out role);
        }

        bool IRoleResolverWorkFlow.TryGetProjectRoleForEntity(AccessControlAddress accessControlAddress,
            WindowsIdentity identity, string projectId, out string role)
        {
            ThrowExceptionIfIdentityNull(identity);

            // Null means the identity did not resolve. Empty means it resolved but no project role
            // has been found yet.
            string roleFromProject = null;
            string sid;

            if (TryGetSidFromIdentity(identity, out sid))
            {
                roleFromProject = string.Empty;

                string[] rolesForProjectUser = m_AccessControlCommunicationFacade.GetRolesForProjectUser(accessControlAddress, projectId, identity.Name);

                if (rolesForProjectUser.Any())
                {
                    // Only the first direct project role is used; any others are ignored.
                    roleFromProject = rolesForProjectUser.First();
                }

                // Project group roles are consulted only when the user has no direct project role.
                if (!IsValidUserRole(roleFromProject))
                {
                    var groupSids = m_AccountManager.GetSidOfGroupsWhereUserBelongsTo(identity).ToList();
                    var roleForGroupIds = m_AccessControlCommunicationFacade.GetProjectRolesForGroupIds(accessControlAddress, groupSids, projectId);
                    roleFromProject = GroupManager.GetMaxRoleForGroup(roleForGroupIds);
                }
            }

            string roleFromServer;
            // The Boolean result is not needed because a null or empty roleFromServer already
            // marks failure. An identity that failed above also fails here, so it ends with false.
            TryGetRoleAtServer(accessControlAddress, identity, out roleFromServer);

            if (IsValidUserRole(roleFromProject))
            {
                if (IsValidUserRole(roleFromServer))
                {
                    Role parsedroleFromServer;
                    Role parsedroleFromProject;

                    // If either non-empty string fails to parse, the method returns false rather
                    // than picking one of them.
                    if (RoleParser.TryGetRole(roleFromServer, out parsedroleFromServer) &&
                        RoleParser.TryGetRole(roleFromProject, out parsedroleFromProject))
                    {
                        // Ties go to the project role: if both parse to the same Role,
                        // roleFromProject is returned.
                        role = parsedroleFromServer > parsedroleFromProject ? roleFromServer : roleFromProject;
                        return true;
                    }

                    role = null;
                    return false;
                }

                // With no server role, the project role is returned without being parsed.
                role = roleFromProject;
                return true;
            }

            if (IsValidUserRole(roleFromServer))
            {
                role = roleFromServer;
                return true;
            }

            role = null;
            return false;
        }

        private static void ThrowExceptionIfIdentityNull(WindowsIdentity identity)
        {
            if (identity == null)
            {
                throw new ArgumentNullException("identity");
            }
        }

        private bool TryGetRoleAtServer(AccessControlAddress accessControlAddress, WindowsIdentity identity, out string role)
        {
            string sid;
            // Only an identity that AccountManager resolves to a SecurityIdentifier goes on to the
            // facade lookups.
            var gotSid = TryGetSidFromIdentity(identity, out sid);

            if (!gotSid)
            {
                role = null;
                return false;
            }

            // Empty rather than null separates "resolved but no role yet" from an identity that
            // failed to resolve.
            role = string.Empty;

            string[] rolesForUser = m_AccessControlCommunicationFacade.GetRolesForUser(accessControlAddress, identity.Name);

            if (rolesForUser.Any())
            {
                role = rolesForUser.First();
            }

            if (!IsValidUserRole(role))
            {
                var groupSids = m_AccountManager.GetSidOfGroupsWhereUserBelongsTo(identity).ToList();
                var rolesForGroupIds = m_AccessControlCommunicationFacade.GetRolesForGroupIds(accessControlAddress, groupSids);
                role = GroupManager.GetMaxRoleForGroup(rolesForGroupIds);
                // Succeeds only when the facade returned at least one group role, because
                // GroupManager gives an empty string for an empty list.
                return IsValidUserRole(role);
            }

            return true;
        }

        private bool TryGetSidFromIdentity(WindowsIdentity identity, out string sid)
        {
            SecurityIdentifier sId;
            var success = m_AccountManager.TryGetUser(identity, out sId);

            if (!success)
            {
                // On failure the SID is empty, never null.
                sid = string.Empty;
                return false;
            }

            sid = sId.ToString();
            return true;
        }

        private static bool IsValidUserRole(string userRole)
        {
            // Both null and empty count as "no role".
            return !string.IsNullOrEmpty(userRole);
        }
    }
}

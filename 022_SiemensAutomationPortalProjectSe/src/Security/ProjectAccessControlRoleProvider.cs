/*
 * Project-scoped role provider. It overrides the role operations of AccessControlRoleProvider so
 * each one runs against this project on the access-control server. The project name from Options
 * is passed to every facade call, and role lookups go through the injected workflow. Users are
 * resolved and given their first project role before they are added to a role.
 */
using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;
using Siemens.Automation.Multiuser.AccessControl.Security;
using Siemens.Automation.Multiuser.AccessControl.ServiceContract;
using Siemens.Automation.Multiuser.AccessControl.ServiceContract.DataAccess;
using Siemens.Automation.Multiuser.AccessControl.ServiceContract.Facade;
using Siemens.Automation.Multiuser.Server.Common.Configuration;
using Siemens.Automation.Portal.Project.Server.Configuration;

namespace Siemens.Automation.Portal.Project.Server.Security
{
    /// <summary>
    /// Resolves the roles of this project through the access-control server whose port the
    /// options name. A user's project role wins; without one the server role applies.
    /// </summary>
    internal class ProjectAccessControlRoleProvider : AccessControlRoleProvider
    {
        /// <summary>
        /// The base class gets connection settings built from the access-control port and server
        /// URI in the options. The constructor keeps its own references to the facade and the
        /// workflow for the project calls below.
        /// </summary>
        public ProjectAccessControlRoleProvider(IAccessControlCommunicationFacade accessControlCommunicationFacade, Options options, IRoleResolverWorkFlow roleResolverWorkFlow) :
            base(accessControlCommunicationFacade, new AccessControlServerSettings { AccessControlServerPortNumber = options.AccessControlServerPortNumber, ServerUri = options.ServerUri })
        {
            m_AccessControlCommunicationFacade = accessControlCommunicationFacade;
            m_RoleResolverWorkFlow = roleResolverWorkFlow;
            m_ProjectName = options.ProjectName;
        }

        protected override bool TryGetRole(AccessControlAddress accessControlAddress, WindowsIdentity identifier, out string roleName)
        {
            // Only the project role for this project name is queried; the result comes straight
            // from the workflow.
            return m_RoleResolverWorkFlow.TryGetProjectRoleForEntity(accessControlAddress, identifier, m_ProjectName, out roleName);
        }

        protected override string[] GetRolesForUser(AccessControlAddress accessControlAddress, string userName)
        {
            // A User is built from the name alone, and that is all the project role lookup
            // receives.
            return GetRolesForProjectUser(accessControlAddress, new User { UserName = userName });
        }

        protected override void AddUsersToRoles(AccessControlAddress accessControlAddress, string[] userNames, string roleName)
        {
            // The names are resolved to full user records, with their current project role filled
            // in, before they are sent to the facade.
            User[] usersWithData = PrepareUsersWithData(userNames, accessControlAddress);

            m_AccessControlCommunicationFacade.AddProjectUsersToRole(accessControlAddress, m_ProjectName, usersWithData, roleName);
        }

        protected override void RemoveUsersFromRoles(AccessControlAddress accessControlAddress, User[] users, string roleName)
        {
            // The users are passed on as given, without resolving them first.
            m_AccessControlCommunicationFacade.RemoveProjectUsersFromRole(accessControlAddress, m_ProjectName, users, roleName);
        }

        protected override string[] GetUsersInRole(AccessControlAddress accessControlAddress, string roleName)
        {
            return m_AccessControlCommunicationFacade.GetProjectUsersInRole(accessControlAddress, m_ProjectName, roleName);
        }

        private string[] GetRolesForProjectUser(AccessControlAddress accessControlAddress, User user)
        {
            // The lookup is scoped to this project name, and the result is copied into an array.
            return UserRolesWorkFlow.GetRolesForProjectUser(accessControlAddress, m_ProjectName, user).ToArray();
        }

        private User[] PrepareUsersWithData(IEnumerable<string> userNames, AccessControlAddress accessControlAddress)
        {
            // A new resolver is created on each call, bound to the given access-control address.
            IUsersResolver projectUsersResolver = new ProjectUsersResolver(m_AccessControlCommunicationFacade, accessControlAddress);
            User[] users = projectUsersResolver.Resolve(userNames).ToArray();

            // Each user is given the first role the project reports, if any.
            foreach (User user in users)
            {
                string[] roleNames = GetRolesForProjectUser(accessControlAddress, user);
                if (roleNames.Any())
                    user.Role = roleNames.First();
            }
            return users;
        }

        private readonly IAccessControlCommunicationFacade m_AccessControlCommunicationFacade;
        private readonly IRoleResolverWorkFlow m_RoleResolverWorkFlow;
        /// <summary>
        /// This is fixed at construction from the options and scopes every facade call.
        /// </summary>
        private readonly string m_ProjectName;
    }
}

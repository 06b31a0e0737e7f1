using System;
using System.Linq;
using System.Security.Principal;
using Siemens.Automation.Multiuser.AccessControl.ServiceContract;
using Siemens.Automation.Multiuser.AccessControl.ServiceContract.DataAccess;
using Siemens.Automation.Multiuser.AccessControl.ServiceContract.Facade;
using Siemens.Automation.Multiuser.Server.Common.Configuration;
using Siemens.Automation.Multiuser.Server.Common.Security;
using Siemens.Automation.Multiuser.Server.Common.UserManagement;

namespace Siemens.Automation.Multiuser.AccessControl.Security
{
    /// <summary>
    /// Adapts IRoleProvider and IRoleResolver to the local access-control service. Subclasses
    /// supply the scope-specific calls, and each call receives the same address, which is built
    /// once.
    /// </summary>
    public abstract class AccessControlRoleProvider : IRoleProvider, IDisposable, IRoleResolver
    {
        // the communication facade
        private readonly IAccessControlCommunicationFacade m_AccessControlCommunicationFacade;

        // the access control server settings
        private readonly AccessControlServerSettings m_AccessControlServerSettings;
        /// <summary>
        /// Built on first use by the AccessControlAddress property, not in the constructor. The
        /// port is read from the settings only then, so later changes to the settings do not reach
        /// an existing instance.
        /// </summary>
        private AccessControlAddress m_AccessControlAddress;
        protected IUserRolesWorkFlow UserRolesWorkFlow { get; }

        /// <summary>
        ///     Initializes a new instance of the <see cref="AccessControlRoleProvider" /> class.
        /// </summary>
        /// <param name="accessControlCommunicationFacade">The access control communication proxy.</param>
        protected AccessControlRoleProvider(
            IAccessControlCommunicationFacade accessControlCommunicationFacade,
            AccessControlServerSettings accessControlServerSettings)
        {
            m_AccessControlCommunicationFacade = accessControlCommunicationFacade;
            m_AccessControlServerSettings = accessControlServerSettings;
            // The workflow talks through the same facade as this provider, so both reach the same
            // service.
            UserRolesWorkFlow = new UserRolesWorkFlow(m_AccessControlCommunicationFacade);
        }

        /// <summary>
        ///     Gets role list for the user.
        /// </summary>
        /// <param name="userName">The user name.</param>
        /// <returns></returns>
        string[] IRoleProvider.GetRolesForUser(string userName)
        {
            return GetRolesForUser(AccessControlAddress, userName);
        }

        /// <summary>
        ///     Adds the users to roles.
        /// </summary>
        /// <param name="userNames">The user names.</param>
        /// <param name="roleNames">The role names.</param>
        void IRoleProvider.AddUsersToRoles(string[] userNames, string[] roleNames)
        {
            // Only the first role name is used and any further names are ignored. The guard runs
            // first so that indexing an empty or null array fails with an argument exception
            // instead.
            ThrowExceptionIfRoleNameNullOrEmpty(roleNames);
            AddUsersToRoles(AccessControlAddress, userNames, roleNames[0]);
        }

        /// <summary>
        ///     Removes the user from roles.
        /// </summary>
        /// <param name="userNames">The user names.</param>
        /// <param name="roleNames">The role names.</param>
        void IRoleProvider.RemoveUsersFromRoles(string[] userNames, string[] roleNames)
        {
            ThrowExceptionIfRoleNameNullOrEmpty(roleNames);
            // Each name becomes a User with only UserName set. A null userNames array makes Select
            // throw ArgumentNullException.
            RemoveUsersFromRoles(AccessControlAddress, userNames.Select(userName => new User {UserName = userName}).ToArray(), roleNames[0]);
        }

        /// <summary>
        ///     Gets the user in role.
        /// </summary>
        /// <param name="roleName">Name of the role.</param>
        /// <returns></returns>
        string[] IRoleProvider.GetUsersInRole(string roleName)
        {
            return GetUsersInRole(AccessControlAddress, roleName);
        }

        /// <summary>
        ///     Gets all roles.
        /// </summary>
        /// <returns></returns>
        string[] IRoleProvider.GetAllRoles()
        {
            return m_AccessControlCommunicationFacade.GetRoles(AccessControlAddress);
        }

        /// <summary>
        ///     Determines whether the user has given role.
        /// </summary>
        /// <param name="identifier">The identifier.</param>
        /// <param name="roleName">Name of the role.</param>
        /// <returns>
        ///     <c>true</c> if user has the role; otherwise, <c>false</c>.
        /// </returns>
        bool IRoleResolver.IsUserInRole(WindowsIdentity identifier, string roleName)
        {
            string userRole;
            // A user with no role known to the service is reported as not in the role; no
            // exception is raised.
            if (!TryGetRole(AccessControlAddress, identifier, out userRole))
            {
                return false;
            }
            Role userRoleActual;
            Role roleToCompareTo;

            // If either role string cannot be parsed, the check fails closed with false.
            if (!RoleParser.TryGetRole(userRole, out userRoleActual) ||
                !RoleParser.TryGetRole(roleName, out roleToCompareTo))
            {
                return false;
            }
            // Relies on the ordering of Role values: holding the required role or any role ranked
            // above it passes.
            return userRoleActual >= roleToCompareTo;
        }

        /// <summary>
        /// Both null and empty are rejected because every caller reads roleNames[0] right after
        /// this check.
        /// </summary>
        private static void ThrowExceptionIfRoleNameNullOrEmpty(string[] roleNames)
        {
            if (roleNames == null)
            {
                throw new ArgumentNullException(nameof(roleNames));
            }

            if (roleNames.Length == 0)
            {
                throw new ArgumentException("Argument is empty collection", nameof(roleNames));
            }
        }

        /// <summary>
        ///     Gets the to get the role.
        /// </summary>
        /// <param name="accessControlAddress">The access control address.</param>
        /// <param name="identifier">The identifier.</param>
        /// <param name="userRole">The user role.</param>
        /// <returns></returns>
        protected abstract bool TryGetRole(
            AccessControlAddress accessControlAddress,
            WindowsIdentity identifier,
            out string userRole);

        /// <summary>
        ///     Gets the roles for user.
        /// </summary>
        /// <param name="accessControlAddress">The access control address.</param>
        /// <param name="userName">Name of the user.</param>
        /// <returns>
        ///     a array of roles for user
        /// </returns>
        protected abstract string[] GetRolesForUser(AccessControlAddress accessControlAddress, string userName);

        /// <summary>
        ///     Adds the users to roles.
        /// </summary>
        /// <param name="accessControlAddress">The access control address.</param>
        /// <param name="userNames">The user names.</param>
        /// <param name="roleName">Name of the role.</param>
        protected abstract void AddUsersToRoles(
            AccessControlAddress accessControlAddress,
            string[] userNames,
            string roleName);

        /// <summary>
        ///     Removes the users from roles.
        /// </summary>
        /// <param name="accessControlAddress">The access control address.</param>
        /// <param name="users">The users.</param>
        /// <param name="roleName">Name of the role.</param>
        protected abstract void RemoveUsersFromRoles(
            AccessControlAddress accessControlAddress,
            User[] users,
            string roleName);

        /// <summary>
        ///     Gets the users in role.
        /// </summary>
        /// <param name="accessControlAddress">The access control address.</param>
        /// <param name="roleName">Name of the role.</param>
        /// <returns></returns>
        protected abstract string[] GetUsersInRole(AccessControlAddress accessControlAddress, string roleName);

        /// <summary>
        ///     Gets the access control server address.
        /// </summary>
        /// <value>
        ///     The access control server address.
        /// </value>
        private AccessControlAddress AccessControlAddress => m_AccessControlAddress ??
                                                             (m_AccessControlAddress = new AccessControlAddress(
                                                                 "net.tcp",
                                                                 "localhost",
                                                                 m_AccessControlServerSettings
                                                                     .AccessControlServerPortNumber));

        /// <summary>
        ///     Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            // This base class holds nothing to release; subclasses free their resources by
            // overriding Dispose(bool).
            Dispose(true);
            // Suppressing finalization follows the standard dispose pattern, so a derived
            // finalizer will not run again after an explicit Dispose.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        ///     Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing">
        ///     <c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged
        ///     resources.
        /// </param>
        protected virtual void Dispose(bool disposing)
        {
        }
    }
}

using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Channels;
using Siemens.Automation.Multiuser.AccessControl.ServiceContract.DataAccess;
using Siemens.Automation.Multiuser.Communication.Common.Proxies;

namespace Siemens.Automation.Multiuser.AccessControl.Proxies
{
    /// <summary>
    ///     Client for Access Control Service
    /// </summary>
    /// <seealso cref="AccessControlClient" />
    /// <seealso cref="IDisposableProxy" />
    internal class AccessControlClient : ClientBase<IAccessControlContract>, IAccessControlProxy, IAccessControlContract, IDisposableProxy, IDisposable
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="AccessControlClient" /> class.
        /// </summary>
        /// <param name="binding">The binding.</param>
        /// <param name="endpoint">The endpoint.</param>
        public AccessControlClient(Binding binding, EndpointAddress endpoint)
            : base(binding, endpoint)
        {
        }

        #region IAccessControlContract Members

        /// <summary>
        ///     Gets the list of roles for user.
        /// </summary>
        /// <param name="userName">Name of the user.</param>
        /// <returns></returns>
        public string[] GetRolesForUser(string userName)
        {
            // Each contract member forwards straight to the WCF channel. Communication and fault
            // exceptions reach the caller unchanged.
            return Channel.GetRolesForUser(userName);
        }

        /// <summary>
        /// Project-scoped variants take the project id first and otherwise match their server-level
        /// counterparts.
        /// </summary>
        public string[] GetRolesForProjectUser(string projectId, string userName)
        {
            return Channel.GetRolesForProjectUser(projectId, userName);
        }

        /// <summary>
        ///     Adds the users to role.
        /// </summary>
        /// <param name="users">The users to be added.</param>
        /// <param name="roleName">Name of the role.</param>
        public void AddUsersToRole(User[] users, string roleName)
        {
            Channel.AddUsersToRole(users, roleName);
        }

        public void AddProjectUsersToRole(string projectId, User[] users, string roleName)
        {
            Channel.AddProjectUsersToRole(projectId, users, roleName);
        }

        /// <summary>
        ///     Removes the users from role.
        /// </summary>
        /// <param name="users">The users to be removed.</param>
        /// <param name="roleName">Name of the role.</param>
        public void RemoveUsersFromRole(User[] users, string roleName)
        {
            Channel.RemoveUsersFromRole(users, roleName);
        }

        public void RemoveProjectUsersFromRole(string projectId, User[] users, string roleName)
        {
            Channel.RemoveProjectUsersFromRole(projectId, users, roleName);
        }

        /// <summary>
        ///     Gets the list of users in role.
        /// </summary>
        /// <param name="roleName">Name of the role.</param>
        /// <returns></returns>
        public string[] GetUsersInRole(string roleName)
        {
            return Channel.GetUsersInRole(roleName);
        }

        public string[] GetProjectUsersInRole(string projectId, string roleName)
        {
            return Channel.GetProjectUsersInRole(projectId, roleName);
        }

        /// <summary>
        ///     Gets the list of all roles.
        /// </summary>
        /// <returns></returns>
        public string[] GetAllRoles()
        {
            return Channel.GetAllRoles();
        }

        public string GetServerSecureData()
        {
            return Channel.GetServerSecureData();
        }

        /// <summary>
        /// The encrypted payload is passed through as given; this client neither builds nor
        /// inspects it.
        /// </summary>
        public bool IsValidClient(byte[] encryptedData)
        {
            return Channel.IsValidClient(encryptedData);
        }

        public IEnumerable<UserGroup> GetGroupsAtServer()
        {
            return Channel.GetGroupsAtServer();
        }

        public IEnumerable<UserGroup> GetGroupsAtProject()
        {
            return Channel.GetGroupsAtProject();
        }

        /// <summary>
        /// Groups are identified by their SID strings, not by their names.
        /// </summary>
        public IEnumerable<string> GetRolesForGroupIds(IEnumerable<string> groupSids)
        {
            return Channel.GetRolesForGroupIds(groupSids);
        }

        public IEnumerable<string> GetProjectRolesForGroupIds(IEnumerable<string> groupSids, string projectId)
        {
            return Channel.GetProjectRolesForGroupIds(groupSids, projectId);
        }

        #endregion

        #region IDisposableProxy members

        /// <summary>
        /// Whether this proxy may be reused is decided by the shared IsUsable extension, not by
        /// this class.
        /// </summary>
        public bool IsReusable => this.IsUsable();

        public void Dispose()
        {
            // Disposing goes through CloseOrAbort instead of Close, because ClientBase.Close
            // throws when the channel is faulted.
            this.CloseOrAbort();
        }

        #endregion
    }
}

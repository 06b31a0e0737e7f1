/*
 * Declares the data-access contract for role assignments at server scope and at project scope,
 * plus the column names of the role, user-type, server-user and project-user tables. Server and
 * project methods mirror each other, and the project variants add a project id. Likewise, the
 * project-user columns are the server-user columns plus ProjectId.
 */
using System.Collections.Generic;
using Siemens.Automation.Multiuser.Server.Common.Security;

namespace Siemens.Automation.Multiuser.Server.DataAccess
{
    public interface IAccessControlDataAccess
    {
        string[] GetAllRoles();

        int GetRoleId(string roleName);

        int GetUserTypeId(string userTypeName);

        string[] GetUserTypes();

        /// <summary>
        /// Returns one role for a user's unique id, while GetProjectRolesForUser looks up by user
        /// name and can yield several.
        /// </summary>
        string GetProjectRoleForUserId(string uniqueId, string projectId);

        IEnumerable<string> GetProjectRolesForUser(string projectId, string userName);

        IEnumerable<string> GetProjectUsersInRole(string projectId, string roleName);

        /// <summary>
        /// Takes a list, so several users can be assigned in one call.
        /// </summary>
        void AddProjectUsersToRole(List<UserEntity> userEntities);

        void RemoveProjectUsersFromRole(List<UserEntity> userEntities);

        string GetRoleForUserId(string uniqueId);

        IEnumerable<string> GetRolesForUserName(string userName);

        IEnumerable<string> GetUsersInRole(string roleName);

        void AddUsersToRole(List<UserEntity> userEntities);

        void RemoveUsersFromRole(List<UserEntity> userEntities);

        /// <summary>
        /// Resolves roles from a set of group SIDs instead of from a single user.
        /// </summary>
        IEnumerable<string> GetRolesForGroupIds(IEnumerable<string> groupSids);

        IEnumerable<string> GetProjectRolesForGroupIds(IEnumerable<string> groupSids, string projectId);

        IEnumerable<Account> GetServerAccounts();

        IEnumerable<Account> GetProjectAccounts();

        IEnumerable<UserGroup> GetGroupsAtServer();

        IEnumerable<UserGroup> GetGroupsAtProject();

        /// <summary>
        /// Takes a list of UserEntity values, the same parameter type as AddUsersToRole.
        /// </summary>
        void AddDefaultUsers(List<UserEntity> userEntities);
    }

    internal static class RoleTableConstants
    {
        internal const string RoleId = "RoleId";
        internal const string RoleName = "RoleName";
    }

    internal static class UserTypeTableConstants
    {
        internal const string UserTypeId = "UserTypeId";
        internal const string UserTypeName = "UserTypeName";
    }

    internal static class ServerUserTableConstants
    {
        internal const string UniqueId = "UniqueId";
        internal const string UserName = "UserName";
        internal const string UserTypeId = "UserTypeId";
        /// <summary>
        /// Shares its name with RoleTableConstants.RoleId, as UserTypeId does with
        /// UserTypeTableConstants.UserTypeId.
        /// </summary>
        internal const string RoleId = "RoleId";
    }

    internal static class ProjectUserTableContants
    {
        internal const string ProjectId = "ProjectId";
        internal const string UniqueId = "UniqueId";
        internal const string UserName = "UserName";
        internal const string RoleId = "RoleId";
        internal const string UserTypeId = "UserTypeId";
    }
}

/*
 * Builds the Query objects for the access-control store: table creation, role and user-type
 * lookups, adding and removing users from roles at server and project scope, and group-based role
 * lookups. Each method only returns a Query. Running it takes an executor such as IQueryExecutor.
 */
using System.Collections.Generic;
using Siemens.Automation.Multiuser.Server.Common.Security;

namespace Siemens.Automation.Multiuser.Server.DataAccess
{
    internal interface IAccessControlQueryProvider
    {
        Query CreateTablesQuery();

        Query GetAllRolesQuery();

        Query GetRoleIdQuery(string roleName);

        Query GetUserTypesQuery();

        Query GetUserTypeIdQuery(string userTypeName);

        /// <summary>
        /// Takes role and user-type ids rather than names, so names need resolving first, for
        /// example with GetRoleIdQuery and GetUserTypeIdQuery.
        /// </summary>
        Query AddProjectUserToRoleQuery(string projectId, string uniqueId, string userName, int roleId, int userTypeId);

        Query GetProjectUsersQuery();

        Query GetProjectRolesForUserQuery(string projectId, string userName);

        Query GetProjectUsersInRoleQuery(string projectId, string roleName);

        /// <summary>
        /// Removal is keyed by unique id and role id, not by user name.
        /// </summary>
        Query RemoveProjectUserFromRoleQuery(string projectId, string uniqueId, int roleId);

        Query AddUserToRoleQuery(string uniqueId, string userName, int userTypeId, int roleId);

        Query GetServerUsersQuery();

        Query GetRoleForUserQuery(string uniqueId);

        Query GetRoleForUserNameQuery(string userName);

        Query GetUsersInRoleQuery(string roleName);

        Query RemoveUserFromRoleQuery(string uniqueId, int roleId);

        Query GetRoleForGroupsQuery(IEnumerable<string> groupSids);

        /// <summary>
        /// Project variant of GetRoleForGroupsQuery; note the project id comes after the SIDs here.
        /// </summary>
        Query GetProjectRoleForGroupsQuery(IEnumerable<string> groupSids, string projectId);

        Query GetGroupsQuery();

        Query GetGroupsAtProjectQuery();

        Query GetProjectRoleForUserIdQuery(string projectId, string uniqueId);
    }
}

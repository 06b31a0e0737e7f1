/*
 * Builds parameterized Query objects for the access-control data layer and never runs them. The
 * schema has two seeded lookup tables, Role and UserType, plus ProjectUser keyed by project and
 * SID and ServerUser keyed by SID. Caller values always travel as named QueryParameter entries.
 * Only the IN lists are assembled by joining generated parameter names into the SQL, and the SID
 * values themselves are added as parameters.
 */
using System.Collections.Generic;
using System.Linq;

namespace Siemens.Automation.Multiuser.Server.DataAccess
{
    internal class AccessControlQueryProvider : IAccessControlQueryProvider
    {
        /// <summary>
        /// One multi-statement batch that creates and seeds all four tables. Its CREATE TABLE
        /// statements have no IF NOT EXISTS, so it must run only against a database that lacks
        /// these tables.
        /// </summary>
        Query IAccessControlQueryProvider.CreateTablesQuery()
        {
            return new Query() 
            {
                Sql = @"

                CREATE TABLE Role (
                    RoleId Integer NOT NULL PRIMARY KEY UNIQUE,
                    RoleName Text NOT NULL
                );

                INSERT INTO Role (
                    RoleId,
                    RoleName)
                VALUES (1, 'Member'),(2, 'Contributor'),(3, 'Manager');

                CREATE TABLE UserType (
                    UserTypeId Integer NOT NULL PRIMARY KEY UNIQUE,
                    UserTypeName Text NOT NULL
                );

                INSERT INTO UserType (
                        UserTypeId,
                        UserTypeName)
                VALUES (0, 'LocalUser'),(1, 'DomainUser'),(2, 'LocalUserGroup'),(3, 'DomainUserGroup'),(4, 'DomainController');
     
                CREATE TABLE ProjectUser (
                    ProjectId Text NOT NULL,
                    UniqueId Text NOT NULL,
                    UserName Text NOT NULL,
                    RoleId Integer NOT NULL,
                    UserTypeId Integer NOT NULL,
                    PRIMARY KEY (ProjectId,UniqueId),
                    FOREIGN KEY (RoleId) REFERENCES Role(RoleId), 
                    FOREIGN KEY (UserTypeId) REFERENCES UserType(UserTypeId) 
                );

                CREATE TABLE ServerUser (
                    UniqueId Text NOT NULL PRIMARY KEY UNIQUE, 
                    UserName Text NOT NULL, 
                    UserTypeId Integer NOT NULL,
                    RoleId Integer NOT NULL,
                    FOREIGN KEY (RoleId) REFERENCES Role(RoleId),
                    FOREIGN KEY (UserTypeId) REFERENCES UserType(UserTypeId)
                );
            "
            };
        }

        /// <summary>
        /// Descending id order returns Manager, Contributor and then Member.
        /// </summary>
        Query IAccessControlQueryProvider.GetAllRolesQuery()
        {
            return new Query()
            {
                Sql = "SELECT RoleName FROM Role ORDER By RoleId DESC"
            };
        }

        Query IAccessControlQueryProvider.GetRoleIdQuery(string roleName)
        {
            return new Query() 
            {
                Sql = "SELECT RoleId FROM Role WHERE RoleName = @RoleName",
                Parameters = {
                    new QueryParameter() { Name = "RoleName", Value = roleName }
                }
            };
        }

        /// <summary>
        /// Without ORDER BY, the row order is left to SQLite.
        /// </summary>
        Query IAccessControlQueryProvider.GetUserTypesQuery()
        {
            return new Query()
            {
                Sql = "SELECT UserTypeName FROM UserType"
            };
        }

        Query IAccessControlQueryProvider.GetUserTypeIdQuery(string userTypeName)
        {
            return new Query()
            {
                Sql = "SELECT UserTypeId FROM UserType WHERE UserTypeName = @UserTypeName",
                Parameters = {
                    new QueryParameter() { Name = "UserTypeName", Value = userTypeName }
                }
            };
        }

        /// <summary>
        /// Inserting a ProjectId and UniqueId pair that already exists breaks the ProjectUser
        /// primary key, so a user holds one role per project.
        /// </summary>
        Query IAccessControlQueryProvider.AddProjectUserToRoleQuery(string projectId, string uniqueId, string userName, int roleId, int userTypeId)
        {
            return new Query()
            {
                Sql = "INSERT INTO ProjectUser (ProjectId, UniqueId, UserName, RoleId, UserTypeId) VALUES (@ProjectId, @UniqueId, @UserName, @RoleId, @UserTypeId)",
                Parameters = {
                    new QueryParameter() { Name = "ProjectId", Value = projectId },
                    new QueryParameter() { Name = "UniqueId", Value = uniqueId},
                    new QueryParameter() { Name = "UserName", Value = userName},
                    new QueryParameter() { Name = "RoleId", Value = roleId},
                    new QueryParameter() { Name = "UserTypeId", Value = userTypeId}
                }
            };
        }

        /// <summary>
        /// SELECT * is used because the reader picks columns by name.
        /// </summary>
        Query IAccessControlQueryProvider.GetProjectUsersQuery()
        {
            return new Query()
            {
                Sql = "SELECT * FROM ProjectUser"
            };
        }

        /// <summary>
        /// Filters on UserName, so rows for different SIDs that share a name all match.
        /// </summary>
        Query IAccessControlQueryProvider.GetProjectRolesForUserQuery(string projectId, string userName)
        {
            return new Query() 
            {
                Sql = "SELECT RoleName FROM ProjectUser JOIN Role ON Role.RoleId = ProjectUser.RoleId WHERE ProjectId = @ProjectId AND UserName = @UserName",
                Parameters = {
                    new QueryParameter() { Name = "ProjectId", Value = projectId},
                    new QueryParameter() { Name = "UserName", Value = userName}
                }
            };
        }

        /// <summary>
        /// Filters on the full primary key, so at most one role comes back.
        /// </summary>
        Query IAccessControlQueryProvider.GetProjectRoleForUserIdQuery(string projectId, string uniqueId)
        {
            return new Query()
            {
                Sql = "SELECT RoleName FROM ProjectUser JOIN Role ON Role.RoleId = ProjectUser.RoleId WHERE ProjectId = @ProjectId AND UniqueId = @UniqueId",
                Parameters = {
                    new QueryParameter() { Name = "ProjectId", Value = projectId},
                    new QueryParameter() { Name = "UniqueId", Value = uniqueId}                                          
                }
            };
        }

        Query IAccessControlQueryProvider.GetProjectUsersInRoleQuery(string projectId, string roleName)
        {
            return new Query() 
            {
                Sql = "SELECT UserName FROM ProjectUser JOIN Role ON Role.RoleId = ProjectUser.RoleId WHERE ProjectId = @ProjectId AND RoleName = @RoleName",
                Parameters = {
                    new QueryParameter() { Name = "ProjectId", Value = projectId},
                    new QueryParameter() { Name = "RoleName", Value = roleName}
                }
            };
        }

        /// <summary>
        /// RoleId is part of the filter, so a delete naming the wrong role affects no row. The
        /// parameters are named, so their listing order differs harmlessly from the SQL.
        /// </summary>
        Query IAccessControlQueryProvider.RemoveProjectUserFromRoleQuery(string projectId, string uniqueId, int roleId)
        {
            return new Query()
            {
                Sql = "DELETE FROM ProjectUser WHERE UniqueId = @UniqueId AND RoleId = @RoleId AND ProjectId = @ProjectId ",
                Parameters =
                    {
                        new QueryParameter() { Name = "UniqueId", Value = uniqueId },
                        new QueryParameter() { Name = "ProjectId", Value = projectId},
                        new QueryParameter() { Name = "RoleId", Value = roleId},
                    }   
            };
        }

        /// <summary>
        /// The parameters are named, so the order differs harmlessly from the signature, where
        /// userTypeId comes before roleId.
        /// </summary>
        Query IAccessControlQueryProvider.AddUserToRoleQuery(string uniqueId, string userName, int userTypeId, int roleId)
        {
            return new Query()
            {
                Sql = "INSERT INTO ServerUser (UniqueId, UserName, UserTypeId, RoleId) VALUES (@UniqueId, @UserName, @UserTypeId, @RoleId)",
                Parameters = {
                    new QueryParameter() { Name = "UniqueId", Value = uniqueId },
                    new QueryParameter() { Name = "UserName", Value = userName},
                    new QueryParameter() { Name = "RoleId", Value = roleId},
                    new QueryParameter() { Name = "UserTypeId", Value = userTypeId}
                }
            };
        }

        Query IAccessControlQueryProvider.GetServerUsersQuery()
        {
            return new Query()
            {
                Sql = "SELECT * FROM ServerUser"
            };
        }

        /// <summary>
        /// UniqueId is the ServerUser primary key, so this yields at most one role.
        /// </summary>
        Query IAccessControlQueryProvider.GetRoleForUserQuery(string uniqueId)
        {
            return new Query()
            {
                Sql = "SELECT RoleName FROM ServerUser JOIN Role ON Role.RoleId = ServerUser.RoleId WHERE UniqueId = @UniqueId",
                Parameters = {
                    new QueryParameter() { Name = "UniqueId", Value = uniqueId }
                }
            };
        }

        Query IAccessControlQueryProvider.GetRoleForGroupsQuery(IEnumerable<string> groupSids)
        {
            // The SIDs are materialized once, so the names and the values below come from the same
            // ordered list.
            var sids = groupSids.ToList();
            var query = new Query()
            {
                Sql = "SELECT RoleName FROM ServerUser JOIN Role ON Role.RoleId = ServerUser.RoleId WHERE UniqueId IN (" + GetUniqueIdParameterNames(sids) + ")"
            };
            // Binds each SID under the index its placeholder received in the SQL text above.
            AddUniqueIdParameters(query, sids);
            return query;
        }

        /// <summary>
        /// ProjectId is added first and the UniqueId parameters after it. Their names never
        /// collide.
        /// </summary>
        Query IAccessControlQueryProvider.GetProjectRoleForGroupsQuery(IEnumerable<string> groupSids, string projectId)
        {
            var sids = groupSids.ToList();
            var query = new Query()
            {
                Sql = "SELECT RoleName FROM ProjectUser JOIN Role ON Role.RoleId = ProjectUser.RoleId WHERE UniqueId IN (" + GetUniqueIdParameterNames(sids) + ") AND ProjectId = @ProjectId",
                Parameters = {
                    new QueryParameter() { Name = "ProjectId", Value = projectId }
                }
            };
            AddUniqueIdParameters(query, sids);
            return query;
        }

        /// <summary>
        /// Ids 2 and 3 are the seeded LocalUserGroup and DomainUserGroup rows. The join also drops
        /// rows whose type id has no UserType entry.
        /// </summary>
        Query IAccessControlQueryProvider.GetGroupsQuery()
        {
            return new Query()
            {
                Sql = "SELECT UserName, RoleId FROM ServerUser JOIN UserType ON UserType.UserTypeId = ServerUser.UserTypeId WHERE ServerUser.UserTypeId IN (2, 3)"
            };
        }

        /// <summary>
        /// The same group filter applied to ProjectUser, across every project.
        /// </summary>
        Query IAccessControlQueryProvider.GetGroupsAtProjectQuery()
        {
            return new Query()
            {
                Sql = "SELECT UserName, RoleId FROM ProjectUser JOIN UserType ON UserType.UserTypeId = ProjectUser.UserTypeId WHERE ProjectUser.UserTypeId IN (2, 3)"
            };
        }

        /// <summary>
        /// Can return several roles when several server rows share the name.
        /// </summary>
        Query IAccessControlQueryProvider.GetRoleForUserNameQuery(string userName)
        {
            return new Query() 
            {
                Sql = "SELECT RoleName FROM ServerUser JOIN Role ON Role.RoleId = ServerUser.RoleId WHERE UserName = @UserName",
                Parameters = {
                    new QueryParameter() { Name = "UserName", Value = userName }
                }
            };
        }

        /// <summary>
        /// AddDefaultUsers uses this with "Manager" to decide whether to seed.
        /// </summary>
        Query IAccessControlQueryProvider.GetUsersInRoleQuery(string roleName)
        {
            return new Query()
            {
                Sql = "SELECT UserName FROM ServerUser JOIN Role ON Role.RoleId = ServerUser.RoleId WHERE RoleName = @RoleName",
                Parameters = {
                    new QueryParameter() { Name = "RoleName", Value = roleName }
                }
            };
        }

        /// <summary>
        /// Both SID and role must match, mirroring the project removal.
        /// </summary>
        Query IAccessControlQueryProvider.RemoveUserFromRoleQuery(string uniqueId, int roleId)
        {
            return new Query()
            {
                Sql = "DELETE FROM ServerUser WHERE UniqueId = @UniqueId AND RoleId = @RoleId",
                Parameters =
                    {
                        new QueryParameter() { Name = "UniqueId", Value = uniqueId },
                        new QueryParameter() { Name = "RoleId", Value = roleId}
                    }   
            };
        }

        private static string GetUniqueIdParameterNames(IList<string> uniqueIds)
        {
            return string.Join(", ", uniqueIds.Select((id, index) => "@UniqueId" + index));
        }

        /// <summary>
        /// Adds the parameter names without "@", like every other QueryParameter here. The loop
        /// index must match the index used by GetUniqueIdParameterNames.
        /// </summary>
        private static void AddUniqueIdParameters(Query query, IList<string> uniqueIds)
        {
            for (int i = 0; i < uniqueIds.Count; i++)
            {
                query.Parameters.Add(new QueryParameter() { Name = "UniqueId" + i, Value = uniqueIds[i] });
            }
        }
    }
}

/*
 * Serves the access control contract by validating each request, resolving user names to Windows
 * accounts through the account manager, and passing SID-keyed user entities to the access control
 * store. Add calls build every entity first through GetUserEntitiesToAdd and only then make one
 * store call, so a user that fails lookup or the role check aborts the batch before anything is
 * written. Remove calls do the same per-user checks inline and fall back to stored accounts for
 * names Windows no longer resolves. Exceptions from account lookup and the store become typed
 * FaultException values for clients, while group, role and shared-key queries pass straight
 * through.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices.AccountManagement;
using System.Linq;
using System.Security.Permissions;
using System.Security.Principal;
using System.ServiceModel;
using log4net;
using Ninject;
using Siemens.Automation.Multiuser.AccessControl.ServiceContract;
using Siemens.Automation.Multiuser.AccessControl.ServiceContract.DataAccess;
using Siemens.Automation.Multiuser.Server.Common;
using Siemens.Automation.Multiuser.Server.Common.Logging;
using Siemens.Automation.Multiuser.Server.Common.Security;
using Siemens.Automation.Multiuser.Server.Common.Security.Exceptions;
using Siemens.Automation.Multiuser.Server.Common.UserManagement;
using Siemens.Automation.Multiuser.Server.DataAccess;
using Account = Siemens.Automation.Multiuser.Server.Common.Security.Account;
using UserType = Siemens.Automation.Multiuser.Server.Common.UserManagement.UserType;
using Siemens.Automation.Multiuser.AccessControl.SharedKey;
using UserGroup = Siemens.Automation.Multiuser.AccessControl.ServiceContract.DataAccess.UserGroup;
using UserGroupEntity = Siemens.Automation.Multiuser.Server.DataAccess.UserGroup;

namespace Siemens.Automation.Multiuser.AccessControl
{
    internal class AccessControlService : IAccessControlContract
    {
        /// <summary>
        /// Well-known SID of the local BUILTIN\Administrators group; the domain argument is null
        /// because built-in SIDs need none. Remove operations refuse to take a role away from this
        /// group.
        /// </summary>
        private static readonly SecurityIdentifier s_AdminsGroupSid =
            new SecurityIdentifier(WellKnownSidType.BuiltinAdministratorsSid, null);

        /// <summary>
        /// Holds role, account and group assignments; all database work in this class goes through
        /// it.
        /// </summary>
        private readonly IAccessControlDataAccess m_AccessControlDataAccess;
        /// <summary>
        /// Resolves user names to live accounts with SIDs; a failed lookup is what marks a user as
        /// unknown or deleted.
        /// </summary>
        private readonly IAccountManager m_AccountManager;
        private ILog m_Log;

        // Property wrapper allows for log to be null and set to nullLog.
        [Inject]
        public ILog Log { get { return m_Log ?? NullLog.Instance; } set { m_Log = value; } }

        /// <summary>
        /// Both dependencies are stored without null checks; the log is injected separately through
        /// the Log property.
        /// </summary>
        public AccessControlService(IAccessControlDataAccess accessControlDataAccess, IAccountManager accountManager)
        {
            m_AccessControlDataAccess = accessControlDataAccess;
            m_AccountManager = accountManager;
        }

        /// <summary>
        /// Both null and empty names raise ArgumentNullException; the store's sequence is copied
        /// into an array for the contract.
        /// </summary>
        string[] IAccessControlContract.GetRolesForUser(string userName)
        {
            if (string.IsNullOrEmpty(userName))
            {
                throw new ArgumentNullException("userName");
            }

            return m_AccessControlDataAccess.GetRolesForUserName(userName).ToArray();
        }

        /// <summary>
        /// Same guards as GetRolesForUser, checked project first and then user name; the lookup is
        /// scoped to the project.
        /// </summary>
        string[] IAccessControlContract.GetRolesForProjectUser(string projectId, string userName)
        {
            if (string.IsNullOrEmpty(projectId))
            {
                throw new ArgumentNullException("projectId");
            }
            if (string.IsNullOrEmpty(userName))
            {
                throw new ArgumentNullException("userName");
            }

            return m_AccessControlDataAccess.GetProjectRolesForUser(projectId, userName).ToArray();
        }

        /// <summary>
        /// Validates the arguments, builds all entities before touching the store, then writes them
        /// in one call. Lookup and role-check exceptions and the two database exceptions become
        /// typed faults; a constraint violation keeps its own message, while a transactional
        /// failure is prefixed with the operation name.
        /// </summary>
        void IAccessControlContract.AddUsersToRole(User[] users, string roleName)
        {
            if (users == null)
            {
                throw new ArgumentNullException("users");
            }
            if (string.IsNullOrEmpty(roleName))
            {
                throw new ArgumentNullException("roleName");
            }

            try
            {
                var userEntities = GetUserEntitiesToAdd(users, roleName);

                m_AccessControlDataAccess.AddUsersToRole(userEntities);
            }
            catch (UnknownUserException e)
            {
                throw new FaultException<UnknownUserFault>(new UnknownUserFault {ExceptionMessage = e.Message});
            }
            catch (UserRoleException e)
            {
                throw new FaultException<UserRoleFault>(new UserRoleFault {ExceptionMessage = e.Message});
            }
            catch (DatabaseConstraintException e)
            {
                throw new FaultException<InvalidTransactionalFault>(new InvalidTransactionalFault { ExceptionMessage = e.Message });
            }
            catch (DatabaseTransactionalException e)
            {
                throw new FaultException<InvalidTransactionalFault>(new InvalidTransactionalFault { ExceptionMessage = "Add Users failed, " + e.Message });
            }
        }

        /// <summary>
        /// Same flow as AddUsersToRole, but the project id is stamped into every entity and the
        /// project-level store call is used.
        /// </summary>
        void IAccessControlContract.AddProjectUsersToRole(string projectId, User[] users, string roleName)
        {
            if (string.IsNullOrEmpty(projectId))
            {
                throw new ArgumentNullException("projectId");
            }
            if (users == null)
            {
                throw new ArgumentNullException("users");
            }
            if (string.IsNullOrEmpty(roleName))
            {
                throw new ArgumentNullException("roleName");
            }

            try
            {
                var userEntities = GetUserEntitiesToAdd(users, roleName, projectId);

                m_AccessControlDataAccess.AddProjectUsersToRole(userEntities);
            }
            catch (UnknownUserException e)
            {
                throw new FaultException<UnknownUserFault>(new UnknownUserFault { ExceptionMessage = e.Message });
            }
            catch (UserRoleException e)
            {
                throw new FaultException<UserRoleFault>(new UserRoleFault { ExceptionMessage = e.Message });
            }
            catch (DatabaseConstraintException e)
            {
                throw new FaultException<InvalidTransactionalFault>(new InvalidTransactionalFault { ExceptionMessage = e.Message });
            }
            catch (DatabaseTransactionalException e)
            {
                throw new FaultException<InvalidTransactionalFault>(new InvalidTransactionalFault { ExceptionMessage = "Add Project Users failed, " + e.Message });
            }
        }

        /// <summary>
        /// Resolves each name to an account, falling back to stored server accounts when Windows no
        /// longer knows it, rejects the service account and the administrators group, and collects
        /// the user's current server role. The role removed is the one stored for the SID; roleName
        /// only appears in messages. A fault thrown in the loop ends the call before the store is
        /// touched.
        /// </summary>
        void IAccessControlContract.RemoveUsersFromRole(User[] users, string roleName)
        {
            if (users == null)
            {
                throw new ArgumentNullException("users");
            }
            if (string.IsNullOrEmpty(roleName))
            {
                throw new ArgumentNullException("roleName");
            }

            var userEntities = new List<UserEntity>();

            foreach (var user in users)
            {
                Account account;
                if (!m_AccountManager.TryGetAccountFromName(user.UserName, out account))
                {
                    // search for deleted users
                    var deletedAccount = m_AccessControlDataAccess.GetServerAccounts().Where(x => x.Name.Equals(user.UserName)).ToList();
                    // The stored-name match is ordinal and case-sensitive, unlike the
                    // service-account check below, so a name differing only in case ends here as
                    // unknown.
                    if (!deletedAccount.Any())
                    {
                        var cannotRemoveUserFault = new UnknownUserFault();
                        cannotRemoveUserFault.ExceptionMessage = "Cannot remove user \"" + user.UserName +
                                                                 "\" from role \"" + roleName +
                                                                 "\" because the user name is unknown.";
                        throw new FaultException<UnknownUserFault>(cannotRemoveUserFault);
                    }

                    // When several stored accounts share the name, the first one the store
                    // returned is used.
                    account = deletedAccount[0];
                }

                // Compared case-insensitively, so any casing of the service account name is
                // refused.
                if (string.Equals(account.Name, ProductInfo.ServiceAccountName,
                    StringComparison.InvariantCultureIgnoreCase))
                {
                    throw new FaultException<RemoveAccessRuleFault>(
                        new RemoveAccessRuleFault
                        {
                            ExceptionMessage =
                                "Cannot remove the service account from role \"" + roleName +
                                "\" because the user is admin."
                        });
                }

                // For the not deleted server accounts, the builtin administrators group cannot be removed from the role
                if (account.Sid == s_AdminsGroupSid)
                {
                    throw new FaultException<RemoveAccessRuleFault>(
                        new RemoveAccessRuleFault
                        {
                            ExceptionMessage =
                                "Cannot remove user \"" + user.UserName + "\" from role because the user is admin."
                        });
                }

                // The SID string is the key the store uses for user rows and role lookups.
                var uniqueId = account.Sid.ToString();

                Role serverRoleName;

                // Users whose stored role is missing or unparseable are skipped without error, so
                // removing a user who has no role is a no-op.
                if (!TryGetServerRoleFromSid(uniqueId, out serverRoleName))
                {
                    continue;
                }

                // Only the SID and role id matter for removal; name, type, project and groups are
                // filled with empty strings, -1 and null.
                var userEntity = new UserEntity(uniqueId, (int)serverRoleName, "", -1, "", null);
                userEntities.Add(userEntity);
            }

            // Only transactional failures are translated here; other store exceptions propagate
            // unchanged.
            try
            {
                // db operation
                m_AccessControlDataAccess.RemoveUsersFromRole(userEntities);
            }
            catch (DatabaseTransactionalException e)
            {
                throw new FaultException<InvalidTransactionalFault>(new InvalidTransactionalFault { ExceptionMessage = "Remove Users failed, " + e.Message });
            }
        }

        /// <summary>
        /// Same checks as RemoveUsersFromRole, but deleted users are looked up among stored project
        /// accounts and the role removed is the user's current role in projectId.
        /// </summary>
        void IAccessControlContract.RemoveProjectUsersFromRole(string projectId, User[] users, string roleName)
        {
            if (string.IsNullOrEmpty(projectId))
            {
                throw new ArgumentNullException("projectId");
            }
            if (users == null)
            {
                throw new ArgumentNullException("users");
            }
            if (string.IsNullOrEmpty(roleName))
            {
                throw new ArgumentNullException("roleName");
            }

            var userEntities = new List<UserEntity>();

            foreach (var user in users)
            {
                Account account;
                if (!m_AccountManager.TryGetAccountFromName(user.UserName, out account))
                {
                    // search for deleted users
                    var deletedAccount = m_AccessControlDataAccess.GetProjectAccounts().Where(x => x.Name.Equals(user.UserName)).ToList();
                    if (!deletedAccount.Any())
                    {
                        var cannotRemoveUserFault = new UnknownUserFault();
                        cannotRemoveUserFault.ExceptionMessage = "Cannot remove user \"" + user.UserName +
                                                                 "\" from role \"" + roleName +
                                                                 "\" because the user name is unknown.";
                        throw new FaultException<UnknownUserFault>(cannotRemoveUserFault);
                    }

                    account = deletedAccount[0];
                }

                if (string.Equals(account.Name, ProductInfo.ServiceAccountName, StringComparison.InvariantCultureIgnoreCase))
                {
                    throw new FaultException<RemoveAccessRuleFault>(
                        new RemoveAccessRuleFault
                        {
                            ExceptionMessage =
                                "Cannot remove the service account from role \"" + roleName +
                                "\" because the user is admin."
                        });
                }

                // For the not deleted server accounts, the builtin administrators group cannot be removed from the role
                if (account.Sid == s_AdminsGroupSid)
                {
                    throw new FaultException<RemoveAccessRuleFault>(
                        new RemoveAccessRuleFault
                        {
                            ExceptionMessage =
                                "Cannot remove user \"" + user.UserName + "\" from role because the user is admin."
                        });
                }

                var uniqueId = account.Sid.ToString();

                Role projectRoleName;

                // A user with no role in this project is skipped, even if they hold a server-level
                // role.
                if (!TryGetProjectRoleFromSid(uniqueId, projectId, out projectRoleName))
                {
                    continue;
                }

                // Carries projectId so the store removes the project-scoped assignment.
                var userEntity = new UserEntity(uniqueId, (int)projectRoleName, "", -1, projectId, null);
                userEntities.Add(userEntity);
            }

            try
            {
                // db operation
                m_AccessControlDataAccess.RemoveProjectUsersFromRole(userEntities);
            }
            catch (DatabaseTransactionalException e)
            {
                throw new FaultException<InvalidTransactionalFault>(new InvalidTransactionalFault { ExceptionMessage = "Remove Project Users failed, " + e.Message });
            }
        }

        /// <summary>
        /// Unlike the other guards, only null is rejected; an empty role name reaches the store.
        /// </summary>
        string[] IAccessControlContract.GetUsersInRole(string roleName)
        {
            if (roleName == null)
            {
                throw new ArgumentNullException("roleName");
            }

            return m_AccessControlDataAccess.GetUsersInRole(roleName).ToArray();
        }

        /// <summary>
        /// Merges server-level members of the role with the project's own members, then drops
        /// server users who hold any role in this project, so their project assignment decides.
        /// List.Remove drops only the first occurrence: with server [A, B], project [B] and B
        /// holding a project role, allUsers [A, B, B] becomes [A, B]. projectId is not validated
        /// here.
        /// </summary>
        string[] IAccessControlContract.GetProjectUsersInRole(string projectId, string roleName)
        {
            // Calls through the interface because the implementation is explicit; this also
            // applies its null check on roleName.
            var serverUsers = ((IAccessControlContract) this).GetUsersInRole(roleName);
            var projectUsers = m_AccessControlDataAccess.GetProjectUsersInRole(projectId, roleName).ToArray();
            var allUsers = serverUsers.Concat(projectUsers).ToList();

            foreach (var serverUser in serverUsers)
            {
                if (m_AccessControlDataAccess.GetProjectRolesForUser(projectId, serverUser).Any())
                {
                    allUsers.Remove(serverUser);
                }
            }

            return allUsers.ToArray();
        }

        string[] IAccessControlContract.GetAllRoles()
        {
            return m_AccessControlDataAccess.GetAllRoles();
        }

        /// <summary>
        /// Returns the fixed plaintext that clients encrypt and send back to IsValidClient.
        /// </summary>
        string IAccessControlContract.GetServerSecureData()
        {
            return SharedKeyDataProvider.GetServerData;
        }

        /// <summary>
        /// Delegates to SharedKeyValidator, which decrypts the blob with this process's DPAPI
        /// protector and compares the result with the value GetServerSecureData returns.
        /// </summary>
        bool IAccessControlContract.IsValidClient(byte[] encryptedData)
        {
            return SharedKeyValidator.IsValidClient(encryptedData);
        }

        /// <summary>
        /// The projection is deferred, so contract objects are created when the caller enumerates
        /// the result, not when this method returns.
        /// </summary>
        IEnumerable<UserGroup> IAccessControlContract.GetGroupsAtServer()
        {
            return m_AccessControlDataAccess.GetGroupsAtServer()
                .Select((@group) => new UserGroup
                {
                    GroupName = @group.GroupName,
                    RoleId = @group.RoleId
                });
        }

        IEnumerable<UserGroup> IAccessControlContract.GetGroupsAtProject()
        {
            return m_AccessControlDataAccess.GetGroupsAtProject()
                .Select((@group) => new UserGroup
                {
                    GroupName = @group.GroupName,
                    RoleId = @group.RoleId
                });
        }

        /// <summary>
        /// Passed straight to the store; no argument checks are made here.
        /// </summary>
        IEnumerable<string> IAccessControlContract.GetRolesForGroupIds(IEnumerable<string> groupSids)
        {
            return m_AccessControlDataAccess.GetRolesForGroupIds(groupSids);
        }

        IEnumerable<string> IAccessControlContract.GetProjectRolesForGroupIds(IEnumerable<string> groupSids, string projectId)
        {
            return m_AccessControlDataAccess.GetProjectRolesForGroupIds(groupSids, projectId);
        }

        /// <summary>
        /// Resolves the requested role and its store id once, then for each user requires a live
        /// account and rejects users whose current role already ranks at or above the requested
        /// one. The default empty projectId marks server-level entities. Any failure throws before
        /// the list is returned, so no partial batch reaches the store.
        /// </summary>
        private List<UserEntity> GetUserEntitiesToAdd(IEnumerable<User> users, string roleName, string projectId = "")
        {
            Role role;
            // If roleName does not parse, role stays at its default value for the rank comparison
            // below.
            RoleParser.TryGetRole(roleName, out role);

            var userEntities = new List<UserEntity>();
            var roleId = m_AccessControlDataAccess.GetRoleId(roleName);

            // Only Role is important for the AC. Thats why only the Role is checked for adding a user.
            foreach (var user in users)
            {
                Account account;
                if (!m_AccountManager.TryGetAccountFromName(user.UserName, out account))
                {
                    throw new UnknownUserException("Cannot add user \"" + user.UserName +
                                                   "\" to role \"" + roleName +
                                                   "\" because the user name is unknown.");
                }

                Role currentRoleName;
                // Roles are compared by enum order; a missing or unparseable current role never
                // blocks the add.
                if (TryGetRole(user.Role, out currentRoleName) && currentRoleName >= role)
                {
                    throw new UserRoleException(
                        "User \"" + user.UserName + "\" is already assigned to the role \"" + user.Role + "\".");
                }

                var sid = account.Sid.ToString();

                // The account's resolved name is stored rather than the name the caller supplied,
                // and the user type is kept as its integer value.
                var userEntity = new UserEntity(sid, roleId, account.Name, (int)user.UserType, projectId,
                    GetUserGroups(user));
                userEntities.Add(userEntity);
            }
            return userEntities;
        }

        /// <summary>
        /// Reads the stored server role name for the SID and parses it; role is reset to default on
        /// failure so callers never see a partial value.
        /// </summary>
        private bool TryGetServerRoleFromSid(string uniqueId, out Role role)
        {
            var roleName = m_AccessControlDataAccess.GetRoleForUserId(uniqueId);
            if (RoleParser.TryGetRole(roleName, out role))
            {
                return true;
            }
            else
            {
                role = default(Role);
                return false;
            }
        }

        /// <summary>
        /// Project-scoped counterpart of TryGetServerRoleFromSid.
        /// </summary>
        private bool TryGetProjectRoleFromSid(string uniqueId, string projectId, out Role role)
        {
            var roleName = m_AccessControlDataAccess.GetProjectRoleForUserId(uniqueId, projectId);
            if (RoleParser.TryGetRole(roleName, out role))
            {
                return true;
            }
            else
            {
                role = default(Role);
                return false;
            }
        }

        /// <summary>
        /// Guards against null or empty names before parsing, returning false with the default
        /// role.
        /// </summary>
        private static bool TryGetRole(string roleName, out Role accountRole)
        {
            if (!string.IsNullOrEmpty(roleName))
            {
                return RoleParser.TryGetRole(roleName, out accountRole);
            }
            accountRole = default(Role);
            return false;
        }

        /// <summary>
        /// Copies each contract group into a data-access group entity with its name and role id;
        /// ToList materializes the copies at call time.
        /// </summary>
        private static List<UserGroupEntity> GetUserGroups(User user)
        {
            return user.UserGroups
                .Select((group) => new UserGroupEntity
                {
                    GroupName = group.GroupName,
                    RoleId = group.RoleId
                })
                .ToList();
        }
    }
}

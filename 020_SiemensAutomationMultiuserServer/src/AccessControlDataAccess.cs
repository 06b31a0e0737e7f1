/*
 * Stores and reads role assignments in the SQLite file AccessControl.db. Server-wide users live in
 * one table and per-project users in another, and each is tied to a role and a user type. The data
 * methods ask the injected query provider for a parameterized Query, run it through the inherited
 * QueryExecuter, and either copy rows into lists or add up the statement results. Most methods
 * hold one shared ReaderWriterLockSlim while they work: a read lock for lookups, and a write lock
 * for table creation and batch changes. When the lock is not granted within the configured timeout
 * they throw DatabaseBusyException. Batch writes run in one transaction and commit only when the
 * summed ExecuteNonQuery results equal the number of entities.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Security.Principal;
using System.Threading;
using Siemens.Automation.Multiuser.Server.Common;
using Siemens.Automation.Multiuser.Server.Common.Security;
using Account = Siemens.Automation.Multiuser.Server.Common.Security.Account;

namespace Siemens.Automation.Multiuser.Server.DataAccess
{
    internal class AccessControlDataAccess : DataAccessBase, IAccessControlDataAccess, IDisposable
    {
        private readonly IAccessControlQueryProvider m_QueryProvider;
        /// <summary>
        /// Built with the default no-recursion policy, so a method holding this lock must not call
        /// another locking method. AddDefaultUsers therefore calls its two locking methods one
        /// after the other instead of nesting them.
        /// </summary>
        private readonly ReaderWriterLockSlim m_ReaderWriterLock = new ReaderWriterLockSlim();
        /// <summary>
        /// Millisecond timeout passed to every TryEnter call. It is copied once here, so later
        /// changes to the config object are not seen.
        /// </summary>
        private readonly int m_AccessControlLockTimeOut;
        /// <summary>
        /// Message for a batch whose summed statement results differ from the entity count.
        /// </summary>
        private readonly string m_DbTransactionalExceptionMessage = "One of the user entity is not valid user entity.";

        /// <summary>
        /// The database path is resolved by DbStorage for the file name AccessControl.db and handed
        /// to the base class together with the upgrader.
        /// </summary>
        public AccessControlDataAccess(DbStorage dbStorage, IDatabaseUpgrader dbUpgrader, IAccessControlQueryProvider queryProvider, AccessControlTimeOutConfig timeOutConfig) : base(dbStorage.GetDbPath("AccessControl.db"), dbUpgrader)
        {
            m_QueryProvider = queryProvider;
            m_AccessControlLockTimeOut = timeOutConfig.AccessControlLockTimeOut;
        }

        protected override int DefaultDatabaseVersion
        {
            get { return DbVersions.CurrentVersion.MaxVersionPortal; }
        }
        protected override void CreateTable()
        {
            // The write lock keeps every locking reader and writer out while the tables are
            // created. The finally block releases it even if the batch fails.
            if (!m_ReaderWriterLock.TryEnterWriteLock(m_AccessControlLockTimeOut))
            {
                throw new DatabaseBusyException();
            }

            try
            {
                var query = m_QueryProvider.CreateTablesQuery();
                QueryExecuter.ExecuteNonQuery(query);
            }
            finally
            {
                m_ReaderWriterLock.ExitWriteLock();
            }
        }

        string[] IAccessControlDataAccess.GetAllRoles() 
        {
            // TryEnterReadLock returns false once the timeout expires. The throw sits before the
            // try, so the finally block never exits a lock that was not taken.
            if (!m_ReaderWriterLock.TryEnterReadLock(m_AccessControlLockTimeOut))
            {
                throw new DatabaseBusyException();
            }

            List<string> roles = new List<string>();
            try
            {
                // The query is built inside the try, so an exception from the provider still
                // releases the lock.
                var query = m_QueryProvider.GetAllRolesQuery();
                QueryExecuter.ExecuteReader(query, 
                    (reader) =>
                        {
                            // The callback runs once per row, so names are appended in query
                            // order: highest RoleId first, which puts Manager ahead of Member.
                            roles.Add(ReadString(reader, RoleTableConstants.RoleName.ToString()));
                        });
                // ToArray copies the names while the lock is still held.
                return roles.ToArray();
            }
            finally
            {
                m_ReaderWriterLock.ExitReadLock();
            }
        }

        int IAccessControlDataAccess.GetRoleId(string roleName)
        {
            if (!m_ReaderWriterLock.TryEnterReadLock(m_AccessControlLockTimeOut))
            {
                throw new DatabaseBusyException();
            }
            // If no row matches, the callback never runs and 0 is returned. The seeded role ids
            // start at 1.
            int roleId = 0;
            try
            {
                var query = m_QueryProvider.GetRoleIdQuery(roleName);
                QueryExecuter.ExecuteReader(query, 
                    (reader) => 
                        {
                            // If several rows match, each one overwrites the value, so the last
                            // row read wins.
                            roleId = Convert.ToInt32(reader[RoleTableConstants.RoleId.ToString()]);
                        });
                return roleId;
            }
            finally
            {
                m_ReaderWriterLock.ExitReadLock();
            }
        }

        int IAccessControlDataAccess.GetUserTypeId(string userTypeName)
        {
            if (!m_ReaderWriterLock.TryEnterReadLock(m_AccessControlLockTimeOut))
            {
                throw new DatabaseBusyException();
            }
            // Stays 0 when no UserType row has this name.
            int userTypeId = 0;
            try
            {
                var query = m_QueryProvider.GetUserTypeIdQuery(userTypeName);
                QueryExecuter.ExecuteReader(query,
                    (reader) =>
                    {
                        userTypeId = Convert.ToInt32(reader[UserTypeTableConstants.UserTypeId.ToString()]);
                    });
                return userTypeId;
            }
            finally
            {
                m_ReaderWriterLock.ExitReadLock();
            }
        }

        string[] IAccessControlDataAccess.GetUserTypes()
        {
            if (!m_ReaderWriterLock.TryEnterReadLock(m_AccessControlLockTimeOut))
            {
                throw new DatabaseBusyException();
            }
            List<string> userTypes = new List<string>();
            try
            {
                var query = m_QueryProvider.GetUserTypesQuery();
                QueryExecuter.ExecuteReader(query,
                    (reader) =>
                    {
                        userTypes.Add(ReadString(reader, UserTypeTableConstants.UserTypeName.ToString()));
                    });
                return userTypes.ToArray();
            }
            finally
            {
                m_ReaderWriterLock.ExitReadLock();
            }
        }

        string IAccessControlDataAccess.GetProjectRoleForUserId(string uniqueId, string projectId)
        {
            if (!m_ReaderWriterLock.TryEnterReadLock(m_AccessControlLockTimeOut))
            {
                throw new DatabaseBusyException();
            }
            // Empty string when no row matches. The ProjectUser primary key on ProjectId and
            // UniqueId allows at most one row.
            string role = string.Empty;
            try
            {
                // The provider takes projectId first, while this method receives uniqueId first.
                var query = m_QueryProvider.GetProjectRoleForUserIdQuery(projectId, uniqueId);
                QueryExecuter.ExecuteReader(query, 
                    (reader) => 
                        {
                            role = ReadString(reader, RoleTableConstants.RoleName.ToString());
                        });
                return role;
            }
            finally
            {
                m_ReaderWriterLock.ExitReadLock();
            }
        }

        IEnumerable<string> IAccessControlDataAccess.GetProjectRolesForUser(string projectId, string userName)
        {
            if (!m_ReaderWriterLock.TryEnterReadLock(m_AccessControlLockTimeOut))
            {
                throw new DatabaseBusyException();
            }
            List<string> roles = new List<string>();
            try
            {
                // Matches by UserName rather than by SID, so several SIDs sharing one name can
                // yield several roles.
                var query = m_QueryProvider.GetProjectRolesForUserQuery(projectId, userName);
                QueryExecuter.ExecuteReader(query, 
                    (reader) =>
                        {
                            roles.Add(ReadString(reader, RoleTableConstants.RoleName.ToString()));
                        });
                // The list is filled while the lock is held, so the caller enumerates a finished
                // copy after the lock has been released.
                return roles;
            }
            finally
            {
                m_ReaderWriterLock.ExitReadLock();
            }
        }

        IEnumerable<string> IAccessControlDataAccess.GetProjectUsersInRole(string projectId, string roleName)
        {
            if (!m_ReaderWriterLock.TryEnterReadLock(m_AccessControlLockTimeOut))
            {
                throw new DatabaseBusyException();
            }
            List<string> users = new List<string>();
            try
            {
                var query = m_QueryProvider.GetProjectUsersInRoleQuery(projectId, roleName);
                QueryExecuter.ExecuteReader(query, 
                    (reader) =>
                        {
                            // Reads the name column of the ProjectUser table, not of ServerUser.
                            users.Add(ReadString(reader, ProjectUserTableContants.UserName.ToString()));
                        });
                return users;
            }
            finally
            {
                m_ReaderWriterLock.ExitReadLock();
            }
        }

        void IAccessControlDataAccess.AddProjectUsersToRole(List<UserEntity> userEntities)
        {
            if (userEntities == null)
            {
                throw new ArgumentNullException("userEntities");
            }
            // The write lock is held for the whole batch, so no locking reader sees a half-applied
            // set of inserts.
            if (!m_ReaderWriterLock.TryEnterWriteLock(m_AccessControlLockTimeOut))
            {
                throw new DatabaseBusyException();
            }
            try
            {
                // Every insert shares this transaction. If the method leaves before Commit, the
                // batch is not committed.
                using (var transQueryExec = QueryExecuter.BeginTransaction())
                {
                    int projectUsersAdded = 0;
                    foreach (UserEntity user in userEntities)
                    {
                        // A second row with the same ProjectId and UniqueId breaks the ProjectUser
                        // primary key and raises an SQLiteException, handled below.
                        var query = m_QueryProvider.AddProjectUserToRoleQuery(user.ProjectId, user.UniqueId, user.UserName, user.RoleId, user.UserTypeId);
                        int sucess = transQueryExec.ExecuteNonQuery(query);
                        projectUsersAdded = projectUsersAdded + sucess;
                    }
                    // Example: three entities whose inserts return 1, 1 and 0 add up to 2. Since 2
                    // is not 3, the method throws before Commit.
                    if (projectUsersAdded != userEntities.Count)
                    {
                        throw new DatabaseTransactionalException(m_DbTransactionalExceptionMessage);
                    }

                    transQueryExec.Commit();
                }
            }
            catch (SQLiteException e)
            {
                // A SQLite error whose ErrorCode equals UniqueConstraint becomes
                // DatabaseConstraintException, and here its message is dropped. The count-mismatch
                // exception thrown above is not an SQLiteException, so it passes this catch
                // unchanged.
                if (e.ErrorCode == (int)ExceptionErrorCodes.UniqueConstraint)
                {
                    throw new DatabaseConstraintException();
                }

                // Any other SQLite error is rethrown as DatabaseTransactionalException carrying
                // the SQLite message.
                throw new DatabaseTransactionalException(e.Message);
            }
            finally
            {
                // Runs after the catch has rethrown, so the write lock is released on every path.
                m_ReaderWriterLock.ExitWriteLock();
            }
        }

        void IAccessControlDataAccess.RemoveProjectUsersFromRole(List<UserEntity> userEntities)
        {
            if(userEntities == null)
            {
                throw new ArgumentNullException("userEntities");
            }
            if (!m_ReaderWriterLock.TryEnterWriteLock(m_AccessControlLockTimeOut))
            {
                throw new DatabaseBusyException();
            }
            try
            {
                using (TransactionalQueryExecutor transQueryExec = QueryExecuter.BeginTransaction())
                {
                    int projectUsersAdded = 0;
                    foreach(UserEntity user in userEntities)
                    {
                        // The delete also requires a matching RoleId, so an entity naming a role
                        // the user does not hold removes nothing.
                        var query = m_QueryProvider.RemoveProjectUserFromRoleQuery(user.ProjectId, user.UniqueId, user.RoleId);
                        int sucess = transQueryExec.ExecuteNonQuery(query);
                        projectUsersAdded = projectUsersAdded + sucess;
                    }
                    // Example: removing the same user twice in one list gives 1 and then 0, a
                    // total of 1 against a count of 2, so nothing is committed.
                    if(projectUsersAdded != userEntities.Count)
                    {
                        throw new DatabaseTransactionalException(m_DbTransactionalExceptionMessage);
                    }
                    transQueryExec.Commit();
                }
            } 
            finally
            {
                m_ReaderWriterLock.ExitWriteLock();
            }        
        }

        string IAccessControlDataAccess.GetRoleForUserId(string uniqueId)
        {
            if (!m_ReaderWriterLock.TryEnterReadLock(m_AccessControlLockTimeOut))
            {
                throw new DatabaseBusyException();
            }
            // Empty string when the SID has no ServerUser row. The ServerUser primary key on
            // UniqueId allows at most one row.
            string role = string.Empty;
            try
            {
                var query = m_QueryProvider.GetRoleForUserQuery(uniqueId);
                QueryExecuter.ExecuteReader(query, 
                    (reader) =>
                        {
                            role = ReadString(reader, RoleTableConstants.RoleName.ToString());
                        });
                return role;
            } 
            finally
            {
                m_ReaderWriterLock.ExitReadLock();
            }
        }

        IEnumerable<string> IAccessControlDataAccess.GetRolesForUserName(string userName)
        {
            if (!m_ReaderWriterLock.TryEnterReadLock(m_AccessControlLockTimeOut))
            {
                throw new DatabaseBusyException();
            }
            List<string> roles = new List<string>();
            try
            {
                // Name-based lookup, so every ServerUser row with this name contributes its role.
                var query = m_QueryProvider.GetRoleForUserNameQuery(userName);
                QueryExecuter.ExecuteReader(query, (reader) =>
                {
                    roles.Add(ReadString(reader, RoleTableConstants.RoleName.ToString()));
                });
                return roles;
            }
            finally
            {
                m_ReaderWriterLock.ExitReadLock();
            }
        }

        IEnumerable<string> IAccessControlDataAccess.GetUsersInRole(string roleName)
        {
            if (!m_ReaderWriterLock.TryEnterReadLock(m_AccessControlLockTimeOut))
            {
                throw new DatabaseBusyException();
            }
            List<string> users = new List<string>();
            try
            {
                var query = m_QueryProvider.GetUsersInRoleQuery(roleName);
                QueryExecuter.ExecuteReader(query, 
                    (reader) =>
                        {
                            // Reads the name column of the ServerUser table.
                            users.Add(ReadString(reader, ServerUserTableConstants.UserName.ToString()));
                        });
                return users;
            } 
            finally
            {
                m_ReaderWriterLock.ExitReadLock();
            }
        }

        /// <summary>
        /// ServerUser is keyed by UniqueId, so adding a SID that already has a server role fails
        /// with a constraint error. An empty list runs no insert, and 0 equals 0, so an empty
        /// transaction is committed.
        /// </summary>
        void IAccessControlDataAccess.AddUsersToRole(List<UserEntity> userEntities)
        {
            if (userEntities == null)
            {
                throw new ArgumentNullException("userEntities");
            }
            if (!m_ReaderWriterLock.TryEnterWriteLock(m_AccessControlLockTimeOut))
            {
                throw new DatabaseBusyException();
            }
            try
            {
                using (var transQueryExec = QueryExecuter.BeginTransaction())
                {
                    int serverUserAdded = 0;
                    foreach (UserEntity user in userEntities)
                    {
                        var query = m_QueryProvider.AddUserToRoleQuery(user.UniqueId, user.UserName, user.UserTypeId, user.RoleId);
                        int sucess = transQueryExec.ExecuteNonQuery(query);
                        serverUserAdded = serverUserAdded + sucess;
                    }

                    if (serverUserAdded != userEntities.Count)
                    {
                        throw new DatabaseTransactionalException(m_DbTransactionalExceptionMessage);
                    }

                    transQueryExec.Commit();
                }
            }
            catch (SQLiteException e)
            {
                if (e.ErrorCode == (int)ExceptionErrorCodes.UniqueConstraint)
                {
                    // Unlike the project variant, this keeps the SQLite message.
                    throw new DatabaseConstraintException(e.Message);
                }

                throw new DatabaseTransactionalException(e.Message);
            }
            finally
            {
                m_ReaderWriterLock.ExitWriteLock();
            }
        }

        void IAccessControlDataAccess.RemoveUsersFromRole(List<UserEntity> userEntities)
        {
            if(userEntities == null)
            {
                throw new ArgumentNullException("userEntities");
            }
            if (!m_ReaderWriterLock.TryEnterWriteLock(m_AccessControlLockTimeOut))
            {
                throw new DatabaseBusyException();
            }
            try
            {
                int serverUserAdded = 0;
                using (TransactionalQueryExecutor transQueryExec = QueryExecuter.BeginTransaction())
                {
                    foreach(UserEntity user in userEntities)
                    {
                        var query = m_QueryProvider.RemoveUserFromRoleQuery(user.UniqueId, user.RoleId);
                        int sucess = transQueryExec.ExecuteNonQuery(query);
                        serverUserAdded = serverUserAdded + sucess;
                    }

                    // The same rule as the project removal: every entity must report a removed
                    // row, or the whole batch is abandoned.
                    if (serverUserAdded != userEntities.Count)
                    {
                        throw new DatabaseTransactionalException(m_DbTransactionalExceptionMessage);
                    }

                    transQueryExec.Commit();
                }
            } 
            finally
            {
                m_ReaderWriterLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Collects the roles of every listed group SID that has a server row, one entry per
        /// matched row.
        /// </summary>
        IEnumerable<string> IAccessControlDataAccess.GetRolesForGroupIds(IEnumerable<string> groupSids)
        {
            if (!m_ReaderWriterLock.TryEnterReadLock(m_AccessControlLockTimeOut))
            {
                throw new DatabaseBusyException();
            }
            List<string> roles = new List<string>();
            try
            {
                // A null groupSids makes the provider throw inside the try, so the lock is still
                // released.
                var query = m_QueryProvider.GetRoleForGroupsQuery(groupSids);
                QueryExecuter.ExecuteReader(query, 
                    (reader) =>
                        {
                            roles.Add(ReadString(reader, RoleTableConstants.RoleName.ToString()));
                        });
                return roles;
            }
            finally
            {
                m_ReaderWriterLock.ExitReadLock();
            }
        }

        IEnumerable<string> IAccessControlDataAccess.GetProjectRolesForGroupIds(IEnumerable<string> groupSids, string projectId)
        {
            if (!m_ReaderWriterLock.TryEnterReadLock(m_AccessControlLockTimeOut))
            {
                throw new DatabaseBusyException();
            }
            List<string> roles = new List<string>();
            try
            {
                var query = m_QueryProvider.GetProjectRoleForGroupsQuery(groupSids, projectId);
                QueryExecuter.ExecuteReader(query, 
                    (reader) =>
                {
                    roles.Add(ReadString(reader, RoleTableConstants.RoleName.ToString()));
                });
                return roles;
            }
            finally
            {
                m_ReaderWriterLock.ExitReadLock();
            }
        }

        /// <summary>
        /// Turns every ServerUser row into an Account built from its SID and name.
        /// </summary>
        IEnumerable<Account> IAccessControlDataAccess.GetServerAccounts()
        {
            if (!m_ReaderWriterLock.TryEnterReadLock(m_AccessControlLockTimeOut))
            {
                throw new DatabaseBusyException();
            }
            var accounts = new List<Account>();
            try
            {
                var query = m_QueryProvider.GetServerUsersQuery();
                QueryExecuter.ExecuteReader(query, 
                    (reader) =>
                        {
                            string userName = ReadString(reader, ServerUserTableConstants.UserName.ToString());
                            string uniqueId = ReadString(reader, ServerUserTableConstants.UniqueId.ToString());
                            // SecurityIdentifier throws ArgumentException when UniqueId is not a
                            // valid SID string. The exception leaves the callback, and the finally
                            // block still frees the lock.
                            accounts.Add(new Account(new SecurityIdentifier(uniqueId), userName));
                        });
                return accounts;
            }
            finally
            {
                m_ReaderWriterLock.ExitReadLock();
            }
        }

        /// <summary>
        /// Reads ProjectUser rows from all projects, so a SID listed in two projects yields two
        /// accounts.
        /// </summary>
        IEnumerable<Account> IAccessControlDataAccess.GetProjectAccounts()
        {
            var accounts = new List<Account>();
            var query = m_QueryProvider.GetProjectUsersQuery();
            QueryExecuter.ExecuteReader(query, 
                (reader) =>
                    {
                        string userName = ReadString(reader, ProjectUserTableContants.UserName.ToString());
                        string uniqueId = ReadString(reader, ProjectUserTableContants.UniqueId.ToString());
                        accounts.Add(new Account(new SecurityIdentifier(uniqueId), userName));
                    });
            return accounts;
        }

        /// <summary>
        /// Returns only ServerUser rows whose user type id is 2 or 3, each paired with its role id.
        /// </summary>
        IEnumerable<UserGroup> IAccessControlDataAccess.GetGroupsAtServer()
        {
            var accounts = new List<UserGroup>();
            var query = m_QueryProvider.GetGroupsQuery();
            QueryExecuter.ExecuteReader(query, 
                (reader) =>
                    {
                        string userName = ReadString(reader, ServerUserTableConstants.UserName.ToString());
                        // The role id goes through ReadString and back to int, so a stored 3
                        // becomes "3" and then 3.
                        int roleId = Convert.ToInt32(ReadString(reader, RoleTableConstants.RoleId.ToString()));
                        accounts.Add(new UserGroup() { GroupName = userName, RoleId = roleId });
                    });
            return accounts;
        }

        /// <summary>
        /// The same group listing as GetGroupsAtServer, but taken from ProjectUser rows across all
        /// projects.
        /// </summary>
        IEnumerable<UserGroup> IAccessControlDataAccess.GetGroupsAtProject()
        {
            var accounts = new List<UserGroup>();
            var query = m_QueryProvider.GetGroupsAtProjectQuery();
            QueryExecuter.ExecuteReader(query,
                (reader) =>
                {
                    string userName = ReadString(reader, ProjectUserTableContants.UserName.ToString());
                    int roleId = Convert.ToInt32(ReadString(reader, RoleTableConstants.RoleId.ToString()));
                    accounts.Add(new UserGroup() { GroupName = userName, RoleId = roleId });
                });
            return accounts;
        }

        /// <summary>
        /// Seeds the given users only while no server user holds the Manager role. On a later
        /// start, the Manager added the first time makes this a no-op and the list is ignored.
        /// </summary>
        void IAccessControlDataAccess.AddDefaultUsers(List<UserEntity> userEntities)
        {
            // Both calls go through the interface to the explicit implementations. The read lock
            // taken inside GetUsersInRole is released before AddUsersToRole asks for the write
            // lock.
            var managers = (this as IAccessControlDataAccess).GetUsersInRole("Manager");
            if (!managers.Any())
            {
                (this as IAccessControlDataAccess).AddUsersToRole(userEntities);
            }
        }

        /// <summary>
        /// Maps a DBNull column to an empty string and any other value to its ToString form, for
        /// example an integer 3 to "3".
        /// </summary>
        private static string ReadString(IDataReader reader, string columnName)
        {
            var result = reader[columnName];
            if (result != DBNull.Value)
            {
                return result.ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// Releases the lock's OS resources. After this, calls that use the lock throw
        /// ObjectDisposedException.
        /// </summary>
        public void Dispose()
        {
            if(m_ReaderWriterLock != null)
            {
                m_ReaderWriterLock.Dispose();
            }
        }
    }
}

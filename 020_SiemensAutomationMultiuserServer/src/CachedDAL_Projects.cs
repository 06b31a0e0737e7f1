/*
 * Stores project entries in the projects.db database and reads them back, building each query
 * through an injected query provider and running it with the base class's QueryExecuter. Every
 * public operation first takes the one shared reader-writer lock within the configured timeout,
 * throws DatabaseBusyException when it cannot, and releases the lock in a finally block. Read-only
 * queries take the read lock and mutating ones take the write lock. Project creation holds an
 * upgradeable lock, so the project-count check and the insert happen as one step. Result rows
 * become ProjectRecord objects through a single mapping method that finds columns by the names the
 * provider returns.
 */
namespace Siemens.Automation.Multiuser.Server.DataAccess
{
    using System;
    using System.Linq;
    using System.Threading;

    internal sealed class ProjectDataAccess : DataAccessBase, IProjectDataAccess, IDisposable
    {
        #region Member fields

        /// <summary>
        /// Upper bound on projects in the Created or ReadyToBeUsed states; creation is refused once
        /// the count reaches it.
        /// </summary>
        private readonly int m_MaxAllowedProjectNumber;
        /// <summary>
        /// Lock wait in milliseconds passed to every TryEnter call; -1 waits without limit, and 0
        /// fails at once if the lock is taken.
        /// </summary>
        private readonly int m_ProjectLockTimeOut;
        /// <summary>
        /// Source of all SQL text and column names; this class holds no SQL of its own.
        /// </summary>
        private readonly IProjectQueryProvider m_QueryProvider;

        // shared lock for read and writer locks
        private readonly ReaderWriterLockSlim m_ReaderWriterLock = new ReaderWriterLockSlim();

        #endregion Member fields

        #region Construction

        /// <summary>
        /// Fixes the database path to projects.db in the storage location and copies the limit,
        /// timeout and provider; nothing is read from the database here.
        /// </summary>
        public ProjectDataAccess(DbStorage dbStorage, ProjectRepositoryResourceLimits dataAccessResourceLimits, ProjectRepositoryTimeOutConfig timeOutConfig, IProjectQueryProvider queryProvider, IDatabaseUpgrader dbUpgrader)
            : base(dbStorage.GetDbPath("projects.db"), dbUpgrader)
        {
            m_MaxAllowedProjectNumber = dataAccessResourceLimits.NumberOfAllowedProjects;
            m_ProjectLockTimeOut = timeOutConfig.ProjectLockTimeOut;
            m_QueryProvider = queryProvider;
        }

        #endregion Construction

        #region Public Methods

        /// <summary>
        /// Passes the states to the provider's query and returns the first column of each result
        /// row in reader order; an empty array comes back when no row matches.
        /// </summary>
        public string[] GetProjects(params ProjectState[] states)
        {
            // Lock acquisition stays outside the try, so the finally block never exits a lock that
            // this thread did not enter.
            if (!m_ReaderWriterLock.TryEnterReadLock(m_ProjectLockTimeOut))
            {
                throw new DatabaseBusyException();
            }

            var projectList = new System.Collections.Generic.List<string>();

            try
            {
                var query = m_QueryProvider.GetProjectsQuery(states);
                // The callback runs once per row, so the list fills in row order before the array
                // is made.
                QueryExecuter.ExecuteReader(query, (projectDataReader) =>
                {
                    projectList.Add(projectDataReader.GetString(0));
                });
                return projectList.ToArray();
            }
            finally
            {
                m_ReaderWriterLock.ExitReadLock();
            }
        }

        /// <summary>
        /// get all projects info from Database repository
        /// </summary>
        public System.Collections.Generic.List<ProjectRecord> GetProjectInfos()
        {
            if (!m_ReaderWriterLock.TryEnterReadLock(m_ProjectLockTimeOut))
            {
                throw new DatabaseBusyException();
            }

            var projectList = new System.Collections.Generic.List<ProjectRecord>();

            try
            {
                var query = m_QueryProvider.GetProjectInfosQuery();
                // Each row becomes a ProjectRecord through RowToProjectRecord, and the list is
                // handed back as built.
                QueryExecuter.ExecuteReader(query, projectDataReader => projectList.Add(this.RowToProjectRecord(projectDataReader)));
                return projectList;
            }
            finally
            {
                m_ReaderWriterLock.ExitReadLock();
            }
        }

        /// <summary>
        /// update project details in database repository
        /// here project details is json string of serialized object and it is opaque at server side 
        /// </summary>
        /// <param name="projectName">Project name</param>
        /// <param name="jsonData">Project details in json format</param>
        /// <returns>Number of records updated</returns>
        public int UpdateProject(string projectName, string jsonData)
        {
            // The exclusive write lock makes readers and writers on this instance wait until the
            // update finishes or their timeout ends.
            if (!m_ReaderWriterLock.TryEnterWriteLock(m_ProjectLockTimeOut))
            {
                throw new DatabaseBusyException();
            }

            try
            {
                var query = m_QueryProvider.UpdateProjectQuery(projectName, jsonData);
                // The affected-row count is returned as is; 0 means no row matched the name and is
                // not treated as an error.
                return QueryExecuter.ExecuteNonQuery(query);
            }
            finally
            {
                m_ReaderWriterLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// delete project entry from database repository
        /// </summary>
        /// <param name="projectName">project name</param>
        /// <returns>number of records deleted</returns>
        public int DeleteProject(string projectName)
        {
            if (!m_ReaderWriterLock.TryEnterWriteLock(m_ProjectLockTimeOut))
            {
                throw new DatabaseBusyException();
            }

            try
            {
                var query = m_QueryProvider.DeleteProjectQuery(projectName);
                // A count of 0 means no project had that name; no exception is raised, so callers
                // must check the count.
                return QueryExecuter.ExecuteNonQuery(query);
            }
            finally
            {
                m_ReaderWriterLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// create project entry in database repository.
        /// 
        /// If the project is already existing we receive a Sqlite exception.
        /// A corresponding DatabaseConstraintException is thrown.
        /// </summary>
        /// <param name="projectName">project name</param>
        /// <param name="json">project json</param>
        /// <returns>true if the project has been created, false if max project count is reached</returns>
        public bool TryCreateProject(string projectName, string json)
        {
            //Only one reader or writer should be present in the function.
            if (!m_ReaderWriterLock.TryEnterUpgradeableReadLock(m_ProjectLockTimeOut))
            {
                throw new DatabaseBusyException();
            }

            try
            {
                // Only Created and ReadyToBeUsed projects count toward the limit. Example: with a
                // limit of 10 and 10 such projects, the method returns false without inserting
                // anything.
                if (IsReachedMaxProjectCount())
                {
                    return false;
                }


                // Only one thread can hold the upgradeable lock at a time. Upgrading from it
                // therefore keeps another creator from passing the count check between this check
                // and the insert.
                if (!m_ReaderWriterLock.TryEnterWriteLock(m_ProjectLockTimeOut))
                {
                    throw new DatabaseBusyException();
                }

                try
                {
                    var query = m_QueryProvider.CreateProjectQuery(projectName, json);

                    // True when the insert changed at least one row.
                    return QueryExecuter.ExecuteNonQuery(query) != 0;
                }
                finally
                {
                    // This runs before the outer finally releases the upgradeable lock, because
                    // the write lock was entered from the upgradeable lock.
                    m_ReaderWriterLock.ExitWriteLock();
                }
            }
            catch (System.Data.SQLite.SQLiteException e)
            {
                // A constraint violation, such as a duplicate project name, becomes
                // DatabaseConstraintException, and any other SQLite error is rethrown unchanged.
                // The catch also covers errors raised by the count check.
                if (e.ErrorCode == (int)System.Data.SQLite.SQLiteErrorCode.Constraint)
                {
                    throw new DatabaseConstraintException();
                }
                else
                {
                    throw;
                }
            }
            finally
            {
                m_ReaderWriterLock.ExitUpgradeableReadLock();
            }
        }

        /// <summary>update the contract version associated with a given project</summary>
        /// <param name="projectName">name of the project to check</param>
        /// <param name="projectVersion">project version</param>
        /// <returns>Number of records updated</returns>
        public int UpdateProjectContractVersion(string projectName, int projectVersion)
        {
            // Returns the number of rows changed by the contract-version update; 0 when no project
            // has the name.
            if (!m_ReaderWriterLock.TryEnterWriteLock(m_ProjectLockTimeOut))
            {
                throw new DatabaseBusyException();
            }

            try
            {
                var query = m_QueryProvider.UpdateProjectContractVersionQuery(projectName, projectVersion);
                return QueryExecuter.ExecuteNonQuery(query);
            }
            finally
            {
                m_ReaderWriterLock.ExitWriteLock();
            }
        }


        /// <summary>verify whether the state of the project is one of the given permitted states</summary>
        /// <param name="projectName">name of the project to check</param>
        /// <param name="permitedStates">list of permitted states</param>
        /// <param name="currentState">current project state</param>
        /// <returns>true if the project is in the permited state, false otherwise</returns>
        public bool VerifyState(string projectName, ProjectState[] permitedStates, out ProjectState currentState)
        {
            if (!m_ReaderWriterLock.TryEnterReadLock(m_ProjectLockTimeOut))
            {
                throw new DatabaseBusyException();
            }

            try
            {
                // These defaults hold when the query returns no row, so a missing project reports
                // state None and false.
                var state = ProjectState.None;
                var isVerified = 0;
                var query = m_QueryProvider.VerifyStateQuery(projectName, permitedStates);
                QueryExecuter.ExecuteReader(query, (projectDataReader) =>
                {
                    // The state column is read as text and parsed by Enum.Parse, which accepts a
                    // member name or a number string. With several rows the last row wins.
                    state = (ProjectState)Enum.Parse(
                      typeof(ProjectState),
                      projectDataReader[m_QueryProvider.GetColumnName(ProjectColumn.State)].ToString());
                    // Column index 1 holds the verification flag; any non-zero value counts as
                    // verified.
                    isVerified = int.Parse(projectDataReader[1].ToString());
                });
                currentState = state;
                return isVerified != 0;
            }
            finally
            {
                m_ReaderWriterLock.ExitReadLock();
            }
        }

        /// <summary>try to update the state of the project</summary>
        /// <param name="projectName">name of the project</param>
        /// <param name="targetState">target state</param>
        /// <param name="previousState">state before update</param>
        /// <returns>true if the state was update</returns>
        public bool TryUpdateState(string projectName, ProjectState targetState, out ProjectState previousState)
        {
            // The write lock is held across both the read of the old state and the update, so no
            // other call on this instance can change the state between them.
            if (!m_ReaderWriterLock.TryEnterWriteLock(m_ProjectLockTimeOut))
            {
                throw new DatabaseBusyException();
            }

            try
            {

                // Assigned first so the out parameter is set even when no row is found; it then
                // stays None.
                previousState = ProjectState.None;

                var readQuery = m_QueryProvider.GetProjectInfoQuery(projectName);
                var updateQuery = m_QueryProvider.UpdateProjectStateQuery(projectName, targetState);
                ProjectRecord projectInfo = null;

                QueryExecuter.ExecuteReader(readQuery, (projectDataReader) =>
                {
                    projectInfo = this.RowToProjectRecord(projectDataReader);
                });

                if (projectInfo != null)
                {
                    previousState = projectInfo.State;
                }

                // The update runs even when the read found no row; the result is true only if a
                // row changed.
                return QueryExecuter.ExecuteNonQuery(updateQuery) != 0;
            }
            finally
            {
                m_ReaderWriterLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Wraps the internal lookup in a read lock, since the internal form takes no lock of its
        /// own.
        /// </summary>
        public bool TryGetProjectInfo(string projectName, out ProjectRecord projectRecord)
        {
            if (!m_ReaderWriterLock.TryEnterReadLock(m_ProjectLockTimeOut))
            {
                throw new DatabaseBusyException();
            }

            try
            {
                return TryGetProjectInfoInternal(projectName, out projectRecord);
            }
            finally
            {
                m_ReaderWriterLock.ExitReadLock();
            }
        }

        #endregion Public Methods

        #region DataAccessBase Implementation

        protected override int DefaultDatabaseVersion
        {
            get
            {
                return DbVersions.CurrentVersion.MaxVersionPortal;
            }
        }

        #endregion DataAccessBase Implementation

        #region Private Methods

        /// <summary>
        /// With several rows the last one is kept; no row leaves the record null and the result
        /// false.
        /// </summary>
        private bool TryGetProjectInfoInternal(string projectName, out ProjectRecord projectRecord)
        {
            ProjectRecord record = null;
            var query = m_QueryProvider.GetProjectInfoQuery(projectName);
            QueryExecuter.ExecuteReader(query, (projectDataReader) =>
            {
                record = this.RowToProjectRecord(projectDataReader);
            });
            projectRecord = record;
            return projectRecord != null;
        }
        /// <summary>
        /// A database NULL in the name or JSON column arrives as DBNull.Value, which passes the
        /// null check and whose ToString gives an empty string. A NULL contract version becomes 0.
        /// </summary>
        private ProjectRecord RowToProjectRecord(System.Data.IDataReader projectDataReader)
        {
            return new ProjectRecord
            {
                ProjectName = projectDataReader[m_QueryProvider.GetColumnName(ProjectColumn.ProjectName)] != null ? projectDataReader[m_QueryProvider.GetColumnName(ProjectColumn.ProjectName)].ToString() : string.Empty,
                JsonData = projectDataReader[m_QueryProvider.GetColumnName(ProjectColumn.Json)] != null ? projectDataReader[m_QueryProvider.GetColumnName(ProjectColumn.Json)].ToString() : string.Empty,
                State = (ProjectState)System.Convert.ToInt32(projectDataReader[m_QueryProvider.GetColumnName(ProjectColumn.State)]),
                ProjectContractVersion = projectDataReader[m_QueryProvider.GetColumnName(ProjectColumn.ProjectContractVersion)] != DBNull.Value ?
                    Convert.ToInt32(projectDataReader[m_QueryProvider.GetColumnName(ProjectColumn.ProjectContractVersion)]) : 0
            };
        }

        /// <summary>
        /// Called while TryCreateProject holds the upgradeable lock, and enters the read lock
        /// through GetProjects. Because the test is &gt;=, a count equal to the limit already
        /// counts as reached.
        /// </summary>
        private bool IsReachedMaxProjectCount()
        {
            return GetProjects(new[] { ProjectState.Created, ProjectState.ReadyToBeUsed }).Count() >= m_MaxAllowedProjectNumber;
        }

        #endregion Private Methods

        #region Database Helper Methods

        /// <summary>
        /// Runs the provider's table-creation query and discards the affected-row count.
        /// </summary>
        protected override void CreateTable()
        {
            var query = m_QueryProvider.CreateTableQuery();
            QueryExecuter.ExecuteNonQuery(query);
        }

        #endregion Database Helper Methods

        #region IDisposable members

        /// <summary>
        /// ReaderWriterLockSlim throws if any thread still holds the lock when it is disposed, so
        /// no call may be in progress at this point.
        /// </summary>
        public void Dispose()
        {
            if (this.m_ReaderWriterLock != null)
            {
                this.m_ReaderWriterLock.Dispose();
            }
        }

        #endregion IDisposable members
    }

    /// <summary>project detail with json project detail</summary>
    public class ProjectRecord
    {
        public virtual string ProjectName { get; set; }

        public virtual string JsonData { get; set; }

        public virtual ProjectState State { get; set; }

        /// <summary>
        /// Set to 0 when the database column holds NULL.
        /// </summary>
        public virtual int ProjectContractVersion { get; set; }
    }
}

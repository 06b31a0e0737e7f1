/*
 * Stores workspace rows in the workspace.db database through the base class's QueryExecuter, with
 * all SQL and column names taken from an injected query provider. A new workspace gets the lowest
 * free id between 0 and the configured limit minus one, found by scanning the active rows. Custom
 * data uses change tickets: each successful update stores a fresh GUID, and a failed update is
 * reported as an outdated ticket or as a missing workspace. Path, revision and delete calls treat
 * a zero row count as a missing workspace. No locking happens in this class.
 */
namespace Siemens.Automation.Multiuser.Server.DataAccess
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using global::Ninject;

    internal class WorkspaceDataAccess : DataAccessBase, IWorkspaceDataAccess
    {
        /// <summary>
        /// Revision given to new workspaces and to rows whose revision columns are NULL.
        /// </summary>
        private const int DefaultRevisionNumber = 1;
        private readonly IWorkspaceQueryProvider m_WorkspaceQueryProvider;
        /// <summary>
        /// Size of the id range; ids run from 0 to this value minus one.
        /// </summary>
        private readonly int m_NumberOfAllowedWorkspaces;

        public WorkspaceDataAccess(DbStorage dbStorage, ProjectResourceLimits dataAccessResourceLimits, IWorkspaceQueryProvider workspaceQueryProvider, IDatabaseUpgrader dbUpgrader)
            : base(dbStorage.GetDbPath("workspace.db"), dbUpgrader)
        {
            m_NumberOfAllowedWorkspaces = dataAccessResourceLimits.NumberOfAllowedWorkspaces;
            m_WorkspaceQueryProvider = workspaceQueryProvider;
        }

        /// <summary>
        /// When no free id exists, the out record is null and false is returned. Otherwise the
        /// record is built before the insert, so it is set even if the insert changes no row.
        /// </summary>
        public bool TryCreateWorkspace(string machineName, string localPath, out WorkspaceRecordV15 workspaceRecord)
        {
            int workspaceId;
            if (!TryGetWorkspaceId(out workspaceId))
            {
                workspaceRecord = null;
                return false;
            }
            workspaceRecord = new WorkspaceRecordV15
            {
                WorkspaceId = workspaceId,
                LocalPath = localPath,
                MachineName = machineName,
                Revision = DefaultRevisionNumber,
                PreviousRevision = DefaultRevisionNumber,
                CustomData = string.Empty,
                CustomdataChangeTicket = Guid.NewGuid()
            };
            var query = m_WorkspaceQueryProvider.CreateWorkspaceQuery(workspaceRecord);
            return QueryExecuter.ExecuteNonQuery(query) != 0;
        }

        public List<WorkspaceRecordV15> GetWorkspaces()
        {
            return GetActiveWorkspaces();
        }

        public WorkspaceRecordV15 GetWorkspace(int workspaceId)
        {
            WorkspaceRecordV15 workspaceRecord = null;
            var query = m_WorkspaceQueryProvider.GetWorkspaceQuery(workspaceId);
            // With several matching rows the last one wins; no row leaves the record null and
            // leads to the exception.
            QueryExecuter.ExecuteReader(query,
                (reader) =>
                {
                    workspaceRecord = this.RowToWorkspaceRecord(reader);
                });
            if (null != workspaceRecord)
            {
                return workspaceRecord;
            }
            throw new WorkspaceNotFoundException(workspaceId);
        }

        public Guid UpdateWorkspaceCustomData(int workspaceId, string customData, Guid changeTicket)
        {
            // The new ticket is made before the update and returned only if a row changed.
            var newTicket = Guid.NewGuid();
            var rowCount = QueryExecuter.ExecuteNonQuery(m_WorkspaceQueryProvider.UpdateWorkspaceCustomDataQuery(workspaceId, customData, changeTicket, newTicket));
            if (rowCount != 0)
                return newTicket; // update success

            // No row changed, so the code counts how many rows still carry the caller's ticket.
            // Zero means the ticket is outdated; any other count is reported as a missing
            // workspace.
            var oldTicketQuery = m_WorkspaceQueryProvider.SelectNumberOfCustomdataChangeTicketsQuery(changeTicket);
            var oldTicketsInDbCount = QueryExecuter.ExecuteScalar<int>(oldTicketQuery);

            if (oldTicketsInDbCount == 0) // the guid provided by caller is old, clearly outdated
                throw new WorkspaceCustomdataTicketOutdatedException(workspaceId);
            throw new WorkspaceNotFoundException(workspaceId);
        }

        public void UpdatePath(int workspaceId, string computerName, string localPath)
        {
            // The provider takes the path before the computer name, the reverse of this method's
            // parameter order.
            if (QueryExecuter.ExecuteNonQuery(m_WorkspaceQueryProvider.UpdatePathQuery(workspaceId, localPath, computerName)) == 0)
            {
                throw new WorkspaceNotFoundException(workspaceId);
            }
        }

        public bool TryGetLockOwner(out int workspacedId)
        {
            // No row means no owner; the workspace with id 0 can own the lock like any other.
            int? owner = null;
            QueryExecuter.ExecuteReader(m_WorkspaceQueryProvider.GetLockOwnerQuery(),
                (reader) => owner = Convert.ToInt32(reader[m_WorkspaceQueryProvider.GetColumnName(WorkspaceColumn.WorkspaceId)]), 1);
            // A missing owner leaves 0 in the out value, so only the return value tells whether an
            // owner exists.
            workspacedId = owner ?? 0;
            return owner.HasValue;
        }

        public void SetLockOwner(int workspaceId)
        {
            // The row count is not checked here.
            QueryExecuter.ExecuteNonQuery(m_WorkspaceQueryProvider.SetLockOwnerQuery(workspaceId));
        }

        public void ResetLockOwner()
        {
            QueryExecuter.ExecuteNonQuery(m_WorkspaceQueryProvider.ResetLockOwnerQuery());
        }

        public void DeleteWorkspace(int workspaceId)
        {
            if (QueryExecuter.ExecuteNonQuery(m_WorkspaceQueryProvider.DeleteWorkspaceQuery(workspaceId)) == 0)
            {
                throw new WorkspaceNotFoundException(workspaceId);
            }
            // The lock release runs only after a row was deleted, and its own row count is
            // ignored.
            QueryExecuter.ExecuteNonQuery(m_WorkspaceQueryProvider.ReleaseWorkspaceLock(workspaceId));
        }

        public void UpdateRevisionNumber(int workspaceId, int revisionNumber)
        {
            if (QueryExecuter.ExecuteNonQuery(m_WorkspaceQueryProvider.UpdateRevisionNumberQuery(workspaceId, revisionNumber)) == 0)
            {
                throw new WorkspaceNotFoundException(workspaceId);
            }
        }

        protected override int DefaultDatabaseVersion
        {
            get
            {
                return DbVersions.CurrentVersion.MaxVersionProject;
            }
        }
        protected override void CreateTable()
        {
            var query = m_WorkspaceQueryProvider.CreateWorkspaceTableQuery();
            QueryExecuter.ExecuteNonQuery(query);
        }

        /// <summary>
        /// Marks each active id that falls in range as taken and returns the lowest free one.
        /// Example: limit 4 with active ids 0, 2 and 7; 7 is out of range, slots 0 and 2 are taken,
        /// so id 1 is chosen. When every slot is taken, the id is int.MinValue and the result
        /// false.
        /// </summary>
        private bool TryGetWorkspaceId(out int workspaceId)
        {
            var activeWorkspaces = GetActiveWorkspaces();

            // A limit of 0 gives an empty array and no free id; a negative limit makes
            // Enumerable.Repeat throw.
            var freeRoomsForWorkspace = Enumerable.Repeat(true, m_NumberOfAllowedWorkspaces).ToArray();

            activeWorkspaces.ForEach(w =>
            {
                if (w.WorkspaceId >= 0 && w.WorkspaceId < freeRoomsForWorkspace.Length)
                {
                    freeRoomsForWorkspace[w.WorkspaceId] = false;
                }
            });
            for (var i = 0; i < m_NumberOfAllowedWorkspaces; ++i)
            {
                if (freeRoomsForWorkspace[i])
                {
                    workspaceId = i;
                    return true;
                }
            }
            workspaceId = int.MinValue;
            return false;
        }

        /// <summary>
        /// Reads every row of the provider's workspace query into a new list in reader order.
        /// </summary>
        private List<WorkspaceRecordV15> GetActiveWorkspaces()
        {
            var workspaces = new List<WorkspaceRecordV15>();
            QueryExecuter.ExecuteReader(m_WorkspaceQueryProvider.GetWorkspacesQuery(),
                (reader) => workspaces.Add(this.RowToWorkspaceRecord(reader)));

            return workspaces;
        }

        /// <summary>
        /// Text columns holding database NULL arrive as DBNull.Value, which passes the null check
        /// and becomes an empty string. The ticket stays Guid.Empty unless its ordinal is
        /// non-negative. LastAccessTime is never read.
        /// </summary>
        private WorkspaceRecordV15 RowToWorkspaceRecord(System.Data.IDataReader workspaceDataReader)
        {
            var changeTicket = Guid.Empty;
            var workspaceId = Convert.ToInt32(workspaceDataReader[m_WorkspaceQueryProvider.GetColumnName(WorkspaceColumn.WorkspaceId)]);
            var machineName = workspaceDataReader[m_WorkspaceQueryProvider.GetColumnName(WorkspaceColumn.MachineName)] != null ? workspaceDataReader[m_WorkspaceQueryProvider.GetColumnName(WorkspaceColumn.MachineName)].ToString() : string.Empty;
            var localPath = workspaceDataReader[m_WorkspaceQueryProvider.GetColumnName(WorkspaceColumn.LocalPath)] != null ? workspaceDataReader[m_WorkspaceQueryProvider.GetColumnName(WorkspaceColumn.LocalPath)].ToString() : string.Empty;
            var customData = workspaceDataReader[m_WorkspaceQueryProvider.GetColumnName(WorkspaceColumn.CustomData)] != null ? workspaceDataReader[m_WorkspaceQueryProvider.GetColumnName(WorkspaceColumn.CustomData)].ToString() : string.Empty;
            var changeTicketOrdinal = workspaceDataReader.GetOrdinal(m_WorkspaceQueryProvider.GetColumnName(WorkspaceColumn.CustomDataTicket));
            if (changeTicketOrdinal >= 0)
            {
                changeTicket = workspaceDataReader.GetGuid(changeTicketOrdinal);
            }
            // A default of 1 applies only when the reader returns null or a database null, and
            // that check is repeated for each column.
            var revision = workspaceDataReader[m_WorkspaceQueryProvider.GetColumnName(WorkspaceColumn.Revision)] != null && !Convert.IsDBNull(workspaceDataReader[m_WorkspaceQueryProvider.GetColumnName(WorkspaceColumn.Revision)]) ? Convert.ToInt32(workspaceDataReader[m_WorkspaceQueryProvider.GetColumnName(WorkspaceColumn.Revision)]) : DefaultRevisionNumber;
            var previousRevision = workspaceDataReader[m_WorkspaceQueryProvider.GetColumnName(WorkspaceColumn.PreviousRevision)] != null && !Convert.IsDBNull(workspaceDataReader[m_WorkspaceQueryProvider.GetColumnName(WorkspaceColumn.PreviousRevision)]) ? Convert.ToInt32(workspaceDataReader[m_WorkspaceQueryProvider.GetColumnName(WorkspaceColumn.PreviousRevision)]) : DefaultRevisionNumber;

            return new WorkspaceRecordV15
            {
                WorkspaceId = workspaceId,
                MachineName = machineName,
                LocalPath = localPath,
                CustomData = customData,
                CustomdataChangeTicket = changeTicket,
                Revision = revision,
                PreviousRevision = previousRevision
            };
        }
    }
    /// <summary>
    /// Holds the workspace fields without a custom-data change ticket. The DefaultValue attribute
    /// is metadata only and does not set CustomData, which starts as null.
    /// </summary>
    public class WorkspaceRecordV14
    {
        public int WorkspaceId { get; set; }

        public string MachineName { get; set; }

        public string LocalPath { get; set; }

        public DateTime? LastAccessTime { get; set; }

        [System.ComponentModel.DefaultValue("")]
        public string CustomData { get; set; }

        public int Revision { get; set; }

        public int PreviousRevision { get; set; }
    }
}

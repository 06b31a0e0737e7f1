/*
 * Manages the project's workspaces through a workspace data store and holds a single project lock
 * that one workspace may own at a time. The lock owner lives in m_LockOwnerWorkspace, which is
 * loaded from the store at construction, changed with Interlocked operations, and written back to
 * the store on acquire and release. Initialize, which Ninject runs after construction, makes sure
 * workspace zero exists, reports the workspace count to the performance monitor, and raises alerts
 * for workspaces lagging behind the last revision. Workspace zero is kept apart from client
 * workspaces: it is skipped when the minimum revision to keep is computed, and it has its own
 * revision setter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using log4net;
using Siemens.Automation.Multiuser.Server.Common.Alerts;
using Siemens.Automation.Multiuser.Server.DataAccess;
using Siemens.Automation.Portal.Project.Server.PerformanceMonitoring;
using Siemens.Automation.Portal.Project.Server.UploadDownload.RevisionManagement;
using Siemens.Automation.Project.Server.ServiceContract;

namespace Siemens.Automation.Portal.Project.Server.Workspace
{
    internal sealed class WorkspaceServer : IWorkspaceServer, Ninject.IInitializable
    {
        /// <summary>
        /// Value of m_LockOwnerWorkspace when no workspace holds the project lock.
        /// </summary>
        private const int s_NoLock = -1;

        private const int s_ZeroWorkspaceId = 0;
        /// <summary>
        /// A workspace is flagged as out of date when it lags more than this many revisions behind
        /// the last revision.
        /// </summary>
        private const int s_RevisionOutdated = 5;

        private readonly IWorkspaceDataAccess m_WorkspaceDataAccess;
        private readonly IRevisionManager m_RevisionManager;
        private readonly IAlertService m_AlertService;
        /// <summary>
        /// Id of the workspace holding the project lock, or s_NoLock; it is changed through
        /// Interlocked.CompareExchange rather than under a lock.
        /// </summary>
        private int m_LockOwnerWorkspace;

        public WorkspaceServer(IWorkspaceDataAccess workspaceDataAccess, IRevisionManager revisionManager, IAlertService alertService)
        {
            m_WorkspaceDataAccess = workspaceDataAccess;
            m_RevisionManager = revisionManager;
            m_AlertService = alertService;
            // Restores the lock owner recorded in the store, so a lock persisted earlier still
            // holds for this server instance.
            m_LockOwnerWorkspace = GetLockOwnerWorkspaceId();
        }

        [Ninject.Inject]
        [Ninject.Optional]
        public IProjectPerfmon Perfmon
        {
            set
            {
                // Because the property is optional, Ninject may leave it unset, and a null value
                // falls back to the no-op instance, so m_Perfmon is never null.
                m_Perfmon = value ?? NullProjectPerfmon.Instance;
            }
        }

        private int GetLockOwnerWorkspaceId()
        {
            int lockOwnerWorkspace;
            // When the store reports no owner, the server starts unlocked.
            if (!m_WorkspaceDataAccess.TryGetLockOwner(out lockOwnerWorkspace))
            {
                lockOwnerWorkspace = s_NoLock;
            }

            return lockOwnerWorkspace;
        }

        private IProjectPerfmon m_Perfmon = NullProjectPerfmon.Instance;

        public void Initialize()
        {
            // Workspace zero is created with an empty computer name and path when it is missing;
            // CreateWorkspaceInternal counts it in the performance monitor.
            if (!IsWorkspaceZeroAvailable())
            {
                CreateWorkspaceInternal("", "");
            }

            // The list is read after workspace zero may have been created, so the count includes
            // it.
            var workspaces = m_WorkspaceDataAccess.GetWorkspaces();

            m_Perfmon.SetNrOfWorkspaces(workspaces.Count);
            m_Perfmon.SetIsProjectLocked(false);

            CheckOutdatedWorkspaces(workspaces, m_RevisionManager.GetLastRevision());
        }

        public int CreateWorkspace(string computerName, string localDirectoryPath)
        {
            return CreateWorkspaceInternal(computerName, localDirectoryPath);
        }

        public void DeleteWorkspace(int workspaceId)
        {
            // If the deleted workspace owns the project lock, the lock is cleared in memory;
            // otherwise the owner is left unchanged.
            Interlocked.CompareExchange(ref m_LockOwnerWorkspace, s_NoLock, workspaceId);

            m_WorkspaceDataAccess.DeleteWorkspace(workspaceId);
            
            m_Perfmon.DecNrOfWorkspaces();
        }

        public void MoveWorkspace(int workspaceId, string computerName, string localDirectoryPath)
        {
            // Only ids 1 to 63 can be moved; workspace zero and ids of 64 or more throw
            // ArgumentOutOfRangeException before the store is touched.
            if (workspaceId < 1 || workspaceId >= 64)
            {
                throw new ArgumentOutOfRangeException("workspaceId", workspaceId, "Current implementation limitation is 1-63.");
            }

            m_WorkspaceDataAccess.UpdatePath(workspaceId, computerName, localDirectoryPath);
        }

        /// <summary>
        /// These explicit interface implementations are reachable only through IWorkspaceServer and
        /// return the data shape that has no change ticket.
        /// </summary>
        IEnumerable<WorkspaceDataDo> IWorkspaceServer.GetWorkspaces()
        {
            return m_WorkspaceDataAccess.GetWorkspaces().Select(ToWorkspaceDataDo);
        }

        WorkspaceDataDo IWorkspaceServer.GetWorkspace(int workspaceId)
        {
            var workspaceRecord = m_WorkspaceDataAccess.GetWorkspace(workspaceId);
            return ToWorkspaceDataDo(workspaceRecord);
        }

        public IEnumerable<WorkspaceDataDoV15> GetWorkspaceDataDoV15s()
        {
            return m_WorkspaceDataAccess.GetWorkspaces().Select(ToWorkspaceDataDoV15);
        }
        
        /// <summary>
        /// The cast throws InvalidCastException if the injected data access does not implement
        /// IRefreshable.
        /// </summary>
        public void RefreshWrokspaceDb()
        {
            ((IRefreshable)m_WorkspaceDataAccess).Refresh();
        }

        public WorkspaceDataDoV15 GetWorkspaceDataDoV15(int workspaceId)
        {
            var workspaceRecord = m_WorkspaceDataAccess.GetWorkspace(workspaceId);
            return ToWorkspaceDataDoV15(workspaceRecord);
        }

        public int GetMinimumRevisionToMaintain()
        {
            // Workspace zero is excluded. The result is the smallest of each remaining workspace's
            // current and previous revision; for example, workspaces at (Revision 8,
            // PreviousRevision 6) and (10, 9) give 6.
            var workspaces = m_WorkspaceDataAccess.GetWorkspaces().Where(item => item.WorkspaceId != s_ZeroWorkspaceId);
            if (!workspaces.Any())
            {
                // With no client workspaces the result is 0, the value of s_ZeroWorkspaceId.
                return s_ZeroWorkspaceId;
            }

            return workspaces.Min(workspace => Math.Min(workspace.Revision, workspace.PreviousRevision));
        }

        public void UpdateWorkspaceCustomData(int workspaceId, string customData, Guid changeTicket)
        {
            m_WorkspaceDataAccess.UpdateWorkspaceCustomData(workspaceId, customData, changeTicket);
        }

        public void UpdateWorkspaceCustomData(int workspaceId, string customData)
        {
            var result = m_WorkspaceDataAccess.GetWorkspace(workspaceId);
            // Reuses the workspace's current change ticket, read just before, for callers that
            // supply none.
            m_WorkspaceDataAccess.UpdateWorkspaceCustomData(workspaceId, customData, result.CustomdataChangeTicket);
        }

        public void UpdateRevisionNumber(int workspaceId, int revisionNumber)
        {
            m_WorkspaceDataAccess.UpdateRevisionNumber(workspaceId, revisionNumber);
        }

        public void KeepZeroWorkspaceRevisionUpToDate(int revisionNumber)
        {
            m_WorkspaceDataAccess.UpdateRevisionNumber(s_ZeroWorkspaceId, revisionNumber);
        }

        public bool Exists(int workspaceId)
        {
            // Existence is tested by fetching the workspace and treating
            // WorkspaceNotFoundException as absent; any other exception propagates.
            try
            {
                m_WorkspaceDataAccess.GetWorkspace(workspaceId);
                return true;
            }
            catch (WorkspaceNotFoundException)
            {
                return false;
            }
        }

        public bool TryAcquireProjectLock(int clientWorkspaceId)
        {
            // The lock is taken only if nobody holds it, and a workspace that already owns it also
            // gets true. For example, with owner -1 and caller 3, the field becomes 3 and 3 is
            // persisted; with owner 5 and caller 3, the field stays 5 and the result is false.
            Interlocked.CompareExchange(ref m_LockOwnerWorkspace, clientWorkspaceId, s_NoLock);
            var lockIsAcquired = m_LockOwnerWorkspace == clientWorkspaceId;

            if (lockIsAcquired)
            {
                // The new owner is persisted so that the constructor can read it back.
                m_WorkspaceDataAccess.SetLockOwner(clientWorkspaceId);
            }

            return lockIsAcquired;
        }

        public void ReleaseProjectLock(int clientWorkspaceId)
        {
            // The lock is cleared only when the caller holds it; any other caller, including one
            // calling while nobody holds the lock, gets a ProjectLockRequiredFault carrying its
            // own id.
            var originalValue = Interlocked.CompareExchange(ref m_LockOwnerWorkspace, s_NoLock, clientWorkspaceId);
            if (originalValue != clientWorkspaceId)
            {
                throw new FaultException<ProjectLockRequiredFault>(new ProjectLockRequiredFault { WorkspaceId = clientWorkspaceId });
            }

            m_WorkspaceDataAccess.ResetLockOwner();
        }

        public int GetProjectLockOwner()
        {
            return m_LockOwnerWorkspace;
        }

        private bool IsWorkspaceZeroAvailable()
        {
            // Reads the full workspace list to look for id 0.
            return m_WorkspaceDataAccess.GetWorkspaces().Any(item => item.WorkspaceId == s_ZeroWorkspaceId);
        }

        private static WorkspaceDataDoV15 ToWorkspaceDataDoV15(WorkspaceRecordV15 workspaceRecord)
        {
            return new WorkspaceDataDoV15
            {
                WorkspaceId = workspaceRecord.WorkspaceId,

                InitData = new WorkspaceInitDataDo
                {
                    ComputerName = workspaceRecord.MachineName,
                    LocalDirectoryPath = workspaceRecord.LocalPath,
                },

                Revision = workspaceRecord.Revision,
                PreviousRevision = workspaceRecord.PreviousRevision,
                CustomData = workspaceRecord.CustomData,
                CustomdataChangeTicket = workspaceRecord.CustomdataChangeTicket
            };
        }

        private static WorkspaceDataDo ToWorkspaceDataDo(WorkspaceRecordV15 workspaceRecord)
        {
            return new WorkspaceDataDo
            {
                WorkspaceId = workspaceRecord.WorkspaceId,

                InitData = new WorkspaceInitDataDo
                {
                    ComputerName = workspaceRecord.MachineName,
                    LocalDirectoryPath = workspaceRecord.LocalPath,
                },

                Revision = workspaceRecord.Revision,
                PreviousRevision = workspaceRecord.PreviousRevision,
                CustomData = workspaceRecord.CustomData
            };
        }

        private int CreateWorkspaceInternal(string computerName, string localDirectoryPath)
        {
            WorkspaceRecordV15 workspaceRecord;
            // A false result from the store is reported as MaxWorkspaceLimitReachedException, and
            // the perfmon count rises only on success.
            if (!m_WorkspaceDataAccess.TryCreateWorkspace(computerName, localDirectoryPath, out workspaceRecord))
            {
                throw new MaxWorkspaceLimitReachedException();
            }

            m_Perfmon.IncNrOfWorkspaces();
            return workspaceRecord.WorkspaceId;
        }

        private void CheckOutdatedWorkspaces(IEnumerable<WorkspaceRecordV15> workspaces, int revisionNumber)
        {
            foreach (var workspace in workspaces)
            {
                // For example, with last revision 20, a workspace at revision 14 is alerted (14 +
                // 5 < 20) and one at 15 is not. The alert key includes the workspace id, so each
                // workspace has its own key.
                if ((workspace.Revision + s_RevisionOutdated) < revisionNumber)
                {
                    m_AlertService.AddOrUpdate("WS_OLD_" + workspace.WorkspaceId, string.Format("Workspace with the ID: {0} is out of date.", workspace.WorkspaceId));
                }
            }
        }
    }
}

using System;
using System.Collections.Generic;
using Siemens.Automation.Project.Server.ServiceContract;

namespace Siemens.Automation.Portal.Project.Server.Workspace
{
    /// <summary>
    /// The workspaces of the project (workspace 0 stands for the server itself) and the project
    /// lock, which one workspace at a time holds.
    /// </summary>
    internal interface IWorkspaceServer
    {
        int CreateWorkspace(string computerName, string localDirectoryPath);

        void DeleteWorkspace(int workspaceId);

        void MoveWorkspace(int workspaceId, string computerName, string localDirectoryPath);

        IEnumerable<WorkspaceDataDo> GetWorkspaces();

        WorkspaceDataDo GetWorkspace(int workspaceId);

        IEnumerable<WorkspaceDataDoV15> GetWorkspaceDataDoV15s();

        WorkspaceDataDoV15 GetWorkspaceDataDoV15(int workspaceId);

        void RefreshWrokspaceDb();

        int GetMinimumRevisionToMaintain();

        void UpdateWorkspaceCustomData(int workspaceId, string customData, Guid changeTicket);

        void UpdateWorkspaceCustomData(int workspaceId, string customData);

        void UpdateRevisionNumber(int workspaceId, int revisionNumber);

        /// <summary>
        /// Workspace 0 stands for the server; this sets its revision.
        /// </summary>
        void KeepZeroWorkspaceRevisionUpToDate(int revisionNumber);

        bool Exists(int workspaceId);

        /// <summary>
        /// Returns false, rather than waiting, while another workspace holds the project lock.
        /// </summary>
        bool TryAcquireProjectLock(int clientWorkspaceId);

        /// <summary>
        /// Only the owning workspace can hand the lock back.
        /// </summary>
        void ReleaseProjectLock(int clientWorkspaceId);

        int GetProjectLockOwner();
    }
}

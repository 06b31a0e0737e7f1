/*
 * Declares the workspace store contract and the workspace table's columns.
 */
using System;
using System.Collections.Generic;

namespace Siemens.Automation.Multiuser.Server.DataAccess
{
    public interface IWorkspaceDataAccess
    {
        bool TryCreateWorkspace(string machineName, string localPath, out WorkspaceRecordV15 workspaceRecord);

        void DeleteWorkspace(int workspaceId);

        List<WorkspaceRecordV15> GetWorkspaces();

        WorkspaceRecordV15 GetWorkspace(int workspaceId);

        /// <summary>
        /// Takes a change ticket and returns a Guid, while the matching query takes an old ticket
        /// and a new one.
        /// </summary>
        Guid UpdateWorkspaceCustomData(int workspaceId, string customData, Guid changeTicket);

        void UpdateRevisionNumber(int workspaceId, int revisionNumber);

        void UpdatePath(int workspaceId, string machineName, string localPath);

        /// <summary>
        /// Try pattern: the bool tells whether a lock owner was found, and its id comes back in
        /// workspacedId.
        /// </summary>
        bool TryGetLockOwner(out int workspacedId);

        void SetLockOwner(int workspaceId);

        void ResetLockOwner();
    }

    internal enum WorkspaceColumn
    {
        WorkspaceId = 0,
        MachineName = 1,
        LocalPath = 2,
        CustomData = 3,
        CustomDataTicket = 4,
        Revision = 5,
        IsActive = 6,
        PreviousRevision = 7,
        /// <summary>
        /// The column behind the lock-owner methods of the contract and the query provider.
        /// </summary>
        IsLockOwner = 8,
    }
}

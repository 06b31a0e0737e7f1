using System;
using Siemens.Automation.Project.Server.ServiceContract;

namespace Siemens.Automation.Portal.Project.Server.Locking
{
    /// <summary>
    /// Object locks of the workspaces, kept in memory and written to the lock journal.
    /// </summary>
    internal interface ILockServer
    {
        LockResultDo TryLock(Guid[] guids, int workspaceId, LockConditionsDo conditions, int workspaceRevision);

        void Release(Guid[] guids, int workspaceId);

        Guid[] GetLocked(int workspaceId);

        LockInfoDo[] GetLockInfos(Guid[] guids, int workspaceId, int workspaceRevision);

        /// <summary>
        /// Records the revision in which the objects were last changed.
        /// </summary>
        void SetRevision(Guid[] modifiedGuids, int revisionNumber);

        LockSyncResultDo TrySyncLockObjectInfos(int workspaceId, long fromJournalPosition, int workspaceRevision);

        Guid[] GetChangedObjects(int targetRevision);

        /// <summary>
        /// Reads the lock journal again, e.g. after the database was replaced.
        /// </summary>
        void RefreshLockjournalDb();
    }
}

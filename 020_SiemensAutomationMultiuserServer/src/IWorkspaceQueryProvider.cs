/*
 * Builds Query objects for the workspace table. It covers create, delete and read, and updates of
 * custom data, revision and path. It also counts custom-data tickets and sets, resets or releases
 * the lock owner. GetColumnName maps WorkspaceColumn values to names.
 */
using System;

namespace Siemens.Automation.Multiuser.Server.DataAccess
{
    internal interface IWorkspaceQueryProvider
    {
        Query CreateWorkspaceTableQuery();

        Query CreateWorkspaceQuery(WorkspaceRecordV15 workspaceRecord);

        Query DeleteWorkspaceQuery(int workspaceId);

        Query GetWorkspacesQuery();

        Query GetWorkspaceQuery(int workspaceId);

        /// <summary>
        /// Receives both an old and a new ticket, unlike
        /// IWorkspaceDataAccess.UpdateWorkspaceCustomData, which takes one ticket and returns a
        /// Guid.
        /// </summary>
        Query UpdateWorkspaceCustomDataQuery(int workspaceId, string customData, Guid oldTicket, Guid newTicket);

        Query UpdateRevisionNumberQuery(int workspaceId, int revisionNumber);

        Query UpdatePathQuery(int workspaceId, string localPath, string computerName);

        string GetColumnName(WorkspaceColumn column);

        Query SelectNumberOfCustomdataChangeTicketsQuery(Guid customdataChangeTicket);

        Query GetLockOwnerQuery();

        Query SetLockOwnerQuery(int workspaceId);

        Query ResetLockOwnerQuery();

        Query ReleaseWorkspaceLock(int workspaceId);
    }
}

/*
 * Adapts the V30 project server contract, the widest of the three channels. Beyond what V15
 * offers, it forwards the whole TransferOptions object on upload and download, deletes revisions,
 * and exports and imports the project database in chunks. Six capability properties report true
 * here: the four of V15 plus HasTransferOptions and CanDeleteRevisions. Each method makes one
 * remote call through m_Proxy.Invoke, except EndUpload, which sends change data first when there
 * is any. The export and import methods take no arguments besides chunk data and keep no state
 * here. Their order (Start, chunks, then End or Cancel) therefore rests with the caller and the
 * server.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Siemens.Automation.Portal.Project.Server.Locking;
using Siemens.Automation.Project.Server.ServiceContract;

namespace Siemens.Automation.Multiuser.Communication.Facade.Project
{
    /// <summary>
    /// The project server contract V30: V15 with transfer options (delta version and chunk
    /// compression), revision deletion and the project database's export and import.
    /// </summary>
    internal class ProjectChannelV30 : ProjectChannel
    {
        /// <summary>
        /// Owned by this channel and disposed in Dispose.
        /// </summary>
        private readonly Proxy<IProjectContractV30> m_Proxy;

        /// <summary>
        /// Passes V30 to the base class; ProjectConnection builds this channel only for that
        /// contract version.
        /// </summary>
        public ProjectChannelV30(Proxy<IProjectContractV30> proxy)
            : base(Common.ProjectContractVersion.V30)
        {
            m_Proxy = proxy;
        }

        public override bool CanRetainOrReleaseRevision => true;

        public override bool CanGetOrAddRevisionNotes => true;

        public override bool CanGetOrAcknowledgeAlerts => true;

        public override bool HasChangeData => true;

        /// <summary>
        /// Among the three channels, only V30 reports true for these two. Only here do StartUpload
        /// and StartDownload pass options whole, and only here is DeleteRevisions implemented.
        /// </summary>
        public override bool HasTransferOptions => true;

        public override bool CanDeleteRevisions => true;

        public override void Ping() => m_Proxy.Invoke(c => c.Ping());

        public override int CreateWorkspace(WorkspaceInitDataDo initData) => m_Proxy.Invoke(c => c.CreateWorkspace(initData));

        public override void MoveWorkspace(int workspaceId, WorkspaceInitDataDo initData) => m_Proxy.Invoke(c => c.MoveWorkspace(workspaceId, initData));

        public override bool DeleteWorkspace(int workspaceId) => m_Proxy.Invoke(c => c.DeleteWorkspace(workspaceId));

        /// <summary>
        /// ToArray inside the lambda finishes enumeration while Invoke can still handle a failure.
        /// </summary>
        public override IEnumerable<WorkspaceDataDoV15> GetWorkspaces() => m_Proxy.Invoke(c => c.GetWorkspaces().ToArray());

        public override WorkspaceDataDoV15 GetWorkspace(int workspaceId) => m_Proxy.Invoke(c => c.GetWorkspace(workspaceId));

        /// <summary>
        /// The ticket is forwarded unchanged, as in V15.
        /// </summary>
        public override void UpdateWorkspaceCustomData(int workspaceId, string customData, Guid ticket) => m_Proxy.Invoke(c => c.UpdateWorkspaceCustomData(workspaceId, customData, ticket));

        public override void UpdateWorkspaceRevision(int workspaceId, int revision) => m_Proxy.Invoke(c => c.UpdateWorkspaceRevision(workspaceId, revision));

        /// <summary>
        /// The whole options object is sent, so settings beyond DeltaVersion reach the server.
        /// options is not dereferenced here, so a null value goes out as is.
        /// </summary>
        public override byte[] StartUpload(int workspaceId, TransferOptions options) => m_Proxy.Invoke(c => c.StartUpload(workspaceId, options));

        public override void PutChunk(int workspaceId, byte[] data) => m_Proxy.Invoke(c => c.PutChunk(workspaceId, data));

        public override void CancelUpload(int workspaceId) => m_Proxy.Invoke(c => c.CancelUpload(workspaceId));

        /// <summary>
        /// The changes travel before the end of the upload, which then records them with the new
        /// revision.
        /// </summary>
        public override int EndUpload(int workspaceId, ChangeDataDo[] changes, string commentJson)
        {
            // With an empty array, the upload ends in one remote call. With two changes,
            // PutChangeData carries both, then EndUpload runs. A null array throws here, before
            // any remote call.
            if (changes.Length > 0)
            {
                // If this call fails, the exception propagates before the server's EndUpload is
                // called.
                m_Proxy.Invoke(c => c.PutChangeData(workspaceId, changes));
            }
            // Returns the server's EndUpload result unchanged.
            return m_Proxy.Invoke(c => c.EndUpload(workspaceId, commentJson));
        }

        /// <summary>
        /// As in StartUpload, options travels whole; fingerprints and revision pass through
        /// unchanged.
        /// </summary>
        public override void StartDownload(int workspaceId, byte[] fingerprints, int revision, TransferOptions options) => m_Proxy.Invoke(c => c.StartDownload(workspaceId, fingerprints, revision, options));

        public override byte[] GetChunk(int workspaceId) => m_Proxy.Invoke(c => c.GetChunk(workspaceId));

        public override void CancelDownload(int workspaceId) => m_Proxy.Invoke(c => c.CancelDownload(workspaceId));

        public override int EndDownload(int workspaceId) => m_Proxy.Invoke(c => c.EndDownload(workspaceId));

        public override bool TryAcquireProjectLock(int workspaceId) => m_Proxy.Invoke(c => c.TryAcquireProjectLock(workspaceId));

        public override void ReleaseProjectLock(int workspaceId) => m_Proxy.Invoke(c => c.ReleaseProjectLock(workspaceId));

        public override LockResultDo TryLockObjects(Guid[] guids, int workspaceId, LockConditionsDo conditions) => m_Proxy.Invoke(c => c.TryLockObjects(guids, workspaceId, conditions));

        public override void ReleaseObjectLocks(Guid[] guids, int workspaceId) => m_Proxy.Invoke(c => c.ReleaseObjectLocks(guids, workspaceId));

        public override Guid[] GetLockedObjects(int workspaceId) => m_Proxy.Invoke(c => c.GetLockedObjects(workspaceId));

        public override LockInfoDo[] GetLockObjectInfos(Guid[] guids, int workspaceId) => m_Proxy.Invoke(c => c.GetLockObjectInfos(guids, workspaceId));

        public override ProjectStateDo GetProjectState() => m_Proxy.Invoke(c => c.GetProjectState());

        public override LockSyncResultDo SyncLockObjectInfos(int workspaceId, long fromJournalPosition) => m_Proxy.Invoke(c => c.SyncLockObjectInfos(workspaceId, fromJournalPosition));

        /// <summary>
        /// The retained flag comes from the server rather than being filled in by the client.
        /// </summary>
        public override RevisionInfoDo[] GetRevisionInfos() => m_Proxy.Invoke(c => c.GetRevisionInfos());

        public override int ChatPut(ChatMessageDo message) => m_Proxy.Invoke(c => c.ChatPut(message));

        /// <summary>
        /// ToArray inside the lambda finishes enumeration while Invoke can still handle a failure.
        /// </summary>
        public override IEnumerable<ChatMessageDo> ChatGet(int fromId, string user) => m_Proxy.Invoke(c => c.ChatGet(fromId, user).ToArray());

        public override HistoryDo[] GetHistory(int fromRevision, int toRevision) => m_Proxy.Invoke(c => c.GetHistory(fromRevision, toRevision));

        public override long BatchAddCustomdata(CustomdataDo[] items) => m_Proxy.Invoke(c => c.BatchAddCustomdata(items));

        public override long AddCustomdata(CustomdataDo item) => m_Proxy.Invoke(c => c.AddCustomdata(item));

        public override void RemoveCustomdata(Guid guid) => m_Proxy.Invoke(c => c.RemoveCustomdata(guid));

        public override void BatchRemoveCustomdata(CustomdataDo[] items) => m_Proxy.Invoke(c => c.BatchRemoveCustomdata(items));

        public override CustomdataDo[] GetCustomdata(Guid guid) => m_Proxy.Invoke(c => c.GetCustomdata(guid));

        public override CustomdataDo[] GetCustomdataSubset(Guid[] guids) => m_Proxy.Invoke(c => c.GetCustomdataSubset(guids));

        public override CustomdataPageDo GetNextCustomdataPage(long currentId) => m_Proxy.Invoke(c => c.GetNextCustomdataPage(currentId));

        public override ChangeDataPageDo GetChangeData(int revision, long currentSyncId) => m_Proxy.Invoke(c => c.GetChangeData(revision, currentSyncId));

        public override void RetainRevision(int workspaceId, int revision) => m_Proxy.Invoke(c => c.RetainRevision(workspaceId, revision));

        public override void ReleaseRevision(int workspaceId, int revision) => m_Proxy.Invoke(c => c.ReleaseRevision(workspaceId, revision));

        public override void AddRevisionNote(int revision, string createdBy, DateTime creationDate, string text) => m_Proxy.Invoke(c => c.AddRevisionNote(revision, createdBy, creationDate, text));

        public override RevisionNotePageDo GetRevisionNotes(int revision, long currentSyncId) => m_Proxy.Invoke(c => c.GetRevisionNotes(revision, currentSyncId));

        public override IDictionary<string, string> GetAlerts() => m_Proxy.Invoke(c => c.GetAlerts());

        public override bool AcknowledgeAlert(string alert) => m_Proxy.Invoke(c => c.AcknowledgeAlert(alert));

        /// <summary>
        /// revisionNumbers is copied to an array inside the lambda, so a lazy sequence is
        /// enumerated once, within Invoke. For example, a List holding 5 and 7 becomes an int[]
        /// with 5 and 7. The server's bool is returned unchanged, and a null sequence throws inside
        /// Invoke.
        /// </summary>
        public override bool DeleteRevisions(IEnumerable<int> revisionNumbers) => m_Proxy.Invoke(c => c.DeleteRevisions(revisionNumbers.ToArray()));

        /// <summary>
        /// Starts an export whose data GetExportProjectDatabaseChunk then returns piece by piece.
        /// Nothing links these calls on the client, so the sequence depends on the server's own
        /// export state.
        /// </summary>
        public override void StartExportProjectDatabase() => m_Proxy.Invoke(c => c.StartExportProjectDatabase());

        /// <summary>
        /// The bytes are returned as received; nothing here detects the end of the export.
        /// </summary>
        public override byte[] GetExportProjectDatabaseChunk() => m_Proxy.Invoke(c => c.GetExportProjectDatabaseChunk());

        public override void EndExportProjectDatabase() => m_Proxy.Invoke(c => c.EndExportProjectDatabase());

        public override void CancelExportProjectDatabase() => m_Proxy.Invoke(c => c.CancelExportProjectDatabase());

        /// <summary>
        /// The import mirrors the export: Start, PutImportProjectDatabaseChunk for each piece, then
        /// End or Cancel, with no state kept here.
        /// </summary>
        public override void StartImportProjectDatabase() => m_Proxy.Invoke(c => c.StartImportProjectDatabase());

        /// <summary>
        /// Each chunk goes out in its own remote call. A failed call drops a broken channel in
        /// Invoke and rethrows, so the caller sees the error before sending the next chunk.
        /// </summary>
        public override void PutImportProjectDatabaseChunk(byte[] data) => m_Proxy.Invoke(c => c.PutImportProjectDatabaseChunk(data));

        public override void EndImportProjectDatabase() => m_Proxy.Invoke(c => c.EndImportProjectDatabase());

        public override void CancelImportProjectDatabase() => m_Proxy.Invoke(c => c.CancelImportProjectDatabase());

        /// <summary>
        /// Disposes the proxy, closing or aborting its channel and then its factory.
        /// </summary>
        public override void Dispose() => m_Proxy.Dispose();
    }
}

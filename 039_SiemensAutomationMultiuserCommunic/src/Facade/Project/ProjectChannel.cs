/*
 * Declares the abstract base for a channel bound to one version of the project server contract.
 * The constructor records the version number. Abstract members cover the operations every version
 * must supply, and virtual members default to throwing NotSupportedException, so a derived channel
 * overrides only what its version offers. Uploads and downloads are split into start, per-chunk,
 * end and cancel calls keyed by workspace id, as are database export and import.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Siemens.Automation.Portal.Project.Server.Locking;
using Siemens.Automation.Project.Server.ServiceContract;

namespace Siemens.Automation.Multiuser.Communication.Facade.Project
{
    /// <summary>
    /// The project server contract of one version (IProjectContractV14, V15 or V30) behind one set
    /// of calls. What an older version lacks throws NotSupportedException; the Can* flags tell
    /// beforehand.
    /// </summary>
    internal abstract class ProjectChannel : IDisposable
    {
        /// <summary>
        /// The version is stored so that NotSupported can name it in its message.
        /// </summary>
        protected ProjectChannel(int version)
        {
            Version = version;
        }

        public int Version { get; }

        /// <summary>
        /// V30 agrees delta version and chunk compression per transfer; older versions name only
        /// the delta version and send chunks uncompressed.
        /// </summary>
        public virtual bool HasTransferOptions => false;

        /// <summary>
        /// Each flag defaults to false, matching the throwing defaults of its members; this one
        /// covers RetainRevision and ReleaseRevision. A derived class must override a flag together
        /// with its members to keep the two in step.
        /// </summary>
        public virtual bool CanRetainOrReleaseRevision => false;

        /// <summary>
        /// Covers AddRevisionNote and GetRevisionNotes.
        /// </summary>
        public virtual bool CanGetOrAddRevisionNotes => false;

        /// <summary>
        /// Covers GetAlerts and AcknowledgeAlert.
        /// </summary>
        public virtual bool CanGetOrAcknowledgeAlerts => false;

        /// <summary>
        /// Covers GetChangeData.
        /// </summary>
        public virtual bool HasChangeData => false;

        /// <summary>
        /// Covers DeleteRevisions.
        /// </summary>
        public virtual bool CanDeleteRevisions => false;

        public abstract void Ping();

        public abstract int CreateWorkspace(WorkspaceInitDataDo initData);

        public abstract void MoveWorkspace(int workspaceId, WorkspaceInitDataDo initData);

        public abstract bool DeleteWorkspace(int workspaceId);

        /// <summary>
        /// Workspace data comes back in the V15 shape for every version, so a channel of an older
        /// version must deliver it in that form.
        /// </summary>
        public abstract IEnumerable<WorkspaceDataDoV15> GetWorkspaces();

        public abstract WorkspaceDataDoV15 GetWorkspace(int workspaceId);

        public abstract void UpdateWorkspaceCustomData(int workspaceId, string customData, Guid ticket);

        public abstract void UpdateWorkspaceRevision(int workspaceId, int revision);

        public abstract byte[] StartUpload(int workspaceId, TransferOptions options);

        public abstract void PutChunk(int workspaceId, byte[] data);

        public abstract void CancelUpload(int workspaceId);

        public abstract int EndUpload(int workspaceId, ChangeDataDo[] changes, string commentJson);

        public abstract void StartDownload(int workspaceId, byte[] fingerprints, int revision, TransferOptions options);

        public abstract byte[] GetChunk(int workspaceId);

        public abstract void CancelDownload(int workspaceId);

        public abstract int EndDownload(int workspaceId);

        public abstract bool TryAcquireProjectLock(int workspaceId);

        public abstract void ReleaseProjectLock(int workspaceId);

        public abstract LockResultDo TryLockObjects(Guid[] guids, int workspaceId, LockConditionsDo conditions);

        public abstract void ReleaseObjectLocks(Guid[] guids, int workspaceId);

        public abstract Guid[] GetLockedObjects(int workspaceId);

        public abstract LockInfoDo[] GetLockObjectInfos(Guid[] guids, int workspaceId);

        public abstract ProjectStateDo GetProjectState();

        public abstract LockSyncResultDo SyncLockObjectInfos(int workspaceId, long fromJournalPosition);

        public abstract RevisionInfoDo[] GetRevisionInfos();

        public abstract int ChatPut(ChatMessageDo message);

        public abstract IEnumerable<ChatMessageDo> ChatGet(int fromId, string user);

        public abstract HistoryDo[] GetHistory(int fromRevision, int toRevision);

        public abstract long BatchAddCustomdata(CustomdataDo[] items);

        public abstract long AddCustomdata(CustomdataDo item);

        public abstract void RemoveCustomdata(Guid guid);

        public abstract void BatchRemoveCustomdata(CustomdataDo[] items);

        public abstract CustomdataDo[] GetCustomdata(Guid guid);

        public abstract CustomdataDo[] GetCustomdataSubset(Guid[] guids);

        public abstract CustomdataPageDo GetNextCustomdataPage(long currentId);

        /// <summary>
        /// Each call that is not overridden throws a fresh exception built by NotSupported.
        /// </summary>
        public virtual ChangeDataPageDo GetChangeData(int revision, long currentSyncId) => throw NotSupported();

        public virtual void RetainRevision(int workspaceId, int revision) => throw NotSupported();

        public virtual void ReleaseRevision(int workspaceId, int revision) => throw NotSupported();

        public virtual void AddRevisionNote(int revision, string createdBy, DateTime creationDate, string text) => throw NotSupported();

        public virtual RevisionNotePageDo GetRevisionNotes(int revision, long currentSyncId) => throw NotSupported();

        public virtual IDictionary<string, string> GetAlerts() => throw NotSupported();

        public virtual bool AcknowledgeAlert(string alert) => throw NotSupported();

        public virtual bool DeleteRevisions(IEnumerable<int> revisionNumbers) => throw NotSupported();

        /// <summary>
        /// No flag in this class covers database export and import, so callers only learn whether
        /// these are available by the exception they throw.
        /// </summary>
        public virtual void StartExportProjectDatabase() => throw NotSupported();

        public virtual byte[] GetExportProjectDatabaseChunk() => throw NotSupported();

        public virtual void EndExportProjectDatabase() => throw NotSupported();

        public virtual void CancelExportProjectDatabase() => throw NotSupported();

        public virtual void StartImportProjectDatabase() => throw NotSupported();

        public virtual void PutImportProjectDatabaseChunk(byte[] data) => throw NotSupported();

        public virtual void EndImportProjectDatabase() => throw NotSupported();

        public virtual void CancelImportProjectDatabase() => throw NotSupported();

        /// <summary>
        /// Each derived channel supplies its own Dispose.
        /// </summary>
        public abstract void Dispose();

        protected NotSupportedException NotSupported()
        {
            // Version 14, for example, gives "The project server contract V14 does not offer this
            // operation."
            return new NotSupportedException($"The project server contract V{Version} does not offer this operation.");
        }
    }
}

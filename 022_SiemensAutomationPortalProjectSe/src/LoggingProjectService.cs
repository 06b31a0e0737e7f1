/*
 * Wraps one project service and forwards each call of three versioned project contracts and a
 * security contract to it, writing a log4net info line after selected operations complete. The
 * logged operations are workspace create, move and delete; upload and download start, cancel and
 * end; revision retain and release; and database export. The constructor stores the single wrapped
 * object under four interface-typed fields, and each explicit interface implementation forwards
 * through the field of its own version, so the inner object's matching implementation is reached.
 * Logged members go through FunctionWithLog or ActionWithLog, which run the inner call first and
 * only then build the message and hand it to LogInfo. LogInfo prefixes the current thread
 * principal's name when one can be read. Reads, locks, custom data, chat, import, revision notes
 * and security calls pass straight through without a log line.
 */
using System;
using log4net;
using Siemens.Automation.Multiuser.Communication.Common;
using Siemens.Automation.Project.Server.ServiceContract;
using Siemens.Automation.Portal.Project.Server.Locking;


namespace Siemens.Automation.Portal.Project.Server
{
    /// <summary>
    /// Logging version of <see cref="IProjectService"/>
    /// </summary>
    internal class LoggingProjectService : IProjectService
    {
        /// <summary>
        /// The four contract fields all hold the same object, set in the constructor. Keeping one
        /// field per interface type lets each region call the member of the very version it
        /// implements without casts, which matters when the inner service implements same-named
        /// members differently per interface.
        /// </summary>
        private readonly IProjectContractV14 m_InnerProjectServiceV14;
        private readonly IProjectContractV15 m_InnerProjectServiceV15;
        private readonly IProjectContractV30 m_InnerProjectServiceV30;
        private readonly IProjectSecurityContract m_ProjectSecurityContract;
        /// <summary>
        /// Receives every message produced by LogInfo, always at Info level.
        /// </summary>
        private readonly ILog m_Log;

        /// <summary>
        /// Creates a new <see cref="LoggingProjectService"/> that logs calls to the given <paramref name="projectService"/>.
        /// </summary>
        /// <param name="projectService">project service to be wrapped in a logging service</param>
        /// <param name="log">log to use for logging the operations</param>
        public LoggingProjectService(IProjectService projectService, ILog log)
        {
            // These assignments compile without casts only because IProjectService inherits all
            // four contracts. Neither argument is checked here, so a null projectService or log
            // shows up as a NullReferenceException on the first forwarded call or the first log
            // line.
            m_InnerProjectServiceV14 = projectService;
            m_InnerProjectServiceV15 = projectService;
            m_InnerProjectServiceV30 = projectService;
            m_ProjectSecurityContract = projectService;
            m_Log = log;
        }

        #region V14

        /// <summary>
        /// Ping is forwarded without logging, so no line is written however often it is called.
        /// </summary>
        void IProjectContractV14.Ping()
        {
            m_InnerProjectServiceV14.Ping();
        }

        int IProjectContractV14.CreateWorkspace(WorkspaceInitDataDo workspaceInitData)
        {
            // The inner call runs first, and its returned id is fed into the message. For example,
            // id 7 on a computer named PC-A logs "Created workspace 7 for computer PC-A.". If the
            // inner call throws, nothing is logged and the exception reaches the caller unchanged.
            return FunctionWithLog(
                () => m_InnerProjectServiceV14.CreateWorkspace(workspaceInitData),
                workspaceId => $"Created workspace {workspaceId} for computer {workspaceInitData.ComputerName}.");
        }

        void IProjectContractV14.MoveWorkspace(int workspaceId, WorkspaceInitDataDo workspaceInitData)
        {
            // No return value, so ActionWithLog is used. The message is built only after the move
            // returns and names just the workspace id, not the new init data.
            ActionWithLog(
                () => m_InnerProjectServiceV14.MoveWorkspace(workspaceId, workspaceInitData),
                () => $"Moved workspace {workspaceId}.");
        }

        bool IProjectContractV14.DeleteWorkspace(int workspaceId)
        {
            // The boolean result is discarded by the message lambda, so the same "Deleted" line is
            // written whether the inner service returns true or false. The caller still receives
            // the real value.
            return FunctionWithLog(
                () => m_InnerProjectServiceV14.DeleteWorkspace(workspaceId),
                _ => $"Deleted workspace {workspaceId}.");
        }

        System.Collections.Generic.IEnumerable<WorkspaceDataDo> IProjectContractV14.GetWorkspaces()
        {
            // The sequence is returned as-is. If the inner service yields a lazily evaluated
            // sequence, enumeration happens in the caller, after this method has returned.
            return m_InnerProjectServiceV14.GetWorkspaces();
        }

        WorkspaceDataDo IProjectContractV14.GetWorkspace(int workspaceId)
        {
            return m_InnerProjectServiceV14.GetWorkspace(workspaceId);
        }

        void IProjectContractV14.UpdateWorkspaceCustomData(int workspaceId, string customData)
        {
            m_InnerProjectServiceV14.UpdateWorkspaceCustomData(workspaceId, customData);
        }

        byte[] IProjectContractV14.StartUpload(int clientWorkspaceId, int contractVersion)
        {
            // The returned byte array goes back to the caller untouched and does not appear in the
            // message.
            return FunctionWithLog(
                () => m_InnerProjectServiceV14.StartUpload(clientWorkspaceId, contractVersion),
                _ => $"Started upload for workspace {clientWorkspaceId}.");
        }

        void IProjectContractV14.PutChunk(int clientWorkspaceId, byte[] data)
        {
            // Chunk transfer is not logged; for an upload the log records only its start,
            // cancellation and end, never the individual PutChunk calls.
            m_InnerProjectServiceV14.PutChunk(clientWorkspaceId, data);
        }

        void IProjectContractV14.CancelUpload(int clientWorkspaceId)
        {
            ActionWithLog(
                () => m_InnerProjectServiceV14.CancelUpload(clientWorkspaceId),
                () => $"Cancelled upload for workspace {clientWorkspaceId}.");
        }

        int IProjectContractV14.EndUpload(int clientWorkspaceId, Guid[] modifiedGuids, string commentJson)
        {
            // The message pairs the workspace with the revision the inner service created. For
            // example, workspace 3 returning 42 logs "Finished upload for workspace 3. Created
            // revision 42.".
            return FunctionWithLog(
                () => m_InnerProjectServiceV14.EndUpload(clientWorkspaceId, modifiedGuids, commentJson),
                createdRevision => $"Finished upload for workspace {clientWorkspaceId}. Created revision {createdRevision}.");
        }

        void IProjectContractV14.StartDownload(int clientWorkspaceId, byte[] fingerprints, int revision, int contractVersion)
        {
            // The message records the requested revision; the fingerprints are not logged.
            // EndDownload later logs the revision actually obtained.
            ActionWithLog(
                () => m_InnerProjectServiceV14.StartDownload(clientWorkspaceId, fingerprints, revision, contractVersion),
                () => $"Started download of revision {revision} for workspace {clientWorkspaceId}.");
        }

        //Custom Code - Backup and restore stuff
        public void CancelExportProjectDatabase()
        {
            // This member is public rather than explicit, so it is callable directly on the class
            // and also satisfies any implemented interface member with this signature. It forwards
            // through the V30 view, and its fixed message names neither a project nor a workspace.
            ActionWithLog(
                () => m_InnerProjectServiceV30.CancelExportProjectDatabase(),
                () => "Exporing has been canceled for the specified project ");
        }
        //End of Customd Code

        byte[] IProjectContractV14.GetChunk(int clientWorkspaceId)
        {
            // Called once per downloaded chunk and deliberately left without a log line, like
            // PutChunk.
            return m_InnerProjectServiceV14.GetChunk(clientWorkspaceId);
        }

        void IProjectContractV14.CancelDownload(int clientWorkspaceId)
        {
            // Logged only after the inner cancel returns; a cancel that throws leaves no line.
            ActionWithLog(
                () => m_InnerProjectServiceV14.CancelDownload(clientWorkspaceId),
                () => $"Cancelled download for workspace {clientWorkspaceId}.");
        }

        int IProjectContractV14.EndDownload(int clientWorkspaceId)
        {
            // For example, workspace 3 ending a download that returns 40 logs "Finished download
            // for workspace 3. Got revision 40.".
            return FunctionWithLog(
                () => m_InnerProjectServiceV14.EndDownload(clientWorkspaceId),
                gotRevision => $"Finished download for workspace {clientWorkspaceId}. Got revision {gotRevision}.");
        }

        bool IProjectContractV14.TryAcquireProjectLock(int clientWorkspaceId)
        {
            // Project and object lock calls pass their results through unlogged, so refused lock
            // attempts leave no trace in this log.
            return m_InnerProjectServiceV14.TryAcquireProjectLock(clientWorkspaceId);
        }

        void IProjectContractV14.ReleaseProjectLock(int clientWorkspaceId)
        {
            m_InnerProjectServiceV14.ReleaseProjectLock(clientWorkspaceId);
        }

        LockResultDo IProjectContractV14.TryLockObjects(Guid[] guids, int workspaceId, LockConditionsDo conditions)
        {
            // The lock conditions object is forwarded unchanged; any interpretation of it happens
            // in the inner service.
            return m_InnerProjectServiceV14.TryLockObjects(guids, workspaceId, conditions);
        }

        void IProjectContractV14.ReleaseObjectLocks(Guid[] guids, int workspaceId)
        {
            m_InnerProjectServiceV14.ReleaseObjectLocks(guids, workspaceId);
        }

        Guid[] IProjectContractV14.GetLockedObjects(int workspaceId)
        {
            return m_InnerProjectServiceV14.GetLockedObjects(workspaceId);
        }

        LockInfoDo[] IProjectContractV14.GetLockObjectInfos(Guid[] guids, int workspaceId)
        {
            return m_InnerProjectServiceV14.GetLockObjectInfos(guids, workspaceId);
        }

        ProjectStateDo IProjectContractV14.GetProjectState()
        {
            return m_InnerProjectServiceV14.GetProjectState();
        }

        LockSyncResultDo IProjectContractV14.SyncLockObjectInfos(int workspaceId, long fromJournalPosition)
        {
            // The journal position is passed through untouched. This wrapper keeps no state
            // between sync calls, so the caller must track the position it sends next.
            return m_InnerProjectServiceV14.SyncLockObjectInfos(workspaceId, fromJournalPosition);
        }

        int[] IProjectContractV14.GetRevisions()
        {
            return m_InnerProjectServiceV14.GetRevisions();
        }

        HistoryDo[] IProjectContractV14.GetHistory(int fromRevision, int toRevision)
        {
            // The revision range is forwarded without any check here; validation, if any, is up to
            // the inner service.
            return m_InnerProjectServiceV14.GetHistory(fromRevision, toRevision);
        }

        long IProjectContractV14.BatchAddCustomdata(CustomdataDo[] customData)
        {
            // The custom data members forward arguments and returned ids unchanged and log
            // nothing.
            return m_InnerProjectServiceV14.BatchAddCustomdata(customData);
        }

        long IProjectContractV14.AddCustomdata(CustomdataDo customdataPairDo)
        {
            return m_InnerProjectServiceV14.AddCustomdata(customdataPairDo);
        }

        void IProjectContractV14.RemoveCustomdata(Guid guid)
        {
            m_InnerProjectServiceV14.RemoveCustomdata(guid);
        }

        void IProjectContractV14.BatchRemoveCustomdata(CustomdataDo[] customdata)
        {
            m_InnerProjectServiceV14.BatchRemoveCustomdata(customdata);
        }

        CustomdataDo[] IProjectContractV14.GetCustomdata(Guid guid)
        {
            return m_InnerProjectServiceV14.GetCustomdata(guid);
        }

        CustomdataDo[] IProjectContractV14.GetCustomdataSubset(Guid[] guids)
        {
            return m_InnerProjectServiceV14.GetCustomdataSubset(guids);
        }

        CustomdataPageDo IProjectContractV14.GetNextCustomdataPage(long currentId)
        {
            // currentId is the paging cursor handed on to the inner service; this wrapper keeps no
            // paging state of its own.
            return m_InnerProjectServiceV14.GetNextCustomdataPage(currentId);
        }

        int IProjectContractV14.ChatPut(ChatMessageDo message)
        {
            // Chat messages and the id returned for them pass through unlogged.
            return m_InnerProjectServiceV14.ChatPut(message);
        }

        System.Collections.Generic.IEnumerable<ChatMessageDo> IProjectContractV14.ChatGet(int fromId, string user)
        {
            return m_InnerProjectServiceV14.ChatGet(fromId, user);
        }

        void IProjectContractV14.UpdateWorkspaceRevision(int workspaceId, int revisionNumber)
        {
            // Unlike EndDownload, a direct revision update of a workspace writes no log line.
            m_InnerProjectServiceV14.UpdateWorkspaceRevision(workspaceId, revisionNumber);
        }

        #endregion

        #region V15

        /// <summary>
        /// The V15 region mirrors V14 through the V15 view. It differs in workspace data types, in
        /// a change ticket on custom data updates, in uploads that carry change data, and in
        /// revision infos replacing plain revision numbers.
        /// </summary>
        void IProjectContractV15.Ping()
        {
            m_InnerProjectServiceV15.Ping();
        }

        int IProjectContractV15.CreateWorkspace(WorkspaceInitDataDo workspaceInitData)
        {
            return FunctionWithLog(
                () => m_InnerProjectServiceV15.CreateWorkspace(workspaceInitData),
                workspaceId => $"Created workspace {workspaceId} for computer {workspaceInitData.ComputerName}.");
        }

        void IProjectContractV15.MoveWorkspace(int workspaceId, WorkspaceInitDataDo workspaceInitData)
        {
            ActionWithLog(
                () => m_InnerProjectServiceV15.MoveWorkspace(workspaceId, workspaceInitData),
                () => $"Moved workspace {workspaceId}.");
        }

        bool IProjectContractV15.DeleteWorkspace(int workspaceId)
        {
            return FunctionWithLog(
                () => m_InnerProjectServiceV15.DeleteWorkspace(workspaceId),
                _ => $"Deleted workspace {workspaceId}.");
        }

        System.Collections.Generic.IEnumerable<WorkspaceDataDoV15> IProjectContractV15.GetWorkspaces()
        {
            return m_InnerProjectServiceV15.GetWorkspaces();
        }

        WorkspaceDataDoV15 IProjectContractV15.GetWorkspace(int workspaceId)
        {
            return m_InnerProjectServiceV15.GetWorkspace(workspaceId);
        }

        void IProjectContractV15.UpdateWorkspaceCustomData(int workspaceId, string customData, Guid customdataChangeTicket)
        {
            // The change ticket is forwarded as given; this wrapper does not compare or store it.
            m_InnerProjectServiceV15.UpdateWorkspaceCustomData(workspaceId, customData, customdataChangeTicket);
        }

        byte[] IProjectContractV15.StartUpload(int clientWorkspaceId, int contractVersion)
        {
            return FunctionWithLog(
                () => m_InnerProjectServiceV15.StartUpload(clientWorkspaceId, contractVersion),
                _ => $"Started upload for workspace {clientWorkspaceId}.");
        }

        void IProjectContractV15.PutChunk(int clientWorkspaceId, byte[] data)
        {
            m_InnerProjectServiceV15.PutChunk(clientWorkspaceId, data);
        }

        void IProjectContractV15.CancelUpload(int clientWorkspaceId)
        {
            ActionWithLog(
                () => m_InnerProjectServiceV15.CancelUpload(clientWorkspaceId),
                () => $"Cancelled upload for workspace {clientWorkspaceId}.");
        }

        void IProjectContractV15.PutChangeData(int clientWorkspaceId, ChangeDataDo[] changeData)
        {
            // Change data batches are not logged; the upload appears in the log only at
            // StartUpload, CancelUpload and EndUpload.
            m_InnerProjectServiceV15.PutChangeData(clientWorkspaceId, changeData);
        }

        int IProjectContractV15.EndUpload(int clientWorkspaceId, string commentJson)
        {
            // This EndUpload takes no modified-guid array. Its message adds "with change data", so
            // V15 and V30 upload lines can be told apart from V14 ones.
            return FunctionWithLog(
                () => m_InnerProjectServiceV15.EndUpload(clientWorkspaceId, commentJson),
                createdRevision => $"Finished upload for workspace {clientWorkspaceId} with change data. Created revision {createdRevision}.");
        }

        void IProjectContractV15.StartDownload(int clientWorkspaceId, byte[] fingerprints, int revision, int contractVersion)
        {
            ActionWithLog(
                () => m_InnerProjectServiceV15.StartDownload(clientWorkspaceId, fingerprints, revision, contractVersion),
                () => $"Started download of revision {revision} for workspace {clientWorkspaceId}.");
        }

        byte[] IProjectContractV15.GetChunk(int clientWorkspaceId)
        {
            return m_InnerProjectServiceV15.GetChunk(clientWorkspaceId);
        }

        void IProjectContractV15.CancelDownload(int clientWorkspaceId)
        {
            ActionWithLog(
                () => m_InnerProjectServiceV15.CancelDownload(clientWorkspaceId),
                () => $"Cancelled download for workspace {clientWorkspaceId}.");
        }

        int IProjectContractV15.EndDownload(int clientWorkspaceId)
        {
            return FunctionWithLog(
                () => m_InnerProjectServiceV15.EndDownload(clientWorkspaceId),
                gotRevision => $"Finished download for workspace {clientWorkspaceId}. Got revision {gotRevision}.");
        }

        bool IProjectContractV15.TryAcquireProjectLock(int clientWorkspaceId)
        {
            return m_InnerProjectServiceV15.TryAcquireProjectLock(clientWorkspaceId);
        }

        void IProjectContractV15.ReleaseProjectLock(int clientWorkspaceId)
        {
            m_InnerProjectServiceV15.ReleaseProjectLock(clientWorkspaceId);
        }

        LockResultDo IProjectContractV15.TryLockObjects(Guid[] guids, int workspaceId, LockConditionsDo conditions)
        {
            return m_InnerProjectServiceV15.TryLockObjects(guids, workspaceId, conditions);
        }

        void IProjectContractV15.ReleaseObjectLocks(Guid[] guids, int workspaceId)
        {
            m_InnerProjectServiceV15.ReleaseObjectLocks(guids, workspaceId);
        }

        Guid[] IProjectContractV15.GetLockedObjects(int workspaceId)
        {
            return m_InnerProjectServiceV15.GetLockedObjects(workspaceId);
        }

        LockInfoDo[] IProjectContractV15.GetLockObjectInfos(Guid[] guids, int workspaceId)
        {
            return m_InnerProjectServiceV15.GetLockObjectInfos(guids, workspaceId);
        }

        ProjectStateDo IProjectContractV15.GetProjectState()
        {
            return m_InnerProjectServiceV15.GetProjectState();
        }

        LockSyncResultDo IProjectContractV15.SyncLockObjectInfos(int workspaceId, long fromJournalPosition)
        {
            return m_InnerProjectServiceV15.SyncLockObjectInfos(workspaceId, fromJournalPosition);
        }

        RevisionInfoDo[] IProjectContractV15.GetRevisionInfos()
        {
            return m_InnerProjectServiceV15.GetRevisionInfos();
        }

        /// <summary>
        /// This explicit V30 member dispatches through the V15 view of the wrapped object. For
        /// calls made through IProjectContractV30, it takes precedence over the public
        /// GetRevisionInfos further down.
        /// </summary>
        RevisionInfoDo[] IProjectContractV30.GetRevisionInfos()
        {
            return m_InnerProjectServiceV15.GetRevisionInfos();
        }
        HistoryDo[] IProjectContractV15.GetHistory(int fromRevision, int toRevision)
        {
            // The history range is forwarded unchanged, as in the V14 version.
            return m_InnerProjectServiceV15.GetHistory(fromRevision, toRevision);
        }

        ChangeDataPageDo IProjectContractV15.GetChangeData(int revision, long currentSyncId)
        {
            // Change data is read page by page, keyed by revision and the caller's current sync
            // id; the page object is returned untouched.
            return m_InnerProjectServiceV15.GetChangeData(revision, currentSyncId);
        }

        long IProjectContractV15.BatchAddCustomdata(CustomdataDo[] customData)
        {
            return m_InnerProjectServiceV15.BatchAddCustomdata(customData);
        }

        long IProjectContractV15.AddCustomdata(CustomdataDo customdataPairDo)
        {
            return m_InnerProjectServiceV15.AddCustomdata(customdataPairDo);
        }

        void IProjectContractV15.RemoveCustomdata(Guid guid)
        {
            m_InnerProjectServiceV15.RemoveCustomdata(guid);
        }

        void IProjectContractV15.BatchRemoveCustomdata(CustomdataDo[] customdata)
        {
            m_InnerProjectServiceV15.BatchRemoveCustomdata(customdata);
        }

        CustomdataDo[] IProjectContractV15.GetCustomdata(Guid guid)
        {
            return m_InnerProjectServiceV15.GetCustomdata(guid);
        }

        CustomdataDo[] IProjectContractV15.GetCustomdataSubset(Guid[] guids)
        {
            return m_InnerProjectServiceV15.GetCustomdataSubset(guids);
        }

        CustomdataPageDo IProjectContractV15.GetNextCustomdataPage(long currentId)
        {
            return m_InnerProjectServiceV15.GetNextCustomdataPage(currentId);
        }

        int IProjectContractV15.ChatPut(ChatMessageDo message)
        {
            return m_InnerProjectServiceV15.ChatPut(message);
        }

        System.Collections.Generic.IEnumerable<ChatMessageDo> IProjectContractV15.ChatGet(int fromId, string user)
        {
            return m_InnerProjectServiceV15.ChatGet(fromId, user);
        }

        void IProjectContractV15.UpdateWorkspaceRevision(int workspaceId, int revisionNumber)
        {
            m_InnerProjectServiceV15.UpdateWorkspaceRevision(workspaceId, revisionNumber);
        }
        #endregion

        #region V15.2

        void IProjectContractV15.RetainRevision(int clientWorkspaceId, int revision)
        {
            // The retain is logged only once the inner call returns. Its message carries no
            // trailing period, unlike most other lines.
            ActionWithLog(
                () => m_InnerProjectServiceV15.RetainRevision(clientWorkspaceId, revision),
                () => $"Retaining revision {revision} from client workspace {clientWorkspaceId}");
        }

        void IProjectContractV15.ReleaseRevision(int clientWorkspaceId, int revision)
        {
            // This release pairs with RetainRevision for the same workspace and revision; the
            // wrapper itself does not check that pairing.
            ActionWithLog(
                () => m_InnerProjectServiceV15.ReleaseRevision(clientWorkspaceId, revision),
                () => $"Releasing revision {revision} from client workspace {clientWorkspaceId}");
        }

        void IProjectContractV15.AddRevisionNote(int revision, string createdBy, DateTime creationDate, string text)
        {
            // The note's author and creation date are forwarded exactly as given, with no time
            // zone conversion here.
            m_InnerProjectServiceV15.AddRevisionNote(revision, createdBy, creationDate, text);
        }

        bool IProjectContractV30.DeleteRevisions(System.Collections.Generic.IEnumerable<int> revisonNumbers)
        {
            // Although it sits among V15 members, this implements the V30 contract and forwards
            // through the V30 view, without logging. The sequence is passed on as-is, so any
            // enumeration of it happens inside the inner service.
            return m_InnerProjectServiceV30.DeleteRevisions(revisonNumbers);
        }

        RevisionNotePageDo IProjectContractV15.GetRevisionNotes(int revision, long currentSyncId)
        {
            return m_InnerProjectServiceV15.GetRevisionNotes(revision, currentSyncId);
        }

        #endregion

        #region V15.5

        System.Collections.Generic.IDictionary<string, string> IProjectContractV15.GetAlerts()
        {
            // The alert dictionary comes back from the inner service unchanged.
            return m_InnerProjectServiceV15.GetAlerts();
        }

        bool IProjectContractV15.AcknowledgeAlert(string alert)
        {
            // The acknowledgement result is returned without a log line, so acknowledged alerts
            // are not recorded here.
            return m_InnerProjectServiceV15.AcknowledgeAlert(alert);
        }
        #endregion

        #region V30

        void IProjectContractV30.Ping()
        {
            // The V30 region repeats the V15 members through the V30 view. Upload and download
            // start take a TransferOptions object instead of a contract version, and the region
            // adds export and import members.
            m_InnerProjectServiceV30.Ping();
        }

        int IProjectContractV30.CreateWorkspace(WorkspaceInitDataDo workspaceInitData)
        {
            // Same message format as the V14 and V15 versions, so log lines do not show which
            // contract version created the workspace.
            return FunctionWithLog(
                () => m_InnerProjectServiceV30.CreateWorkspace(workspaceInitData),
                workspaceId => $"Created workspace {workspaceId} for computer {workspaceInitData.ComputerName}.");
        }

        void IProjectContractV30.MoveWorkspace(int workspaceId, WorkspaceInitDataDo workspaceInitData)
        {
            ActionWithLog(
                () => m_InnerProjectServiceV30.MoveWorkspace(workspaceId, workspaceInitData),
                () => $"Moved workspace {workspaceId}.");
        }

        bool IProjectContractV30.DeleteWorkspace(int workspaceId)
        {
            return FunctionWithLog(
                () => m_InnerProjectServiceV30.DeleteWorkspace(workspaceId),
                _ => $"Deleted workspace {workspaceId}.");
        }

        System.Collections.Generic.IEnumerable<WorkspaceDataDoV15> IProjectContractV30.GetWorkspaces()
        {
            return m_InnerProjectServiceV30.GetWorkspaces();
        }

        WorkspaceDataDoV15 IProjectContractV30.GetWorkspace(int workspaceId)
        {
            return m_InnerProjectServiceV30.GetWorkspace(workspaceId);
        }

        void IProjectContractV30.UpdateWorkspaceCustomData(int workspaceId, string customData, Guid customdataChangeTicket)
        {
            m_InnerProjectServiceV30.UpdateWorkspaceCustomData(workspaceId, customData, customdataChangeTicket);
        }

        byte[] IProjectContractV30.StartUpload(int clientWorkspaceId, TransferOptions transferOptions)
        {
            // The message reads CompressionStrategy and DeltaVersion after the inner call has
            // returned. For example, workspace 3 logs "Started upload for workspace 3 using
            // compression strategy '…' and delta version '…'." with each option's string form
            // filled in.
            return FunctionWithLog(
                () => m_InnerProjectServiceV30.StartUpload(clientWorkspaceId, transferOptions),
                _ => $"Started upload for workspace {clientWorkspaceId} using compression strategy '{transferOptions.CompressionStrategy}' and delta version '{transferOptions.DeltaVersion}'.");
        }

        void IProjectContractV30.PutChunk(int clientWorkspaceId, byte[] data)
        {
            // Each upload chunk passes straight through, as in the older contracts.
            m_InnerProjectServiceV30.PutChunk(clientWorkspaceId, data);
        }

        void IProjectContractV30.CancelUpload(int clientWorkspaceId)
        {
            ActionWithLog(
                () => m_InnerProjectServiceV30.CancelUpload(clientWorkspaceId),
                () => $"Cancelled upload for workspace {clientWorkspaceId}.");
        }

        void IProjectContractV30.PutChangeData(int clientWorkspaceId, ChangeDataDo[] changeData)
        {
            m_InnerProjectServiceV30.PutChangeData(clientWorkspaceId, changeData);
        }

        int IProjectContractV30.EndUpload(int clientWorkspaceId, string commentJson)
        {
            // The line is identical to the V15 upload message, so the contract version is not
            // distinguishable from it.
            return FunctionWithLog(
                () => m_InnerProjectServiceV30.EndUpload(clientWorkspaceId, commentJson),
                createdRevision => $"Finished upload for workspace {clientWorkspaceId} with change data. Created revision {createdRevision}.");
        }

        void IProjectContractV30.StartDownload(int clientWorkspaceId, byte[] fingerprints, int revision, TransferOptions transferOptions)
        {
            // The transfer options are logged alongside the requested revision, in the same style
            // as the V30 StartUpload line.
            ActionWithLog(
                () => m_InnerProjectServiceV30.StartDownload(clientWorkspaceId, fingerprints, revision, transferOptions),
                () => $"Started download of revision {revision} for workspace {clientWorkspaceId} using compression strategy '{transferOptions.CompressionStrategy}' and delta version '{transferOptions.DeltaVersion}'.");
        }


        //Custom Code - Backup and restore stuff
        public void StartExportProjectDatabase()
        {
            // Starting an export writes a fixed line after the inner call returns; the export's
            // progress lives in the inner service, not here.
            ActionWithLog(
                () => m_InnerProjectServiceV30.StartExportProjectDatabase(),
                () => "Started Exporting Database files ");
        }
        public byte[] GetExportProjectDatabaseChunk()
        {
            // The chunk is returned unchanged and the lambda ignores it. Each fetched chunk writes
            // the same fixed line, so a long export produces one log line per chunk.
            return FunctionWithLog(
                () => m_InnerProjectServiceV30.GetExportProjectDatabaseChunk(),
                (bytes) => "Getting the chunks of database file ");
        }
        public void EndExportProjectDatabase()
        {
            // The end of an export is logged only after the inner call returns without throwing.
            ActionWithLog(
                () => m_InnerProjectServiceV30.EndExportProjectDatabase(),
                () => "Exporing has been ended ");
        }
        //End of Customd Code


        byte[] IProjectContractV30.GetChunk(int clientWorkspaceId)
        {
            // This GetChunk is unlogged, like its V14 and V15 counterparts.
            return m_InnerProjectServiceV30.GetChunk(clientWorkspaceId);
        }

        void IProjectContractV30.CancelDownload(int clientWorkspaceId)
        {
            ActionWithLog(
                () => m_InnerProjectServiceV30.CancelDownload(clientWorkspaceId),
                () => $"Cancelled download for workspace {clientWorkspaceId}.");
        }

        int IProjectContractV30.EndDownload(int clientWorkspaceId)
        {
            // The message format matches the older EndDownload members.
            return FunctionWithLog(
                () => m_InnerProjectServiceV30.EndDownload(clientWorkspaceId),
                gotRevision => $"Finished download for workspace {clientWorkspaceId}. Got revision {gotRevision}.");
        }

        bool IProjectContractV30.TryAcquireProjectLock(int clientWorkspaceId)
        {
            // The V30 project lock members forward exactly as in the older regions.
            return m_InnerProjectServiceV30.TryAcquireProjectLock(clientWorkspaceId);
        }

        void IProjectContractV30.ReleaseProjectLock(int clientWorkspaceId)
        {
            m_InnerProjectServiceV30.ReleaseProjectLock(clientWorkspaceId);
        }

        LockResultDo IProjectContractV30.TryLockObjects(Guid[] guids, int workspaceId, LockConditionsDo conditions)
        {
            return m_InnerProjectServiceV30.TryLockObjects(guids, workspaceId, conditions);
        }

        void IProjectContractV30.ReleaseObjectLocks(Guid[] guids, int workspaceId)
        {
            m_InnerProjectServiceV30.ReleaseObjectLocks(guids, workspaceId);
        }

        Guid[] IProjectContractV30.GetLockedObjects(int workspaceId)
        {
            return m_InnerProjectServiceV30.GetLockedObjects(workspaceId);
        }

        LockInfoDo[] IProjectContractV30.GetLockObjectInfos(Guid[] guids, int workspaceId)
        {
            return m_InnerProjectServiceV30.GetLockObjectInfos(guids, workspaceId);
        }

        ProjectStateDo IProjectContractV30.GetProjectState()
        {
            return m_InnerProjectServiceV30.GetProjectState();
        }

        LockSyncResultDo IProjectContractV30.SyncLockObjectInfos(int workspaceId, long fromJournalPosition)
        {
            // As before, the caller owns the journal position passed in; nothing is cached here.
            return m_InnerProjectServiceV30.SyncLockObjectInfos(workspaceId, fromJournalPosition);
        }

        public RevisionInfoDo[] GetRevisionInfos()
        {
            // This public member forwards through the V30 view. It serves direct calls on the
            // class and any implemented interface member with this signature that is not
            // explicitly implemented.
            return m_InnerProjectServiceV30.GetRevisionInfos();
        }

        HistoryDo[] IProjectContractV30.GetHistory(int fromRevision, int toRevision)
        {
            return m_InnerProjectServiceV30.GetHistory(fromRevision, toRevision);
        }

        ChangeDataPageDo IProjectContractV30.GetChangeData(int revision, long currentSyncId)
        {
            return m_InnerProjectServiceV30.GetChangeData(revision, currentSyncId);
        }

        long IProjectContractV30.BatchAddCustomdata(CustomdataDo[] customData)
        {
            // Batch custom data results are passed back as returned by the inner service.
            return m_InnerProjectServiceV30.BatchAddCustomdata(customData);
        }

        long IProjectContractV30.AddCustomdata(CustomdataDo customdataPairDo)
        {
            return m_InnerProjectServiceV30.AddCustomdata(customdataPairDo);
        }

        void IProjectContractV30.RemoveCustomdata(Guid guid)
        {
            m_InnerProjectServiceV30.RemoveCustomdata(guid);
        }

        void IProjectContractV30.BatchRemoveCustomdata(CustomdataDo[] customdata)
        {
            m_InnerProjectServiceV30.BatchRemoveCustomdata(customdata);
        }

        CustomdataDo[] IProjectContractV30.GetCustomdata(Guid guid)
        {
            return m_InnerProjectServiceV30.GetCustomdata(guid);
        }

        CustomdataDo[] IProjectContractV30.GetCustomdataSubset(Guid[] guids)
        {
            return m_InnerProjectServiceV30.GetCustomdataSubset(guids);
        }

        CustomdataPageDo IProjectContractV30.GetNextCustomdataPage(long currentId)
        {
            return m_InnerProjectServiceV30.GetNextCustomdataPage(currentId);
        }

        int IProjectContractV30.ChatPut(ChatMessageDo message)
        {
            // Chat calls in V30 are also unlogged.
            return m_InnerProjectServiceV30.ChatPut(message);
        }

        System.Collections.Generic.IEnumerable<ChatMessageDo> IProjectContractV30.ChatGet(int fromId, string user)
        {
            return m_InnerProjectServiceV30.ChatGet(fromId, user);
        }

        void IProjectContractV30.UpdateWorkspaceRevision(int workspaceId, int revisionNumber)
        {
            m_InnerProjectServiceV30.UpdateWorkspaceRevision(workspaceId, revisionNumber);
        }

        void IProjectContractV30.RetainRevision(int clientWorkspaceId, int revision)
        {
            // The message text is identical to the V15 retain line.
            ActionWithLog(
                () => m_InnerProjectServiceV30.RetainRevision(clientWorkspaceId, revision),
                () => $"Retaining revision {revision} from client workspace {clientWorkspaceId}");
        }

        void IProjectContractV30.ReleaseRevision(int clientWorkspaceId, int revision)
        {
            // Releasing is logged after the inner call succeeds, as with retaining.
            ActionWithLog(
                () => m_InnerProjectServiceV30.ReleaseRevision(clientWorkspaceId, revision),
                () => $"Releasing revision {revision} from client workspace {clientWorkspaceId}");
        }

        void IProjectContractV30.AddRevisionNote(int revision, string createdBy, DateTime creationDate, string text)
        {
            // Revision notes are forwarded unlogged, and the creation date is not altered.
            m_InnerProjectServiceV30.AddRevisionNote(revision, createdBy, creationDate, text);
        }

        RevisionNotePageDo IProjectContractV30.GetRevisionNotes(int revision, long currentSyncId)
        {
            return m_InnerProjectServiceV30.GetRevisionNotes(revision, currentSyncId);
        }

        System.Collections.Generic.IDictionary<string, string> IProjectContractV30.GetAlerts()
        {
            // Alerts are read through the V30 view and returned as-is.
            return m_InnerProjectServiceV30.GetAlerts();
        }

        bool IProjectContractV30.AcknowledgeAlert(string alert)
        {
            return m_InnerProjectServiceV30.AcknowledgeAlert(alert);
        }


        //For Import Database files


        //Custom Code - Backup and restore stuff

        public void StartImportProjectDatabase()
        {
            // The import members forward without logging, unlike the export members.
            m_InnerProjectServiceV30.StartImportProjectDatabase();
        }

        public void PutImportProjectDatabaseChunk(byte[] fileBytes)
        {
            // Each import chunk is passed through as received. The wrapper neither tracks nor
            // checks the order of start, chunk, end and cancel calls.
            m_InnerProjectServiceV30.PutImportProjectDatabaseChunk(fileBytes);
        }

        public void EndImportProjectDatabase()
        {
            // Ending an import writes no log line here.
            m_InnerProjectServiceV30.EndImportProjectDatabase();
        }

        public void CancelImportProjectDatabase()
        {
            // Cancelling an import is likewise unlogged.
            m_InnerProjectServiceV30.CancelImportProjectDatabase();
        }

        //End of Custom Code

        #endregion

        #region Project Service Security-V30  

        public string GetRoleForUser(string userName)
        {
            // The security members go through the separate security contract field, which holds
            // the same wrapped object. None of them log, so role changes are not recorded by this
            // wrapper.
            return m_ProjectSecurityContract.GetRoleForUser(userName);
        }

        public void AddUsersToRoles(string[] userNames, string roleName)
        {
            // The user names and role name are forwarded unchanged.
            m_ProjectSecurityContract.AddUsersToRoles(userNames, roleName);
        }

        public void RemoveUsersFromRoles(string[] userNames, string roleName)
        {
            // Removal is forwarded as given, with no check that the users hold the role.
            m_ProjectSecurityContract.RemoveUsersFromRoles(userNames, roleName);
        }

        public string[] GetUsersInRole(string roleName)
        {
            // The returned array comes straight from the inner service.
            return m_ProjectSecurityContract.GetUsersInRole(roleName);
        }

        public string[] GetAllRoles()
        {
            // The role list is returned without caching.
            return m_ProjectSecurityContract.GetAllRoles();
        }
        #endregion

        #region Logging methods

        /// <summary>
        /// func runs first, and the message is built from its result only afterwards, so a throwing
        /// func logs nothing. If logMessage or the log itself throws, the inner call has already
        /// taken effect but the caller gets the exception instead of the result.
        /// </summary>
        private T FunctionWithLog<T>(Func<T> func, Func<T, string> logMessage)
        {
            var result = func();

            LogInfo(logMessage(result));

            return result;
        }

        /// <summary>
        /// This is the no-result counterpart: the action runs, then the message factory is invoked.
        /// Because the factory runs after the action, its message can describe the completed
        /// operation, and a failed action writes nothing.
        /// </summary>
        private void ActionWithLog(Action action, Func<string> logMessage)
        {
            action();

            LogInfo(logMessage());
        }

        /// <summary>
        /// For example, with a thread principal named op1, the message "Deleted workspace 5." is
        /// written as "op1: Deleted workspace 5.". Without a readable principal name, the bare
        /// message is written.
        /// </summary>
        private void LogInfo(string message)
        {
            if (TryGetCurrentUserName(out var userName))
            {
                m_Log.Info($"{userName}: {message}");
            }
            else
            {
                m_Log.Info(message);
            }
        }

        /// <summary>
        /// Reads the principal of the calling thread, so the name reflects whatever principal the
        /// host set for the current request. The null-conditional operators yield null when either
        /// the principal or its identity is missing.
        /// </summary>
        private static bool TryGetCurrentUserName(out string userName)
        {
            // The out parameter must be assigned on every path, including the one through the
            // catch, so it starts as null.
            userName = null;
            try
            {
                userName = System.Threading.Thread.CurrentPrincipal?.Identity?.Name;
            }
            // it can happen, that we do not have rights to evaluate the principal/identity object
            catch (System.Security.SecurityException exc)
            {
                // After the catch, userName remains null, so the method reports false and LogInfo
                // writes the message without a prefix.
                exc.Ignore("");
            }

            // Any non-null name counts as found, so the result reflects only whether the lookup
            // produced a value.
            return userName != null;
        }
        #endregion
    }
}

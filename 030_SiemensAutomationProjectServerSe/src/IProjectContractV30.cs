/*
 * Declares the service contract of a project server: workspaces, chunked upload and download,
 * project and object locks, history and change data, chat, custom data, revision retention and
 * notes, alerts, and database export and import. Client and service match each operation by its
 * Action string, so changing an Action, a parameter or the namespace breaks clients built on this
 * contract. Streamed work runs as a Start call, repeated chunk calls, and an End or Cancel call.
 * The chunk, End and Cancel calls declare OperationNotRunningFault, which no Start call declares.
 * Workspace calls name the workspace by an int id.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using Siemens.Automation.Portal.Project.Server.Locking;

namespace Siemens.Automation.Project.Server.ServiceContract
{
    /// <summary>
    /// The namespace, together with the interface name as the contract name, qualifies the
    /// contract's messages and metadata, so client and service must share both.
    /// </summary>
    [System.ServiceModel.ServiceContract(Namespace = "http://tools.example/automation/multiuser/project/V30")]
    public interface IProjectContractV30
    {
        /// <summary>
        /// A void request-reply call with no declared fault, so a caller learns only whether the
        /// call completed.
        /// </summary>
        [OperationContract(Action = "http://tools.example/automation/multiuser/project/ping")]
        void Ping();

        /// <summary>
        /// InvalidProjectArgumentFault and ProjectServerTooBusyFault carry one fixed fault Action
        /// in every operation that declares them. The other faults use the action WCF derives for
        /// each operation. Only MaxWorkspaceLimitReachedFault is particular to this call.
        /// </summary>
        [OperationContract(Action = "http://tools.example/automation/multiuser/project/createworkspace", ReplyAction = "http://tools.example/automation/multiuser/project/createworkspaceresponse")]
        [FaultContract(typeof(MaxWorkspaceLimitReachedFault))]
        [FaultContract(typeof(InvalidProjectArgumentFault), Action = "http://tools.example/automation/multiuser/invalidprojectargument")]
        [FaultContract(typeof(ProjectServerTooBusyFault), Action = "http://tools.example/automation/multiuser/servertoobusy")]
        int CreateWorkspace(WorkspaceInitDataDo workspaceInitData);

        /// <summary>
        /// Takes the id of an existing workspace and the same WorkspaceInitDataDo type
        /// CreateWorkspace takes. It declares no ReplyAction, so its reply action is WCF's default.
        /// </summary>
        [OperationContract(Action = "http://tools.example/automation/multiuser/project/moveworkspace")]
        [FaultContract(typeof(WorkspaceNotFoundFault))]
        [FaultContract(typeof(InvalidProjectArgumentFault), Action = "http://tools.example/automation/multiuser/invalidprojectargument")]
        [FaultContract(typeof(ProjectServerTooBusyFault), Action = "http://tools.example/automation/multiuser/servertoobusy")]
        void MoveWorkspace(int workspaceId, WorkspaceInitDataDo workspaceInitData);

        /// <summary>
        /// Reports its outcome as a bool and declares no WorkspaceNotFoundFault; the contract
        /// itself does not say what false means.
        /// </summary>
        [OperationContract(Action = "http://tools.example/automation/multiuser/project/deleteworkspace", ReplyAction = "http://tools.example/automation/multiuser/project/deleteworkspaceresponse")]
        [FaultContract(typeof(InvalidProjectArgumentFault), Action = "http://tools.example/automation/multiuser/invalidprojectargument")]
        [FaultContract(typeof(ProjectServerTooBusyFault), Action = "http://tools.example/automation/multiuser/servertoobusy")]
        bool DeleteWorkspace(int workspaceId);

        /// <summary>
        /// Returns the same WorkspaceDataDoV15 type that GetWorkspace returns for a single id.
        /// </summary>
        [OperationContract(Action = "http://tools.example/automation/multiuser/project/getworkspaces", ReplyAction = "http://tools.example/automation/multiuser/project/getworkspacesresponse")]
        [FaultContract(typeof(ProjectServerTooBusyFault), Action = "http://tools.example/automation/multiuser/servertoobusy")]
        IEnumerable<WorkspaceDataDoV15> GetWorkspaces();

        [OperationContract(Action = "http://tools.example/automation/multiuser/project/getworkspace", ReplyAction = "http://tools.example/automation/multiuser/project/getworkspaceresponse")]
        [FaultContract(typeof(WorkspaceNotFoundFault))]
        [FaultContract(typeof(InvalidProjectArgumentFault), Action = "http://tools.example/automation/multiuser/invalidprojectargument")]
        [FaultContract(typeof(ProjectServerTooBusyFault), Action = "http://tools.example/automation/multiuser/servertoobusy")]
        WorkspaceDataDoV15 GetWorkspace(int workspaceId);

        /// <summary>
        /// This is the only operation that declares WorkspaceCustomdataTicketOutdatedFault, the
        /// fault that goes with its Guid ticket argument. A caller catching it has to obtain a
        /// newer ticket before trying again.
        /// </summary>
        [OperationContract(Action = "http://tools.example/automation/multiuser/project/updateworkspacecustomdata", ReplyAction = "http://tools.example/automation/multiuser/project/updateworkspacecustomdataresponse")]
        [FaultContract(typeof(WorkspaceNotFoundFault))]
        [FaultContract(typeof(WorkspaceCustomdataTicketOutdatedFault))]
        [FaultContract(typeof(InvalidProjectArgumentFault), Action = "http://tools.example/automation/multiuser/invalidprojectargument")]
        [FaultContract(typeof(ProjectServerTooBusyFault), Action = "http://tools.example/automation/multiuser/servertoobusy")]
        void UpdateWorkspaceCustomData(int workspaceId, string customData, Guid customdataChangeTicket);

        /// <summary>
        /// Among the upload calls, only this one declares ProjectLockRequiredFault and
        /// IncompatibleTransferOptionsFault. Lock and transfer options are therefore refused here,
        /// before any chunk is sent.
        /// </summary>
        [OperationContract(Action = "http://tools.example/automation/multiuser/project/startuploadnew", ReplyAction = "http://tools.example/automation/multiuser/project/startuploadnewresponse")]
        [FaultContract(typeof(WorkspaceNotFoundFault))]
        [FaultContract(typeof(ProjectLockRequiredFault))]
        [FaultContract(typeof(InvalidProjectArgumentFault), Action = "http://tools.example/automation/multiuser/invalidprojectargument")]
        [FaultContract(typeof(IncompatibleTransferOptionsFault))]
        byte[] StartUpload(int clientWorkspaceId, TransferOptions transferOptions);

        /// <summary>
        /// Marked KeepAlive. It can fail with DeltaStreamInterruptedFault or DeltaPathTooLongFault,
        /// as EndUpload can, but it declares no too-busy fault.
        /// </summary>
        [OperationContract(Action = "http://tools.example/automation/multiuser/project/putchunk")]
        [FaultContract(typeof(OperationNotRunningFault))]
        [FaultContract(typeof(DeltaStreamInterruptedFault))]
        [FaultContract(typeof(DeltaPathTooLongFault))]
        [FaultContract(typeof(InvalidProjectArgumentFault), Action = "http://tools.example/automation/multiuser/invalidprojectargument")]
        [KeepAlive]
        void PutChunk(int clientWorkspaceId, byte[] data);

        /// <summary>
        /// Declares no too-busy fault, only OperationNotRunningFault and the argument fault.
        /// </summary>
        [OperationContract(Action = "http://tools.example/automation/multiuser/project/cancelupload")]
        [FaultContract(typeof(OperationNotRunningFault))]
        [FaultContract(typeof(InvalidProjectArgumentFault), Action = "http://tools.example/automation/multiuser/invalidprojectargument")]
        void CancelUpload(int clientWorkspaceId);

        /// <summary>
        /// Sends ChangeDataDo entries for the same running upload as the chunks, keyed by the same
        /// client workspace id; marked KeepAlive.
        /// </summary>
        [OperationContract(Action = "http://tools.example/automation/multiuser/project/putchangedata")]
        [FaultContract(typeof(OperationNotRunningFault))]
        [FaultContract(typeof(InvalidProjectArgumentFault), Action = "http://tools.example/automation/multiuser/invalidprojectargument")]
        [KeepAlive]
        void PutChangeData(int clientWorkspaceId, ChangeDataDo[] changeData);

        /// <summary>
        /// Takes the comment as a JSON string, so the caller serializes it before the call. Returns
        /// an int.
        /// </summary>
        [OperationContract(Action = "http://tools.example/automation/multiuser/project/enduploadnew")]
        [FaultContract(typeof(OperationNotRunningFault))]
        [FaultContract(typeof(DeltaStreamInterruptedFault))]
        [FaultContract(typeof(DeltaPathTooLongFault))]
        [FaultContract(typeof(InvalidProjectArgumentFault), Action = "http://tools.example/automation/multiuser/invalidprojectargument")]
        int EndUpload(int clientWorkspaceId, string commentJson);

        // Download
        [OperationContract(Action = "http://tools.example/automation/multiuser/project/startdownloadrevisionnew", ReplyAction = "http://tools.example/automation/multiuser/project/startdownloadrevisionnewresponse")]
        [FaultContract(typeof(WorkspaceNotFoundFault))]
        [FaultContract(typeof(RevisionNotFoundFault))]
        [FaultContract(typeof(DownloadOperationLimitReachedFault))]
        [FaultContract(typeof(InvalidProjectArgumentFault), Action = "http://tools.example/automation/multiuser/invalidprojectargument")]
        [FaultContract(typeof(ProjectServerTooBusyFault), Action = "http://tools.example/automation/multiuser/servertoobusy")]
        [FaultContract(typeof(IncompatibleTransferOptionsFault))]
        void StartDownload(int clientWorkspaceId, byte[] fingerprints, int revision, TransferOptions transferOptions);

        /// <summary>
        /// Returns bytes of the download that StartDownload began. StartDownload takes fingerprints
        /// as a byte array, a revision number and TransferOptions. Marked KeepAlive.
        /// </summary>
        [OperationContract(Action = "http://tools.example/automation/multiuser/project/getchunk")]
        [FaultContract(typeof(OperationNotRunningFault))]
        [FaultContract(typeof(DeltaStreamInterruptedFault))]
        [FaultContract(typeof(InvalidProjectArgumentFault), Action = "http://tools.example/automation/multiuser/invalidprojectargument")]
        [KeepAlive]
        byte[] GetChunk(int clientWorkspaceId);

        /// <summary>
        /// Like CancelUpload, declares no too-busy fault.
        /// </summary>
        [OperationContract(Action = "http://tools.example/automation/multiuser/project/canceldownload")]
        [FaultContract(typeof(OperationNotRunningFault))]
        [FaultContract(typeof(InvalidProjectArgumentFault), Action = "http://tools.example/automation/multiuser/invalidprojectargument")]
        void CancelDownload(int clientWorkspaceId);

        /// <summary>
        /// Unlike EndUpload, takes only the workspace id. Returns an int.
        /// </summary>
        [OperationContract(Action = "http://tools.example/automation/multiuser/project/enddownloadnew")]
        [FaultContract(typeof(OperationNotRunningFault))]
        [FaultContract(typeof(DeltaStreamInterruptedFault))]
        [FaultContract(typeof(InvalidProjectArgumentFault), Action = "http://tools.example/automation/multiuser/invalidprojectargument")]
        int EndDownload(int clientWorkspaceId);

        /// <summary>
        /// Reports a refused lock as false, not as a fault. StartUpload, ReleaseProjectLock,
        /// RetainRevision and ReleaseRevision are the calls that declare ProjectLockRequiredFault.
        /// Marked KeepAlive.
        /// </summary>
        [OperationContract(Action = "http://tools.example/automation/multiuser/project/tryacquireprojectlock")]
        [FaultContract(typeof(WorkspaceNotFoundFault))]
        [FaultContract(typeof(InvalidProjectArgumentFault), Action = "http://tools.example/automation/multiuser/invalidprojectargument")]
        [FaultContract(typeof(ProjectServerTooBusyFault), Action = "http://tools.example/automation/multiuser/servertoobusy")]
        [KeepAlive]
        bool TryAcquireProjectLock(int clientWorkspaceId);

        /// <summary>
        /// Outside the Start, chunk, End and Cancel groups, this is the only operation that also
        /// declares OperationNotRunningFault.
        /// </summary>
        [OperationContract(Action = "http://tools.example/automation/multiuser/project/releaseprojectlock")]
        [FaultContract(typeof(OperationNotRunningFault))]
        [FaultContract(typeof(WorkspaceNotFoundFault))]
        [FaultContract(typeof(ProjectLockRequiredFault))]
        [FaultContract(typeof(InvalidProjectArgumentFault), Action = "http://tools.example/automation/multiuser/invalidprojectargument")]
        [FaultContract(typeof(ProjectServerTooBusyFault), Action = "http://tools.example/automation/multiuser/servertoobusy")]
        void ReleaseProjectLock(int clientWorkspaceId);

        /// <summary>
        /// Takes the guids before the workspace id, unlike most calls. The conditions are a
        /// LockConditionsDo flag set, so 3 asks for NotHeldByOther and WorkspaceUpToDate together,
        /// and 0 (None) asks for neither.
        /// </summary>
        [OperationContract(Action = "http://tools.example/automation/multiuser/project/trylockobjects")]
        [FaultContract(typeof(WorkspaceNotFoundFault))]
        [FaultContract(typeof(InvalidProjectArgumentFault), Action = "http://tools.example/automation/multiuser/invalidprojectargument")]
        [FaultContract(typeof(ProjectServerTooBusyFault), Action = "http://tools.example/automation/multiuser/servertoobusy")]
        LockResultDo TryLockObjects(Guid[] guids, int workspaceId, LockConditionsDo conditions);

        /// <summary>
        /// The Action's name is not the method name; the Action is what travels. The argument
        /// order, guids then workspace id, matches TryLockObjects.
        /// </summary>
        [OperationContract(Action = "http://tools.example/automation/multiuser/project/releaseobjects")]
        [FaultContract(typeof(WorkspaceNotFoundFault))]
        [FaultContract(typeof(InvalidProjectArgumentFault), Action = "http://tools.example/automation/multiuser/invalidprojectargument")]
        [FaultContract(typeof(ProjectServerTooBusyFault), Action = "http://tools.example/automation/multiuser/servertoobusy")]
        void ReleaseObjectLocks(Guid[] guids, int workspaceId);

        /// <summary>
        /// The attributes stand in a different order here; order has no effect on the contract.
        /// </summary>
        [FaultContract(typeof(WorkspaceNotFoundFault))]
        [OperationContract(Action = "http://tools.example/automation/multiuser/project/getlockedobjects")]
        [FaultContract(typeof(InvalidProjectArgumentFault), Action = "http://tools.example/automation/multiuser/invalidprojectargument")]
        [FaultContract(typeof(ProjectServerTooBusyFault), Action = "http://tools.example/automation/multiuser/servertoobusy")]
        Guid[] GetLockedObjects(int workspaceId);

        /// <summary>
        /// Takes a workspace id and a revision number, returns nothing, and declares the common
        /// workspace, argument and too-busy faults.
        /// </summary>
        [OperationContract(Action = "http://tools.example/automation/multiuser/project/updateworkspacerevision")]
        [FaultContract(typeof(WorkspaceNotFoundFault))]
        [FaultContract(typeof(InvalidProjectArgumentFault), Action = "http://tools.example/automation/multiuser/invalidprojectargument")]
        [FaultContract(typeof(ProjectServerTooBusyFault), Action = "http://tools.example/automation/multiuser/servertoobusy")]
        void UpdateWorkspaceRevision(int workspaceId, int revisionNumber);

        /// <summary>
        /// The method name and the Action's name differ. Returns a LockInfoDo array for the given
        /// guids in the given workspace.
        /// </summary>
        [OperationContract(Action = "http://tools.example/automation/multiuser/project/getlockedobjectinfos")]
        [FaultContract(typeof(WorkspaceNotFoundFault))]
        [FaultContract(typeof(InvalidProjectArgumentFault), Action = "http://tools.example/automation/multiuser/invalidprojectargument")]
        [FaultContract(typeof(ProjectServerTooBusyFault), Action = "http://tools.example/automation/multiuser/servertoobusy")]
        LockInfoDo[] GetLockObjectInfos(Guid[] guids, int workspaceId);

        /// <summary>
        /// Takes no workspace and declares no fault. Marked KeepAlive.
        /// </summary>
        [OperationContract(Action = "http://tools.example/automation/multiuser/project/getprojectstate")]
        [KeepAlive]
        ProjectStateDo GetProjectState();

        /// <summary>
        /// The caller passes a long journal position and receives a LockSyncResultDo. The Action is
        /// named after the result, not the method.
        /// </summary>
        [OperationContract(Action = "http://tools.example/automation/multiuser/project/locksyncresult")]
        [FaultContract(typeof(WorkspaceNotFoundFault))]
        [FaultContract(typeof(InvalidProjectArgumentFault), Action = "http://tools.example/automation/multiuser/invalidprojectargument")]
        [FaultContract(typeof(ProjectServerTooBusyFault), Action = "http://tools.example/automation/multiuser/servertoobusy")]
        LockSyncResultDo SyncLockObjectInfos(int workspaceId, long fromJournalPosition);

        /// <summary>
        /// Takes no argument and declares only the too-busy fault.
        /// </summary>
        [OperationContract(Action = "http://tools.example/automation/multiuser/project/getrevisioninfos")]
        [FaultContract(typeof(ProjectServerTooBusyFault), Action = "http://tools.example/automation/multiuser/servertoobusy")]
        RevisionInfoDo[] GetRevisionInfos();

        // Chat
        [OperationContract(Action = "http://tools.example/automation/multiuser/project/chatput")]
        [FaultContract(typeof(InvalidProjectArgumentFault), Action = "http://tools.example/automation/multiuser/invalidprojectargument")]
        int ChatPut(ChatMessageDo message);

        /// <summary>
        /// ChatGet and ChatPut declare only the argument fault and no too-busy fault.
        /// </summary>
        [OperationContract(Action = "http://tools.example/automation/multiuser/project/chatget")]
        [FaultContract(typeof(InvalidProjectArgumentFault), Action = "http://tools.example/automation/multiuser/invalidprojectargument")]
        IEnumerable<ChatMessageDo> ChatGet(int fromId, string user);

        /// <summary>
        /// Reads the HistoryDo entries between two revision numbers and declares no fault at all.
        /// </summary>
        [OperationContract(Action = "http://tools.example/automation/multiuser/project/gethistory")]
        HistoryDo[] GetHistory(int fromRevision, int toRevision);

        /// <summary>
        /// Takes a revision and a long currentSyncId and returns a page type. GetRevisionNotes has
        /// the same shape.
        /// </summary>
        [OperationContract(Action = "http://tools.example/automation/multiuser/project/getchangedata")]
        ChangeDataPageDo GetChangeData(int revision, long currentSyncId);

        /// <summary>
        /// Returns a long, as AddCustomdata does. The custom-data calls declare only the too-busy
        /// fault.
        /// </summary>
        [OperationContract(Action = "http://tools.example/automation/multiuser/project/customdata/batchadd")]
        [FaultContract(typeof(ProjectServerTooBusyFault), Action = "http://tools.example/automation/multiuser/servertoobusy")]
        long BatchAddCustomdata(CustomdataDo[] customdataArray);

        [OperationContract(Action = "http://tools.example/automation/multiuser/project/customdata/add")]
        [FaultContract(typeof(ProjectServerTooBusyFault), Action = "http://tools.example/automation/multiuser/servertoobusy")]
        long AddCustomdata(CustomdataDo customdataDo);

        /// <summary>
        /// Removes by a single Guid, whereas BatchRemoveCustomdata takes whole CustomdataDo
        /// objects.
        /// </summary>
        [OperationContract(Action = "http://tools.example/automation/multiuser/project/customdata/remove")]
        [FaultContract(typeof(ProjectServerTooBusyFault), Action = "http://tools.example/automation/multiuser/servertoobusy")]
        void RemoveCustomdata(Guid guid);

        /// <summary>
        /// This Action, like the getSubset one, mixes upper and lower case. Actions are matched as
        /// written, so the case must stay.
        /// </summary>
        [OperationContract(Action = "http://tools.example/automation/multiuser/project/customdata/BatchRemove")]
        [FaultContract(typeof(ProjectServerTooBusyFault), Action = "http://tools.example/automation/multiuser/servertoobusy")]
        void BatchRemoveCustomdata(CustomdataDo[] customdataArray);

        /// <summary>
        /// Returns an array for one Guid, not a single object.
        /// </summary>
        [OperationContract(Action = "http://tools.example/automation/multiuser/project/customdata/get")]
        [FaultContract(typeof(ProjectServerTooBusyFault), Action = "http://tools.example/automation/multiuser/servertoobusy")]
        CustomdataDo[] GetCustomdata(Guid guid);

        /// <summary>
        /// Takes an array of guids and returns the matching CustomdataDo array.
        /// </summary>
        [OperationContract(Action = "http://tools.example/automation/multiuser/project/customdata/getSubset")]
        [FaultContract(typeof(ProjectServerTooBusyFault), Action = "http://tools.example/automation/multiuser/servertoobusy")]
        CustomdataDo[] GetCustomdataSubset(Guid[] guids);

        /// <summary>
        /// Takes a long currentId, the same type the add calls return, and returns a
        /// CustomdataPageDo.
        /// </summary>
        [OperationContract(Action = "http://tools.example/automation/multiuser/project/customdata/getnext")]
        [FaultContract(typeof(ProjectServerTooBusyFault), Action = "http://tools.example/automation/multiuser/servertoobusy")]
        CustomdataPageDo GetNextCustomdataPage(long currentId);

        /// <summary>
        /// Takes the client workspace id and a revision number. It declares the lock, workspace and
        /// revision faults together.
        /// </summary>
        [OperationContract(Action = "http://tools.example/automation/multiuser/project/retainrevision")]
        [FaultContract(typeof(ProjectServerTooBusyFault), Action = "http://tools.example/automation/multiuser/servertoobusy")]
        [FaultContract(typeof(ProjectLockRequiredFault))]
        [FaultContract(typeof(WorkspaceNotFoundFault))]
        [FaultContract(typeof(RevisionNotFoundFault))]
        void RetainRevision(int clientWorkspaceid, int revision);

        /// <summary>
        /// Declares the same faults as RetainRevision, so callers can handle both alike.
        /// </summary>
        [OperationContract(Action = "http://tools.example/automation/multiuser/project/releaserevision")]
        [FaultContract(typeof(ProjectServerTooBusyFault), Action = "http://tools.example/automation/multiuser/servertoobusy")]
        [FaultContract(typeof(ProjectLockRequiredFault))]
        [FaultContract(typeof(WorkspaceNotFoundFault))]
        [FaultContract(typeof(RevisionNotFoundFault))]
        void ReleaseRevision(int clientWorkspaceid, int revision);

        /// <summary>
        /// The caller supplies the author and the creation date. It takes no workspace id and
        /// declares no lock fault.
        /// </summary>
        [OperationContract(Action = "http://tools.example/automation/multiuser/project/addrevisionnote")]
        [FaultContract(typeof(ProjectServerTooBusyFault), Action = "http://tools.example/automation/multiuser/servertoobusy")]
        [FaultContract(typeof(RevisionNotFoundFault))]
        void AddRevisionNote(int revision, string createdBy, DateTime creationDate, string text);

        /// <summary>
        /// Paged by a long currentSyncId, like GetChangeData. The Action is kept exactly as
        /// written.
        /// </summary>
        [OperationContract(Action = "http://tools.example/automation/multiuser/project/getrevisonnotes")]
        [FaultContract(typeof(ProjectServerTooBusyFault), Action = "http://tools.example/automation/multiuser/servertoobusy")]
        RevisionNotePageDo GetRevisionNotes(int revision, long currentSyncId);

        /// <summary>
        /// Returns alerts as a string-to-string dictionary and declares no fault.
        /// </summary>
        [OperationContract(Action = "http://tools.example/automation/multiuser/project/getalerts")]
        IDictionary<string, string> GetAlerts();

        /// <summary>
        /// Takes one alert string and reports the outcome as a bool.
        /// </summary>
        [OperationContract(Action = "http://tools.example/automation/multiuser/project/acknowledgealert")]
        bool AcknowledgeAlert(string alert);

        // Revisions

        [OperationContract(Action = "http://tools.example/automation/multiuser/project/deleterevisions")]
        [FaultContract(typeof(RevisionAccessFault))]
        [FaultContract(typeof(ProjectServerTooBusyFault), Action = "http://tools.example/automation/multiuser/servertoobusy")]
        bool DeleteRevisions(IEnumerable<int> revisonNumbers);

        // Database export

        [OperationContract(Action = "http://tools.example/automation/multiuser/project/startexportprojectdatabase")]
        [FaultContract(typeof(DatabaseFileNotFoundFault))]
        [FaultContract(typeof(ProjectServerTooBusyFault), Action = "http://tools.example/automation/multiuser/servertoobusy")]
        void StartExportProjectDatabase();

        /// <summary>
        /// Like every export and import call, takes no workspace id. Marked KeepAlive.
        /// </summary>
        [OperationContract(Action = "http://tools.example/automation/multiuser/project/getexportprojectdatabasechunk")]
        [FaultContract(typeof(OperationNotRunningFault))]
        [KeepAlive]
        byte[] GetExportProjectDatabaseChunk();

        /// <summary>
        /// Declares only OperationNotRunningFault, like the cancel call below.
        /// </summary>
        [OperationContract(Action = "http://tools.example/automation/multiuser/project/endexportprojectdatabase")]
        [FaultContract(typeof(OperationNotRunningFault))]
        void EndExportProjectDatabase();

        /// <summary>
        /// The cancel call of the export; the export's Start call is the one that declares
        /// DatabaseFileNotFoundFault.
        /// </summary>
        [OperationContract(Action = "http://tools.example/automation/multiuser/project/cancelexportprojectdatabase")]
        [FaultContract(typeof(OperationNotRunningFault))]
        void CancelExportProjectDatabase();

        // Database import

        [OperationContract(Action = "http://tools.example/automation/multiuser/project/startimportprojectdatabase")]
        [FaultContract(typeof(ProjectServerTooBusyFault), Action = "http://tools.example/automation/multiuser/servertoobusy")]
        void StartImportProjectDatabase();

        /// <summary>
        /// Sends the import's file bytes. Marked KeepAlive; its Start call declares only the
        /// too-busy fault.
        /// </summary>
        [OperationContract(Action = "http://tools.example/automation/multiuser/project/putimportprojectdatabasechunk")]
        [FaultContract(typeof(OperationNotRunningFault))]
        [KeepAlive]
        void PutImportProjectDatabaseChunk(byte[] fileBytes);

        /// <summary>
        /// Ends the import and declares only OperationNotRunningFault.
        /// </summary>
        [OperationContract(Action = "http://tools.example/automation/multiuser/project/endimportprojectdatabase")]
        [FaultContract(typeof(OperationNotRunningFault))]
        void EndImportProjectDatabase();

        /// <summary>
        /// Cancels the import and, like the End call, declares only OperationNotRunningFault.
        /// </summary>
        [OperationContract(Action = "http://tools.example/automation/multiuser/project/cancelimportprojectdatabase")]
        [FaultContract(typeof(OperationNotRunningFault))]
        void CancelImportProjectDatabase();
    }
}

namespace Siemens.Automation.Project.Server.ServiceContract
{
    using System;
    using System.Collections.Generic;
    using System.ServiceModel;

    using Siemens.Automation.Portal.Project.Server.Locking;

    /// <summary>
    /// WCF contract for the shared project server. Every Action string, the contract Namespace,
    /// each method name and each parameter name are part of the wire format. Changing any of them
    /// breaks clients built against this contract, even when the C# signature still compiles.
    /// </summary>
    [ServiceContract(Namespace = "http://siemens.com/automation/multiuser/project/V14")]
    public interface IProjectContractV14
    {
        #region Misc

        /*
         * Sends a ping to the project server. Used for testing. As the project server
         * doesn't have anything to do, it simply returns.
         */
        [OperationContract(Action = "http://siemens.com/automation/multiuser/project/ping")]
        void Ping();

        #endregion

        #region Workspace

        /*
         * Creates a workspace for a client. Returns his workspaceId.
         */
        [OperationContract(
            Action = "http://siemens.com/automation/multiuser/project/createworkspace",
            ReplyAction = "http://siemens.com/automation/multiuser/project/createworkspaceresponse")]
        [FaultContract(typeof (MaxWorkspaceLimitReachedFault))]
        [FaultContract(typeof(InvalidProjectArgumentFault), Action = "http://siemens.com/automation/multiuser/invalidprojectargument")]
        [FaultContract(typeof(ProjectServerTooBusyFault), Action = "http://siemens.com/automation/multiuser/servertoobusy")]
        int CreateWorkspace(WorkspaceInitDataDo workspaceInitData);

        /*
         * Moves an existing workspace to a different file tree.
         */
        [OperationContract(Action = "http://siemens.com/automation/multiuser/project/moveworkspace")]
        [FaultContract(typeof (WorkspaceNotFoundFault))]
        [FaultContract(typeof(InvalidProjectArgumentFault), Action = "http://siemens.com/automation/multiuser/invalidprojectargument")]
        [FaultContract(typeof(ProjectServerTooBusyFault), Action = "http://siemens.com/automation/multiuser/servertoobusy")]
        void MoveWorkspace(int workspaceId, WorkspaceInitDataDo workspaceInitData);

        /*
         * Deletes an existing workspace immediately.
         * Returns false if the workspace doesn't exist.
         */
        [OperationContract(
            Action = "http://siemens.com/automation/multiuser/project/deleteworkspace",
            ReplyAction = "http://siemens.com/automation/multiuser/project/deleteworkspaceresponse")]
        [FaultContract(typeof(InvalidProjectArgumentFault), Action = "http://siemens.com/automation/multiuser/invalidprojectargument")]
        [FaultContract(typeof(ProjectServerTooBusyFault), Action = "http://siemens.com/automation/multiuser/servertoobusy")]
        bool DeleteWorkspace(int workspaceId);

        /*
         * Returns the existing workspaces.
         */
        [OperationContract(
            Action = "http://siemens.com/automation/multiuser/project/getworkspaces",
            ReplyAction = "http://siemens.com/automation/multiuser/project/getworkspacesresponse")]
        [FaultContract(typeof(ProjectServerTooBusyFault), Action = "http://siemens.com/automation/multiuser/servertoobusy")]
        IEnumerable<WorkspaceDataDo> GetWorkspaces();

        /*
         * Returns the workspace.
         */
        [OperationContract(
            Action = "http://siemens.com/automation/multiuser/project/getworkspace",
            ReplyAction = "http://siemens.com/automation/multiuser/project/getworkspaceresponse")]
        [FaultContract(typeof(WorkspaceNotFoundFault))]
        [FaultContract(typeof(InvalidProjectArgumentFault), Action = "http://siemens.com/automation/multiuser/invalidprojectargument")]
        [FaultContract(typeof(ProjectServerTooBusyFault), Action = "http://siemens.com/automation/multiuser/servertoobusy")]
        WorkspaceDataDo GetWorkspace(int workspaceId);

        /*
         * Updates the workspace's custom data.
         */
        [OperationContract(
            Action = "http://siemens.com/automation/multiuser/project/updateworkspacecustomdata",
            ReplyAction = "http://siemens.com/automation/multiuser/project/updateworkspacecustomdataresponse")]
        [FaultContract(typeof(WorkspaceNotFoundFault))]
        [FaultContract(typeof(InvalidProjectArgumentFault), Action = "http://siemens.com/automation/multiuser/invalidprojectargument")]
        [FaultContract(typeof(ProjectServerTooBusyFault), Action = "http://siemens.com/automation/multiuser/servertoobusy")]
        void UpdateWorkspaceCustomData(int workspaceId, string customData);

        #endregion

        #region Upload

        /*
         * Indicates the client's wish to upload something. At the transfer object distribution points.
         * Before upload, the workspace data is deleted and cannot be accessed before the upload has been ended.
         * Can only be used after acquiring the project lock.
         * Report back all files that need to be transfered (new or modified).
         * Report back all files that are no longer used.
         * An existing operation gets overwritten.
         * New revision is delivered with FinishUpload.
         */
        [OperationContract(
            Action = "http://siemens.com/automation/multiuser/project/startuploadnew",
            ReplyAction = "http://siemens.com/automation/multiuser/project/startuploadnewresponse")]
        [FaultContract(typeof(WorkspaceNotFoundFault))]
        [FaultContract(typeof(ProjectLockRequiredFault))]
        [FaultContract(typeof(InvalidProjectArgumentFault), Action = "http://siemens.com/automation/multiuser/invalidprojectargument")]
        [FaultContract(typeof(UnsupportedTransferContractVersionFault))]
        byte[] StartUpload(int clientWorkspaceId, int contractVersion);

        /*
         * Uploads a chunk.
         */
        [OperationContract(Action = "http://siemens.com/automation/multiuser/project/putchunk")]
        [FaultContract(typeof(OperationNotRunningFault))]
        [FaultContract(typeof(DeltaStreamInterruptedFault))]
        [FaultContract(typeof(DeltaPathTooLongFault))]
        [FaultContract(typeof(InvalidProjectArgumentFault), Action = "http://siemens.com/automation/multiuser/invalidprojectargument")]
        [KeepAlive]
        void PutChunk(int clientWorkspaceId, byte[] data);

        /*
         * Cancels an upload.
         */
        [OperationContract(Action = "http://siemens.com/automation/multiuser/project/cancelupload")]
        [FaultContract(typeof(OperationNotRunningFault))]
        [FaultContract(typeof(InvalidProjectArgumentFault), Action = "http://siemens.com/automation/multiuser/invalidprojectargument")]
        void CancelUpload(int clientWorkspaceId);

        /*
         * Ends an upload. The workspace session doesn't exist anymore after this point.
         * Returns the new revision number.
         */
        [OperationContract(
            Action = "http://siemens.com/automation/multiuser/project/enduploadnew")]
        [FaultContract(typeof(OperationNotRunningFault))]
        [FaultContract(typeof(DeltaStreamInterruptedFault))]
        [FaultContract(typeof(DeltaPathTooLongFault))]
        [FaultContract(typeof(InvalidProjectArgumentFault), Action = "http://siemens.com/automation/multiuser/invalidprojectargument")]
        int EndUpload(int clientWorkspaceId, Guid[] modifiedGuids, string commentJson);
        #endregion

        #region Download

        /*
         * Indicates the client's wish to download something.
         * The client must provide the fingerprints.
         * An existing operation gets overwritten.
         */
        [OperationContract(
            Action = "http://siemens.com/automation/multiuser/project/startdownloadrevisionnew",
            ReplyAction = "http://siemens.com/automation/multiuser/project/startdownloadrevisionnewresponse")]
        [FaultContract(typeof(WorkspaceNotFoundFault))]
        [FaultContract(typeof(RevisionNotFoundFault))]
        [FaultContract(typeof(DownloadOperationLimitReachedFault))]
        [FaultContract(typeof(InvalidProjectArgumentFault), Action = "http://siemens.com/automation/multiuser/invalidprojectargument")]
        [FaultContract(typeof(ProjectServerTooBusyFault), Action = "http://siemens.com/automation/multiuser/servertoobusy")]
        [FaultContract(typeof(UnsupportedTransferContractVersionFault))]
        void StartDownload(
            int clientWorkspaceId,
            byte[] fingerprints,
            int revision,
            int contractVersion);

        /*
         * Returns a chunk.
         */
        [OperationContract(Action = "http://siemens.com/automation/multiuser/project/getchunk")]
        [FaultContract(typeof(OperationNotRunningFault))]
        [FaultContract(typeof(DeltaStreamInterruptedFault))]
        [FaultContract(typeof(InvalidProjectArgumentFault), Action = "http://siemens.com/automation/multiuser/invalidprojectargument")]
        [KeepAlive]
        byte[] GetChunk(int clientWorkspaceId);

        /*
         * Cancels a download.
         */
        [OperationContract(Action = "http://siemens.com/automation/multiuser/project/canceldownload")]
        [FaultContract(typeof(OperationNotRunningFault))]
        [FaultContract(typeof(InvalidProjectArgumentFault), Action = "http://siemens.com/automation/multiuser/invalidprojectargument")]
        void CancelDownload(int clientWorkspaceId);

        /*
         * Ends a download. The workspace session doesn't exist anymore after this point.
         */
        [OperationContract(
            Action = "http://siemens.com/automation/multiuser/project/enddownloadnew")]
        [FaultContract(typeof(OperationNotRunningFault))]
        [FaultContract(typeof(DeltaStreamInterruptedFault))]
        [FaultContract(typeof(InvalidProjectArgumentFault), Action = "http://siemens.com/automation/multiuser/invalidprojectargument")]
        int EndDownload(int clientWorkspaceId);
        #endregion

        #region Locking

        /*
         * Tries to acquire the project lock.
         * Can block.
         * Returns true if and only if lock has been acquired successfully.
         */
        [OperationContract(
            Action = "http://siemens.com/automation/multiuser/project/tryacquireprojectlock")]
        [FaultContract(typeof(WorkspaceNotFoundFault))]
        [FaultContract(typeof(InvalidProjectArgumentFault), Action = "http://siemens.com/automation/multiuser/invalidprojectargument")]
        [FaultContract(typeof(ProjectServerTooBusyFault), Action = "http://siemens.com/automation/multiuser/servertoobusy")]
        [KeepAlive]
        bool TryAcquireProjectLock(int clientWorkspaceId);

        /*
         * Releases the project lock.
         */
        [OperationContract(
            Action = "http://siemens.com/automation/multiuser/project/releaseprojectlock")]
        [FaultContract(typeof(OperationNotRunningFault))]
        [FaultContract(typeof(WorkspaceNotFoundFault))]
        [FaultContract(typeof(ProjectLockRequiredFault))]
        [FaultContract(typeof(InvalidProjectArgumentFault), Action = "http://siemens.com/automation/multiuser/invalidprojectargument")]
        [FaultContract(typeof(ProjectServerTooBusyFault), Action = "http://siemens.com/automation/multiuser/servertoobusy")]
        void ReleaseProjectLock(int clientWorkspaceId);

        /* Tries to acquire all locks on GUIDds.
         * This works recursive, meaning that if a locked object is subobject of a queried
         * guid, an exception is thrown.
         */
        [OperationContract(
            Action = "http://siemens.com/automation/multiuser/project/trylockobjects")]
        [FaultContract(typeof(WorkspaceNotFoundFault))]
        [FaultContract(typeof(InvalidProjectArgumentFault), Action = "http://siemens.com/automation/multiuser/invalidprojectargument")]
        [FaultContract(typeof(ProjectServerTooBusyFault), Action = "http://siemens.com/automation/multiuser/servertoobusy")]
        LockResultDo TryLockObjects(Guid[] guids, int workspaceId, LockConditionsDo conditions);

        /*
         * Releases a set of waitForlocks. It expects that the client owns them.
         */
        [OperationContract(
            Action = "http://siemens.com/automation/multiuser/project/releaseobjects")]
        [FaultContract(typeof(WorkspaceNotFoundFault))]
        [FaultContract(typeof(InvalidProjectArgumentFault), Action = "http://siemens.com/automation/multiuser/invalidprojectargument")]
        [FaultContract(typeof(ProjectServerTooBusyFault), Action = "http://siemens.com/automation/multiuser/servertoobusy")]
        void ReleaseObjectLocks(Guid[] guids, int workspaceId);

        /*
         * Returns all currently locked objects.
         */
        [OperationContract(
            Action = "http://siemens.com/automation/multiuser/project/getlockedobjects")]
        [FaultContract(typeof(WorkspaceNotFoundFault))]
        [FaultContract(typeof(InvalidProjectArgumentFault), Action = "http://siemens.com/automation/multiuser/invalidprojectargument")]
        [FaultContract(typeof(ProjectServerTooBusyFault), Action = "http://siemens.com/automation/multiuser/servertoobusy")]
        Guid[] GetLockedObjects(int workspaceId);

      /*
       * Updates the workspace's revision number on the project server.
       */
      [OperationContract(
        Action = "http://siemens.com/automation/multiuser/project/updateworkspacerevision")]
      [FaultContract(typeof(WorkspaceNotFoundFault))]
      [FaultContract(typeof(InvalidProjectArgumentFault), Action = "http://siemens.com/automation/multiuser/invalidprojectargument")]
      [FaultContract(typeof(ProjectServerTooBusyFault), Action = "http://siemens.com/automation/multiuser/servertoobusy")]
      void UpdateWorkspaceRevision(int workspaceId, int revisionNumber);

        /*
         * Returns a set of lock info objects for queried GUIDs.
         */
        [OperationContract(
            Action = "http://siemens.com/automation/multiuser/project/getlockedobjectinfos")]
        [FaultContract(typeof(WorkspaceNotFoundFault))]
        [FaultContract(typeof(InvalidProjectArgumentFault), Action = "http://siemens.com/automation/multiuser/invalidprojectargument")]
        [FaultContract(typeof(ProjectServerTooBusyFault), Action = "http://siemens.com/automation/multiuser/servertoobusy")]
        LockInfoDo[] GetLockObjectInfos(Guid[] guids, int workspaceId);

        /*
         * Returns the current project state.
         */
        [OperationContract(Action = "http://siemens.com/automation/multiuser/project/getprojectstate")]
        [KeepAlive]
        ProjectStateDo GetProjectState();

        /*
         * Synchronizes the clients lock info objects with the locks on the server.
         * Can only be used if the client has been synchronized before.
         * The client gets back the current lock info objects from the server journal.  If the journal reader queue underruns,
         * the previous list of lockInfoObjects is reported, with the global reports having a reset flag set.
         */
        [OperationContract(
            Action = "http://siemens.com/automation/multiuser/project/locksyncresult")]
        [FaultContract(typeof(WorkspaceNotFoundFault))]
        [FaultContract(typeof(InvalidProjectArgumentFault), Action = "http://siemens.com/automation/multiuser/invalidprojectargument")]
        [FaultContract(typeof(ProjectServerTooBusyFault), Action = "http://siemens.com/automation/multiuser/servertoobusy")]
        LockSyncResultDo SyncLockObjectInfos(int workspaceId, long fromJournalPosition);

        #endregion

        #region Revisions

        /*
         * Returns all revision numbers.
         */
        [OperationContract(Action = "http://siemens.com/automation/multiuser/project/getrevisions")]
        [FaultContract(typeof(ProjectServerTooBusyFault), Action = "http://siemens.com/automation/multiuser/servertoobusy")]
        int[] GetRevisions();
        #endregion

        #region Chat

        /*
         * Send a message to the project chat.
         * Returns the id of the item in the chat.
         */
        [OperationContract(
            Action = "http://siemens.com/automation/multiuser/project/chatput")]
        [FaultContract(typeof(InvalidProjectArgumentFault), Action = "http://siemens.com/automation/multiuser/invalidprojectargument")]
        int ChatPut(ChatMessageDo message);

        /*
         * Gets all messages in the project chat starting from a given id.
         */
        [OperationContract(
            Action = "http://siemens.com/automation/multiuser/project/chatget")]
        [FaultContract(typeof(InvalidProjectArgumentFault), Action = "http://siemens.com/automation/multiuser/invalidprojectargument")]
        IEnumerable<ChatMessageDo> ChatGet(int fromId, string user);

        /*
         *Gets the history from the given revision including to the given revision.
         */
        [OperationContract(
            Action = "http://siemens.com/automation/multiuser/project/gethistory")]
        HistoryDo[] GetHistory(int fromRevision, int toRevision);
        #endregion

        #region Customdata container
        /*
         * Add multiple customdata objects
         */
        [OperationContract(Action = "http://siemens.com/automation/multiuser/project/customdata/batchadd")]
        [FaultContract(typeof(ProjectServerTooBusyFault), Action = "http://siemens.com/automation/multiuser/servertoobusy")]
        long BatchAddCustomdata(CustomdataDo[] customdataArray);

        /*
         * Add customdata to the container.
         */
        [OperationContract(Action = "http://siemens.com/automation/multiuser/project/customdata/add")]
        [FaultContract(typeof(ProjectServerTooBusyFault), Action = "http://siemens.com/automation/multiuser/servertoobusy")]
        long AddCustomdata(CustomdataDo customdataDo);

        /*
         * Remove customdata from the container.
         */
        [OperationContract(Action = "http://siemens.com/automation/multiuser/project/customdata/remove")]
        [FaultContract(typeof(ProjectServerTooBusyFault), Action = "http://siemens.com/automation/multiuser/servertoobusy")]
        void RemoveCustomdata(Guid guid);

        /*
         * Remove multiple customdata objects from the container.
         */
        [OperationContract(Action = "http://siemens.com/automation/multiuser/project/customdata/BatchRemove")]
        [FaultContract(typeof(ProjectServerTooBusyFault), Action = "http://siemens.com/automation/multiuser/servertoobusy")]
        void BatchRemoveCustomdata(CustomdataDo[] customdataArray);

        /*
         * Get customdata from the container.
         */
        [OperationContract(Action = "http://siemens.com/automation/multiuser/project/customdata/get")]
        [FaultContract(typeof(ProjectServerTooBusyFault), Action = "http://siemens.com/automation/multiuser/servertoobusy")]
        CustomdataDo[] GetCustomdata(Guid guid);

        /*
         * Get a subset of customdata from the container.
         */
        [OperationContract(Action = "http://siemens.com/automation/multiuser/project/customdata/getSubset")]
        [FaultContract(typeof(ProjectServerTooBusyFault), Action = "http://siemens.com/automation/multiuser/servertoobusy")]
        CustomdataDo[] GetCustomdataSubset(Guid[] guids);

        /*
         * Get next customdata item that was added after given currentId.
         */
        [OperationContract(Action = "http://siemens.com/automation/multiuser/project/customdata/getnext")]
        [FaultContract(typeof(ProjectServerTooBusyFault), Action = "http://siemens.com/automation/multiuser/servertoobusy")]
        CustomdataPageDo GetNextCustomdataPage(long currentId);

        #endregion
    }
}

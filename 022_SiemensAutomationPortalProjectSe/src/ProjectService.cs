/*
 * Serves the project server's remote operations and hands each call to one of the injected
 * servers: workspaces, upload, download, object and project locks, history, chat, roles, custom
 * data, alerts, and database export and import. Each service operation carries a declarative
 * PrincipalPermission demand. Operations that take a workspace id usually validate it, and often
 * check that the workspace exists, before doing any work. Exceptions from the servers are turned
 * into WCF FaultException instances that the client contract can declare. An upload runs in a
 * fixed order: the caller owns the project lock, StartUpload prepares the history queue, PutChunk
 * and PutChangeData fill it, and EndUpload turns it into a revision that is written to the locks,
 * to workspace 0 and to the history. Several contract versions are implemented side by side, and
 * the V30 members forward to the V15 ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Permissions;
using System.ServiceModel;
using System.Threading;
using log4net;
using Ninject;
using Siemens.Automation.CommonServices.ProjectDelta;
using Siemens.Automation.Multiuser.AccessControl.ServiceContract;
using Siemens.Automation.Multiuser.Communication.Common.Compression;
using Siemens.Automation.Multiuser.Server.Common.Alerts;
using Siemens.Automation.Multiuser.Server.Common.Logging;
using Siemens.Automation.Multiuser.Server.Common.Security;
using Siemens.Automation.Multiuser.Server.Common.Security.Exceptions;
using Siemens.Automation.Multiuser.Server.DataAccess;
using Siemens.Automation.Portal.Project.Server.Chat;
using Siemens.Automation.Portal.Project.Server.Configuration;
using Siemens.Automation.Portal.Project.Server.ErrorHandling;
using Siemens.Automation.Portal.Project.Server.History;
using Siemens.Automation.Portal.Project.Server.Locking;
using Siemens.Automation.Portal.Project.Server.UploadDownload;
using Siemens.Automation.Portal.Project.Server.Workspace;
using Siemens.Automation.Portal.Project.Server.Customdata;
using Siemens.Automation.Portal.Project.Server.UploadDownload.Exceptions;
using Siemens.Automation.Portal.Project.Server.UploadDownload.RevisionManagement;
using Siemens.Automation.Project.Server.ServiceContract;
using ChangeType = Siemens.Automation.Project.Server.ServiceContract.ChangeType;
using ProjectUserRoleFault = Siemens.Automation.Project.Server.ServiceContract.ProjectUserRoleFault;
using UnknownProjectUserFault = Siemens.Automation.Project.Server.ServiceContract.UnknownProjectUserFault;

namespace Siemens.Automation.Portal.Project.Server
{
    /// <summary>
    /// Implements several contract versions at once. Members whose shape differs between versions,
    /// such as GetWorkspaces, EndUpload, GetRevisionInfos and GetChangeData, are explicit interface
    /// implementations, so one name can return different data depending on which contract the
    /// client is bound to.
    /// </summary>
    internal class ProjectService : IProjectService, IProjectContractV14, IProjectContractV15, IProjectContractV30, IProjectSecurityContract, IDisposable
    {
        /// <summary>
        /// Read once from ResourceLimits in the constructor. This class never compares anything
        /// against it; it is only echoed back to the client inside MaxWorkspaceLimitReachedFault
        /// when CreateWorkspace hits the limit.
        /// </summary>
        private readonly int m_AllowedMaxNumberOfWorkspaces;
        private readonly IWorkspaceServer m_WorkspaceServer;
        private readonly IUploadServer m_UploadServer;
        private readonly IDownloadServer m_DownloadServer;
        private readonly ILockServer m_LockServer;
        private readonly IChatServer m_ChatServer;
        private readonly IRoleProvider m_RoleProvider;
        private readonly IHistoryServer m_HistoryServer;
        private readonly IAlertService m_AlertService;
        private readonly IExportDatabaseServer m_ExportDatabaseServer;
        private readonly IImportDatabaseServer m_ImportDatabaseServer;
        private readonly WorkspaceIdValidator m_WorkspaceIdValidator;
        private readonly ICustomdataServer m_CustomdataServer;
        /// <summary>
        /// Supplies ProjectName, the only key passed to the export and import servers, so those
        /// sessions are addressed per project and not per workspace.
        /// </summary>
        private readonly ProjectFolders m_ProjectFolders;
        private ILog m_Log;
        /// <summary>
        /// Set by Ninject property injection after construction. Until it is set, or if it is never
        /// set, the getter returns NullLog.Instance, so the role methods can log without a null
        /// check.
        /// </summary>
        [Inject]
        public ILog Log
        {
            get { return m_Log ?? NullLog.Instance; }
            set { m_Log = value; }
        }

        /// <summary>
        /// Only stores its collaborators and calls none of them, except reading
        /// NumberOfAllowedWorkspaces. A null resourceLimits therefore fails right here, while any
        /// other null argument only fails when an operation first uses that field.
        /// </summary>
        public ProjectService(IWorkspaceServer workspaceServer, IUploadServer uploadServer, IDownloadServer downloadServer, ILockServer lockServer,
            IHistoryServer historyServer, IChatServer chatServer, ResourceLimits resourceLimits, IRoleProvider roleProvider,
            WorkspaceIdValidator workspaceIdValidator, ICustomdataServer customdataServer,
            IAlertService alertService, IExportDatabaseServer exportDatabaseServer, IImportDatabaseServer importDatabaseServer, ProjectFolders projectFolders)
        {
            m_WorkspaceServer = workspaceServer;
            m_UploadServer = uploadServer;
            m_DownloadServer = downloadServer;
            m_LockServer = lockServer;
            m_HistoryServer = historyServer;
            m_ChatServer = chatServer;
            m_AllowedMaxNumberOfWorkspaces = resourceLimits.NumberOfAllowedWorkspaces;
            m_RoleProvider = roleProvider;
            m_WorkspaceIdValidator = workspaceIdValidator;
            m_CustomdataServer = customdataServer;
            m_AlertService = alertService;
            m_ExportDatabaseServer = exportDatabaseServer;
            m_ImportDatabaseServer = importDatabaseServer;
            m_ProjectFolders = projectFolders;
        }

        #region Diagnostics

        /// <summary>
        /// A demand with no role still requires an authenticated principal. A Ping that returns
        /// without a security exception therefore confirms both that the channel works and that the
        /// caller is authenticated.
        /// </summary>
        [PrincipalPermission(SecurityAction.Demand)]
        public void Ping()
        {
            // just return for ping
        }

        #endregion

        #region Work space management

        [PrincipalPermission(SecurityAction.Demand, Role = "Member")]
        public int CreateWorkspace(WorkspaceInitDataDo workspaceInitData)
        {
            // Null init data is rejected before any server call, so no workspace is created from
            // missing computer or path data.
            if (workspaceInitData == null) { throw new ArgumentNullException("workspaceInitData"); }
            try
            {
                return m_WorkspaceServer.CreateWorkspace(workspaceInitData.ComputerName, workspaceInitData.LocalDirectoryPath);
            }
            catch (MaxWorkspaceLimitReachedException)
            {
                // Only the limit exception is translated. With NumberOfAllowedWorkspaces = 10, the
                // client receives Limit = 10. Any other exception from CreateWorkspace reaches the
                // client unmapped.
                throw new FaultException<MaxWorkspaceLimitReachedFault>(new MaxWorkspaceLimitReachedFault{Limit = m_AllowedMaxNumberOfWorkspaces});
            }
        }

        [PrincipalPermission(SecurityAction.Demand, Role = "Member")]
        public void MoveWorkspace(int workspaceId, WorkspaceInitDataDo workspaceInitData)
        {
            // This operation uses ThrowIfNotValidUserWorkspaceId, while the other workspace
            // operations here use ThrowIfNotValidWorkspaceId. The id is checked before the null
            // check on init data, so a bad id is reported even when the init data is also missing.
            m_WorkspaceIdValidator.ThrowIfNotValidUserWorkspaceId(workspaceId);

            if(workspaceInitData == null) { throw new ArgumentNullException("workspaceInitData"); }

            try
            {
                m_WorkspaceServer.MoveWorkspace(workspaceId, workspaceInitData.ComputerName, workspaceInitData.LocalDirectoryPath);
            }
            catch (WorkspaceNotFoundException e)
            {
                // The fault carries the id from the exception and not the argument, which matters
                // only if the workspace server reports a different id.
                throw new FaultException<WorkspaceNotFoundFault>(new WorkspaceNotFoundFault {Id = e.WorkspaceId});
            }
        }

        [PrincipalPermission(SecurityAction.Demand, Role = "Member")]
        public bool DeleteWorkspace(int workspaceId)
        {
            m_WorkspaceIdValidator.ThrowIfNotValidWorkspaceId(workspaceId);

            // Workspace 0 is never deleted. The call returns false at once and touches neither
            // locks nor transfers.
            if (workspaceId == 0) { return false; }

            // Releases every object lock the workspace holds, taken from GetLocked. This runs
            // before the delete, so the locks are freed even when the workspace then turns out not
            // to exist and the method returns false.
            m_LockServer.Release(m_LockServer.GetLocked(workspaceId), workspaceId);

            try
            {
                // Upload and download sessions are cancelled only after the delete succeeded. If
                // DeleteWorkspace throws WorkspaceNotFoundException, both cancel calls are skipped
                // and false is returned.
                m_WorkspaceServer.DeleteWorkspace(workspaceId);
                m_UploadServer.Cancel(workspaceId);
                m_DownloadServer.Cancel(workspaceId);
                return true;
            }
            catch (WorkspaceNotFoundException)
            {
                return false;
            }
        }

        /// <summary>
        /// V14 shape: returns WorkspaceDataDo items. The public GetWorkspaces below returns
        /// WorkspaceDataDoV15 for newer clients.
        /// </summary>
        [PrincipalPermission(SecurityAction.Demand, Role = "Member")]
        IEnumerable<WorkspaceDataDo> IProjectContractV14.GetWorkspaces()
        {
            return m_WorkspaceServer.GetWorkspaces();
        }

        [PrincipalPermission(SecurityAction.Demand, Role = "Member")]
        WorkspaceDataDo IProjectContractV14.GetWorkspace(int workspaceId)
        {
            // The id is validated outside the try, so a validator exception is not turned into
            // WorkspaceNotFoundFault. Only a lookup miss becomes that fault, carrying the
            // requested id.
            m_WorkspaceIdValidator.ThrowIfNotValidWorkspaceId(workspaceId);

            try
            {
                return m_WorkspaceServer.GetWorkspace(workspaceId);
            }
            catch (WorkspaceNotFoundException)
            {
                throw new FaultException<WorkspaceNotFoundFault>(new WorkspaceNotFoundFault {Id = workspaceId});
            }
        }

        [PrincipalPermission(SecurityAction.Demand, Role = "Member")]
        void IProjectContractV14.UpdateWorkspaceCustomData(int workspaceId, string customData)
        {
            // Here the validator call sits inside the try, but only WorkspaceNotFoundException is
            // caught, so a validator exception still reaches the client unchanged.
            try
            {
                m_WorkspaceIdValidator.ThrowIfNotValidWorkspaceId(workspaceId);
                // V14 overload without a change ticket. The write goes through without any ticket
                // comparison at this level.
                m_WorkspaceServer.UpdateWorkspaceCustomData(workspaceId, customData);
            }
            catch (WorkspaceNotFoundException)
            {
                throw new FaultException<WorkspaceNotFoundFault>(new WorkspaceNotFoundFault {Id = workspaceId});
            }
        }

        [PrincipalPermission(SecurityAction.Demand, Role = "Member")]
        public IEnumerable<WorkspaceDataDoV15> GetWorkspaces()
        {
            return m_WorkspaceServer.GetWorkspaceDataDoV15s();
        }

        [PrincipalPermission(SecurityAction.Demand, Role = "Member")]
        public WorkspaceDataDoV15 GetWorkspace(int workspaceId)
        {
            m_WorkspaceIdValidator.ThrowIfNotValidWorkspaceId(workspaceId);

            try
            {
                return m_WorkspaceServer.GetWorkspaceDataDoV15(workspaceId);
            }
            catch (WorkspaceNotFoundException)
            {
                throw new FaultException<WorkspaceNotFoundFault>(new WorkspaceNotFoundFault {Id = workspaceId});
            }
        }

        /// <summary>
        /// The ticket is passed to the workspace server with the new data. If the server finds it
        /// outdated, the client receives WorkspaceCustomdataTicketOutdatedFault with the workspace
        /// id, distinct from the not-found fault.
        /// </summary>
        [PrincipalPermission(SecurityAction.Demand, Role = "Member")]
        public void UpdateWorkspaceCustomData(int workspaceId, string customData, Guid customdataChangeTicket)
        {
            try
            {
                m_WorkspaceIdValidator.ThrowIfNotValidWorkspaceId(workspaceId);
                m_WorkspaceServer.UpdateWorkspaceCustomData(workspaceId, customData, customdataChangeTicket);
            }
            catch (WorkspaceNotFoundException)
            {
                throw new FaultException<WorkspaceNotFoundFault>(new WorkspaceNotFoundFault {Id = workspaceId});
            }
            catch (WorkspaceCustomdataTicketOutdatedException)
            {
                throw new FaultException<WorkspaceCustomdataTicketOutdatedFault>(new WorkspaceCustomdataTicketOutdatedFault {Id = workspaceId});
            }
        }

        #endregion

        #region Up-/Download

        /// <summary>
        /// Legacy upload start, taking a single contract version. The checks run in order: valid
        /// id, existing workspace, project lock held by this workspace. Each failed check ends the
        /// call before any history or upload state is touched.
        /// </summary>
        [PrincipalPermission(SecurityAction.Demand, Role = "Contributor")]
        public byte[] StartUpload(int clientWorkspaceId, int contractVersion)
        {
            m_WorkspaceIdValidator.ThrowIfNotValidWorkspaceId(clientWorkspaceId);

            if (!m_WorkspaceServer.Exists(clientWorkspaceId))
            {
                throw new FaultException<WorkspaceNotFoundFault>(new WorkspaceNotFoundFault {Id = clientWorkspaceId});
            }

            // Compares the current project lock owner with the caller's workspace id. Any other
            // owner id gives ProjectLockRequiredFault for the calling workspace.
            if (m_WorkspaceServer.GetProjectLockOwner() != clientWorkspaceId)
            {
                throw new FaultException<ProjectLockRequiredFault>(new ProjectLockRequiredFault { WorkspaceId = clientWorkspaceId });
            }

            // The change-data queue is prepared before the upload session starts. PutChangeData
            // during the upload depends on it; without it QueueChangeData throws
            // ChangeDataQueueNotPreparedException, which PutChangeData maps to
            // OperationNotRunningFault.
            m_HistoryServer.PrepareQueueingChangeData(clientWorkspaceId);

            try
            {
                return m_UploadServer.StartUpload(clientWorkspaceId, contractVersion);
            }
            catch (UnsupportedProjectDeltaVersionException e)
            {
                // The supported delta versions are copied into an array so the fault contract can
                // carry them.
                throw new FaultException<UnsupportedTransferContractVersionFault>(new UnsupportedTransferContractVersionFault
                {
                    SupportedVersions = e.SupportedVersions.ToArray()
                });
            }
            catch (RevisionAccessException e)
            {
                // Only the folder name from RevisionAccessException reaches the client, in
                // ExceptionMessage. ExceptionType is a fixed string the client can match on.
                throw new FaultException<InvalidProjectArgumentFault>(new InvalidProjectArgumentFault
                {
                    ExceptionMessage = e.FolderFullName,
                    ExceptionType = "RevisionAccessException"
                });
            }
            catch (DuplicateSessionException ex)
            {
                // This legacy overload reports duplicate sessions and operation limits as untyped
                // faults with only the message text. The TransferOptions overload uses typed
                // faults for both.
                throw new FaultException(ex.Message);
            }
            catch (OperationLimitReachedException ex)
            {
                throw new FaultException(ex.Message);
            }
        }

        [PrincipalPermission(SecurityAction.Demand, Role = "Contributor")]
        public byte[] StartUpload(int clientWorkspaceId, TransferOptions transferOptions)
        {
            // Null options are rejected before the id check, so this overload fails on missing
            // options even for an invalid workspace id.
            if (transferOptions == null) { throw new ArgumentNullException("transferOptions"); }

            m_WorkspaceIdValidator.ThrowIfNotValidWorkspaceId(clientWorkspaceId);

            if (!m_WorkspaceServer.Exists(clientWorkspaceId))
            {
                throw new FaultException<WorkspaceNotFoundFault>(new WorkspaceNotFoundFault { Id = clientWorkspaceId });
            }

            if (m_WorkspaceServer.GetProjectLockOwner() != clientWorkspaceId)
            {
                throw new FaultException<ProjectLockRequiredFault>(new ProjectLockRequiredFault { WorkspaceId = clientWorkspaceId });
            }

            // Same precondition chain and queue preparation as the legacy overload. The delta
            // version and compression strategy are passed to the upload server as separate
            // arguments.
            m_HistoryServer.PrepareQueueingChangeData(clientWorkspaceId);

            try
            {
                return m_UploadServer.StartUpload(clientWorkspaceId, transferOptions.DeltaVersion, transferOptions.CompressionStrategy);
            }
            catch (UnsupportedProjectDeltaVersionException e)
            {
                // Both option failures use one fault type. Incompatibilities names the option that
                // failed, and only the matching supported list is filled: SupportedDeltaVersions
                // here, SupportedCompressionStrategies in the next catch.
                throw new FaultException<IncompatibleTransferOptionsFault>(new IncompatibleTransferOptionsFault
                {
                    Incompatibilities = TransferOptionIncompatibilities.DeltaVersion,
                    SupportedDeltaVersions = e.SupportedVersions.ToArray(),
                });
            }
            catch (UnsupportedCompressionStrategyException e)
            {
                throw new FaultException<IncompatibleTransferOptionsFault>(new IncompatibleTransferOptionsFault
                {
                    Incompatibilities = TransferOptionIncompatibilities.CompressionStrategy,
                    SupportedCompressionStrategies = e.SupportedCompressionStrategies.ToArray(),
                });
            }
            catch (RevisionAccessException e)
            {
                throw new FaultException<InvalidProjectArgumentFault>(new InvalidProjectArgumentFault
                {
                    ExceptionMessage = e.FolderFullName,
                    ExceptionType = "RevisionAccessException"
                });
            }
            catch (DuplicateSessionException)
            {
                throw new FaultException<DuplicateSessionFault>(new DuplicateSessionFault());
            }
            catch (OperationLimitReachedException e)
            {
                // Reports the maximum concurrent upload count taken from the exception, together
                // with the workspace that was refused.
                throw new FaultException<UploadOperationLimitReachedFault>(new UploadOperationLimitReachedFault {MaxUploads = e.MaxOperationCount, WorkspaceId = clientWorkspaceId});
            }
        }

        [PrincipalPermission(SecurityAction.Demand, Role = "Contributor")]
        public void PutChunk(int clientWorkspaceId, byte[] data)
        {
            // No existence or project lock check is done per chunk. The chunk is only accepted if
            // StartUpload opened a session for this workspace; otherwise SessionNotFoundException
            // becomes OperationNotRunningFault.
            m_WorkspaceIdValidator.ThrowIfNotValidWorkspaceId(clientWorkspaceId);

            try
            {
                m_UploadServer.PutChunk(clientWorkspaceId, data);
            }
            catch (SessionNotFoundException)
            {
                throw new FaultException<OperationNotRunningFault>(new OperationNotRunningFault());
            }
            catch (DeltaStreamInterruptedException)
            {
                throw new FaultException<DeltaStreamInterruptedFault>(new DeltaStreamInterruptedFault {WorkspaceId = clientWorkspaceId});
            }
            catch (DeltaPathTooLongException e)
            {
                // The fault carries the offending path from the exception, so the client can name
                // the item that exceeded the length.
                throw new FaultException<DeltaPathTooLongFault>(new DeltaPathTooLongFault {WorkspaceId = clientWorkspaceId, Path = e.Path});
            }
        }

        [PrincipalPermission(SecurityAction.Demand, Role = "Contributor")]
        public void CancelUpload(int clientWorkspaceId)
        {
            m_WorkspaceIdValidator.ThrowIfNotValidWorkspaceId(clientWorkspaceId);

            // Discards the transfer first and then the change data queued for this workspace.
            // Neither call is wrapped, so exceptions from either reach the client unmapped.
            m_UploadServer.Cancel(clientWorkspaceId);
            m_HistoryServer.ClearQueuedChangeData(clientWorkspaceId);
        }

        [PrincipalPermission(SecurityAction.Demand, Role = "Contributor")]
        public void PutChangeData(int clientWorkspaceId, ChangeDataDo[] changeData)
        {
            // Checks for null before the id, so a null array is reported even with a bad workspace
            // id.
            if(changeData == null) { throw new ArgumentNullException("changeData"); }

            m_WorkspaceIdValidator.ThrowIfNotValidWorkspaceId(clientWorkspaceId);

            try
            {
                // Entries are queued for the workspace's running upload. EndUpload V15 later reads
                // this queue to learn which objects were modified.
                m_HistoryServer.QueueChangeData(clientWorkspaceId, changeData);
            }
            catch (ChangeDataQueueNotPreparedException)
            {
                throw new FaultException<OperationNotRunningFault>(new OperationNotRunningFault());
            }
        }

        [PrincipalPermission(SecurityAction.Demand, Role = "Contributor")]
        int IProjectContractV14.EndUpload(int clientWorkspaceId, Guid[] modifiedGuids, string commentJson)
        {
            m_WorkspaceIdValidator.ThrowIfNotValidWorkspaceId(clientWorkspaceId);

            try
            {
                // End closes the upload and yields the new revision number. If it throws, nothing
                // below runs, so no lock, workspace or history entry refers to a revision that was
                // not created.
                var revision = m_UploadServer.End(clientWorkspaceId);

                // In V14 the client names the modified objects itself. Their locks are stamped
                // with the new revision.
                m_LockServer.SetRevision(modifiedGuids, revision);
                // Moves workspace 0's stored revision to the revision just created.
                m_WorkspaceServer.KeepZeroWorkspaceRevisionUpToDate(revision);

                // Each client-supplied id becomes an Edit entry. For modifiedGuids [A, B] and
                // revision 7, two entries (A, Edit) and (B, Edit) are queued, and the history for
                // revision 7 is then written with commentJson.
                var modifiedGuidsChangeData = modifiedGuids.Select(id => new ChangeDataDo{ObjectId = id, ChangeType = ChangeType.Edit}).ToArray();
                m_HistoryServer.QueueChangeData(clientWorkspaceId, modifiedGuidsChangeData);
                m_HistoryServer.AddHistory(revision, clientWorkspaceId, commentJson);

                return revision;
            }
            catch (SessionNotFoundException)
            {
                throw new FaultException<OperationNotRunningFault>(new OperationNotRunningFault());
            }
            catch (DeltaStreamInterruptedException)
            {
                throw new FaultException<DeltaStreamInterruptedFault>(new DeltaStreamInterruptedFault {WorkspaceId = clientWorkspaceId});
            }
            catch (DeltaPathTooLongException e)
            {
                throw new FaultException<DeltaPathTooLongFault>(new DeltaPathTooLongFault {WorkspaceId = clientWorkspaceId, Path = e.Path});
            }
        }

        [PrincipalPermission(SecurityAction.Demand, Role = "Contributor")]
        int IProjectContractV15.EndUpload(int clientWorkspaceId, string commentJson)
        {
            m_WorkspaceIdValidator.ThrowIfNotValidWorkspaceId(clientWorkspaceId);

            try
            {
                var revision = m_UploadServer.End(clientWorkspaceId);
                // Unlike V14, the modified objects come from the change data queued through
                // PutChangeData during this upload. Queued entries for A, B and A again give
                // SetRevision [A, B, A]; no duplicates are removed here.
                var modifiedGuids = m_HistoryServer.GetQueuedChangeData(clientWorkspaceId).Select(x => x.ObjectId).ToArray();
                m_LockServer.SetRevision(modifiedGuids, revision);
                m_WorkspaceServer.KeepZeroWorkspaceRevisionUpToDate(revision);
                // History is written last, after locks and workspace 0 carry the new revision.
                m_HistoryServer.AddHistory(revision, clientWorkspaceId, commentJson);
                return revision;
            }
            catch (SessionNotFoundException)
            {
                throw new FaultException<OperationNotRunningFault>(new OperationNotRunningFault());
            }
            catch (DeltaStreamInterruptedException)
            {
                throw new FaultException<DeltaStreamInterruptedFault>(new DeltaStreamInterruptedFault {WorkspaceId = clientWorkspaceId});
            }
            catch (DeltaPathTooLongException e)
            {
                throw new FaultException<DeltaPathTooLongFault>(new DeltaPathTooLongFault {WorkspaceId = clientWorkspaceId, Path = e.Path});
            }
        }

        [PrincipalPermission(SecurityAction.Demand, Role = "Contributor")]
        int IProjectContractV30.EndUpload(int clientWorkspaceId, string commentJson)
        {
            // Explicit interface members can only be reached through the interface, hence the
            // cast. V30 behaves exactly like V15, including its fault mapping.
            return ((IProjectContractV15)this).EndUpload(clientWorkspaceId, commentJson);
        }

        /// <summary>
        /// Downloads need only the Member role and, unlike uploads and retain operations, no
        /// project lock.
        /// </summary>
        [PrincipalPermission(SecurityAction.Demand, Role = "Member")]
        public void StartDownload(int clientWorkspaceId, byte[] fingerprints, int revision, TransferOptions transferOptions)
        {
            // Null options are rejected before the id and existence checks.
            if (transferOptions == null) { throw new ArgumentNullException("transferOptions"); }

            m_WorkspaceIdValidator.ThrowIfNotValidWorkspaceId(clientWorkspaceId);

            if (!m_WorkspaceServer.Exists(clientWorkspaceId))
            {
                throw new FaultException<WorkspaceNotFoundFault>(new WorkspaceNotFoundFault {Id = clientWorkspaceId});
            }

            try
            {
                m_DownloadServer.StartDownload(clientWorkspaceId, fingerprints, revision, transferOptions.DeltaVersion, transferOptions.CompressionStrategy);
            }
            catch (OperationLimitReachedException e)
            {
                throw new FaultException<DownloadOperationLimitReachedFault>(new DownloadOperationLimitReachedFault
                {
                    WorkspaceId = clientWorkspaceId,
                    MaxDownloadNumber = e.MaxOperationCount
                });
            }
            catch (RevisionNotFoundException)
            {
                // The fault echoes the requested revision number, not one from the exception.
                throw new FaultException<RevisionNotFoundFault>(new RevisionNotFoundFault {Revision = revision});
            }
            catch (UnsupportedProjectDeltaVersionException e)
            {
                throw new FaultException<IncompatibleTransferOptionsFault>(new IncompatibleTransferOptionsFault
                {
                    Incompatibilities = TransferOptionIncompatibilities.DeltaVersion,
                    SupportedDeltaVersions = e.SupportedVersions.ToArray(),
                });
            }
            catch (UnsupportedCompressionStrategyException e)
            {
                throw new FaultException<IncompatibleTransferOptionsFault>(new IncompatibleTransferOptionsFault
                {
                    Incompatibilities = TransferOptionIncompatibilities.CompressionStrategy,
                    SupportedCompressionStrategies = e.SupportedCompressionStrategies.ToArray(),
                });
            }
            catch (DuplicateSessionException)
            {
                throw new FaultException<DuplicateSessionFault>(new DuplicateSessionFault());
            }
        }

        /// <summary>
        /// Export sessions are addressed by project name only, so Start, GetChunk, End and Cancel
        /// all act on the project's single export session, whichever caller issues them. A missing
        /// database file at start is reported with the project name.
        /// </summary>
        [PrincipalPermission(SecurityAction.Demand, Role = "Member")]
        public void StartExportProjectDatabase()
        {
            try
            {
                m_ExportDatabaseServer.StartExportProjectDatabase(m_ProjectFolders.ProjectName);
            }
            catch (DatabaseFileNotFoundException)
            {
                throw new FaultException<DatabaseFileNotFoundFault>(new DatabaseFileNotFoundFault { ProjectName = m_ProjectFolders.ProjectName});
            }
        }

        /// <summary>
        /// Called repeatedly after StartExportProjectDatabase to pull the exported bytes. Without a
        /// running session the client gets OperationNotRunningFault.
        /// </summary>
        [PrincipalPermission(SecurityAction.Demand, Role = "Member")]
        public byte[] GetExportProjectDatabaseChunk()
        {
            try
            {
                return m_ExportDatabaseServer.GetExportProjectDatabaseChunk(m_ProjectFolders.ProjectName);
            }
            catch (SessionNotFoundException)
            {
                throw new FaultException<OperationNotRunningFault>(new OperationNotRunningFault());
            }
        }

        [PrincipalPermission(SecurityAction.Demand, Role = "Member")]
        public void EndExportProjectDatabase()
        {
            try
            {
                // Closes the export session. Calling it without a started session is reported as
                // OperationNotRunningFault, like GetChunk.
                m_ExportDatabaseServer.EndExportProjectDatabase(m_ProjectFolders.ProjectName);
            }
            catch (SessionNotFoundException)
            {
                throw new FaultException<OperationNotRunningFault>(new OperationNotRunningFault());
            }
        }

        [PrincipalPermission(SecurityAction.Demand, Role = "Member")]
        public void CancelExportProjectDatabase()
        {
            try
            {
                // Aborts the export session. A cancel with no running session is reported as
                // OperationNotRunningFault rather than ignored.
                m_ExportDatabaseServer.CancelExportProjectDatabase(m_ProjectFolders.ProjectName);
            }
            catch (SessionNotFoundException)
            {
                throw new FaultException<OperationNotRunningFault>(new OperationNotRunningFault());
            }
        }

        /// <summary>
        /// Legacy download start with one contract version. Unsupported versions become
        /// UnsupportedTransferContractVersionFault, and a duplicate session becomes an untyped
        /// fault with only the message; there is no compression handling in this overload.
        /// </summary>
        [PrincipalPermission(SecurityAction.Demand, Role = "Member")]
        public void StartDownload(int clientWorkspaceId, byte[] fingerprints, int revision, int contractVersion)
        {
            m_WorkspaceIdValidator.ThrowIfNotValidWorkspaceId(clientWorkspaceId);

            if (!m_WorkspaceServer.Exists(clientWorkspaceId))
            {
                throw new FaultException<WorkspaceNotFoundFault>(new WorkspaceNotFoundFault {Id = clientWorkspaceId});
            }

            try
            {
                m_DownloadServer.StartDownload(clientWorkspaceId, fingerprints, revision, contractVersion);
            }
            catch (OperationLimitReachedException e)
            {
                throw new FaultException<DownloadOperationLimitReachedFault>(new DownloadOperationLimitReachedFault
                {
                    WorkspaceId = clientWorkspaceId,
                    MaxDownloadNumber = e.MaxOperationCount
                });
            }
            catch(RevisionNotFoundException)
            {
                throw new FaultException<RevisionNotFoundFault>(new RevisionNotFoundFault {Revision = revision});
            }
            catch (UnsupportedProjectDeltaVersionException e)
            {
                throw new FaultException<UnsupportedTransferContractVersionFault>(new UnsupportedTransferContractVersionFault {SupportedVersions = e.SupportedVersions.ToArray()});
            }
            catch (DuplicateSessionException ex)
            {
                throw new FaultException(ex.Message);
            }
        }

        [PrincipalPermission(SecurityAction.Demand, Role = "Member")]
        public byte[] GetChunk(int clientWorkspaceId)
        {
            m_WorkspaceIdValidator.ThrowIfNotValidWorkspaceId(clientWorkspaceId);

            // The workspace must still exist for every chunk request, so a workspace deleted
            // during a download stops the transfer with WorkspaceNotFoundFault.
            if (!m_WorkspaceServer.Exists(clientWorkspaceId))
            {
                throw new FaultException<WorkspaceNotFoundFault>(new WorkspaceNotFoundFault {Id = clientWorkspaceId});
            }

            try
            {
                // Fails with OperationNotRunningFault when no download session was started, and
                // with DeltaStreamInterruptedFault when the server reports the stream as broken.
                return m_DownloadServer.GetChunk(clientWorkspaceId);
            }
            catch (SessionNotFoundException)
            {
                throw new FaultException<OperationNotRunningFault>(new OperationNotRunningFault());
            }
            catch (DeltaStreamInterruptedException)
            {
                throw new FaultException<DeltaStreamInterruptedFault>(new DeltaStreamInterruptedFault {WorkspaceId = clientWorkspaceId});
            }
        }

        [PrincipalPermission(SecurityAction.Demand, Role = "Member")]
        public void CancelDownload(int clientWorkspaceId)
        {
            m_WorkspaceIdValidator.ThrowIfNotValidWorkspaceId(clientWorkspaceId);

            // Cancelling requires an existing workspace. DeleteWorkspace instead cancels downloads
            // itself after removing the workspace.
            if (!m_WorkspaceServer.Exists(clientWorkspaceId))
            {
                throw new FaultException<WorkspaceNotFoundFault>(new WorkspaceNotFoundFault {Id = clientWorkspaceId});
            }

            m_DownloadServer.Cancel(clientWorkspaceId);
        }

        [PrincipalPermission(SecurityAction.Demand, Role = "Member")]
        public int EndDownload(int clientWorkspaceId)
        {
            m_WorkspaceIdValidator.ThrowIfNotValidWorkspaceId(clientWorkspaceId);

            try
            {
                // Only the session lookup guards this call; there is no existence check. The
                // integer returned by the download server's End is passed to the client unchanged.
                return m_DownloadServer.End(clientWorkspaceId);
            }
            catch (SessionNotFoundException)
            {
                throw new FaultException<OperationNotRunningFault>(new OperationNotRunningFault());
            }
            catch (DeltaStreamInterruptedException)
            {
                throw new FaultException<DeltaStreamInterruptedFault>(new DeltaStreamInterruptedFault {WorkspaceId = clientWorkspaceId});
            }
        }

        #endregion

        #region Locking

        [PrincipalPermission(SecurityAction.Demand, Role = "Member")]
        public bool TryAcquireProjectLock(int clientWorkspaceId)
        {
            // Validates the id and requires an existing workspace. The true or false result comes
            // straight from the workspace server, with no fault for a refused lock.
            m_WorkspaceIdValidator.ThrowIfNotValidWorkspaceId(clientWorkspaceId);

            if (!m_WorkspaceServer.Exists(clientWorkspaceId))
            {
                throw new FaultException<WorkspaceNotFoundFault>(new WorkspaceNotFoundFault {Id = clientWorkspaceId});
            }

            return m_WorkspaceServer.TryAcquireProjectLock(clientWorkspaceId);
        }

        [PrincipalPermission(SecurityAction.Demand, Role = "Member")]
        public void ReleaseProjectLock(int clientWorkspaceId)
        {
            m_WorkspaceIdValidator.ThrowIfNotValidWorkspaceId(clientWorkspaceId);

            if (!m_WorkspaceServer.Exists(clientWorkspaceId))
            {
                throw new FaultException<WorkspaceNotFoundFault>(new WorkspaceNotFoundFault {Id = clientWorkspaceId});
            }

            // Needs the same valid, existing workspace as acquiring. Nothing in this method checks
            // that the caller actually owns the lock.
            m_WorkspaceServer.ReleaseProjectLock(clientWorkspaceId);
        }

        [PrincipalPermission(SecurityAction.Demand, Role = "Member")]
        public LockResultDo TryLockObjects(Guid[] guids, int workspaceId, LockConditionsDo conditions)
        {
            m_WorkspaceIdValidator.ThrowIfNotValidWorkspaceId(workspaceId);

            try
            {
                // GetWorkspace doubles as the existence check: an unknown id throws
                // WorkspaceNotFoundException and becomes the fault. The workspace's stored
                // revision is handed to the lock server together with the request.
                var currentWorkspaceRevision = m_WorkspaceServer.GetWorkspace(workspaceId).Revision;
                return m_LockServer.TryLock(guids, workspaceId, conditions, currentWorkspaceRevision);
            }
            catch (WorkspaceNotFoundException)
            {
                throw new FaultException<WorkspaceNotFoundFault>(new WorkspaceNotFoundFault {Id = workspaceId});
            }
        }

        [PrincipalPermission(SecurityAction.Demand, Role = "Member")]
        public void ReleaseObjectLocks(Guid[] guids, int workspaceId)
        {
            m_WorkspaceIdValidator.ThrowIfNotValidWorkspaceId(workspaceId);
            // No existence check and no fault mapping. The lock server receives the ids and the
            // workspace as given.
            m_LockServer.Release(guids, workspaceId);
        }

        [PrincipalPermission(SecurityAction.Demand, Role = "Member")]
        public Guid[] GetLockedObjects(int workspaceId)
        {
            m_WorkspaceIdValidator.ThrowIfNotValidWorkspaceId(workspaceId);
            // Returns the ids the lock server reports for this workspace. DeleteWorkspace uses the
            // same call to release everything a workspace holds.
            return m_LockServer.GetLocked(workspaceId);
        }
        
        [PrincipalPermission(SecurityAction.Demand, Role = "Member")]
        public LockInfoDo[] GetLockObjectInfos(Guid[] guids, int workspaceId)
        {
            m_WorkspaceIdValidator.ThrowIfNotValidWorkspaceId(workspaceId);

            try
            {
                // Same pattern as TryLockObjects: looking up the workspace both checks it exists
                // and supplies the revision passed with the query.
                var currentWorkspaceRevision = m_WorkspaceServer.GetWorkspace(workspaceId).Revision;
                return m_LockServer.GetLockInfos(guids, workspaceId, currentWorkspaceRevision);
            }
            catch (WorkspaceNotFoundException)
            {
                throw new FaultException<WorkspaceNotFoundFault>(new WorkspaceNotFoundFault { Id = workspaceId });
            }
        }

        #endregion

        #region Project management

        [PrincipalPermission(SecurityAction.Demand, Role = "Member")]
        public ProjectStateDo GetProjectState()
        {
            // The three values are read one after another and are not taken under any common lock
            // in this method. LastRevision and ProjectLockOwner may therefore come from slightly
            // different moments; the timestamp is taken first, in UTC.
            return new ProjectStateDo { UtcDateTime = DateTime.UtcNow, LastRevision = m_UploadServer.GetLastRevision(), ProjectLockOwner = m_WorkspaceServer.GetProjectLockOwner() };
        }

        [PrincipalPermission(SecurityAction.Demand, Role = "Member")]
        public LockSyncResultDo SyncLockObjectInfos(int workspaceId, long fromJournalPosition)
        {
            m_WorkspaceIdValidator.ThrowIfNotValidWorkspaceId(workspaceId);

            try
            {
                // The workspace's stored revision goes to the lock server together with the
                // journal position, which is passed through unchanged.
                var currentWorkspaceRevision = m_WorkspaceServer.GetWorkspace(workspaceId).Revision;
                return m_LockServer.TrySyncLockObjectInfos(workspaceId, fromJournalPosition, currentWorkspaceRevision);
            }
            catch (WorkspaceNotFoundException)
            {
                throw new FaultException<WorkspaceNotFoundFault>(new WorkspaceNotFoundFault { Id = workspaceId });
            }
        }

        [PrincipalPermission(SecurityAction.Demand, Role = "Member")]
        int[] IProjectContractV14.GetRevisions()
        {
            // V14 clients get only revision numbers. Revisions 3 (retained) and 4 give [3, 4],
            // while V15 gives {3, true} and {4, false}.
            return m_DownloadServer.GetRevisions().Select(r => r.Number).ToArray();
        }

        [PrincipalPermission(SecurityAction.Demand, Role = "Member")]
        RevisionInfoDo[] IProjectContractV15.GetRevisionInfos()
        {
            // Each revision becomes its number plus the IsRetained flag that RetainRevision and
            // ReleaseRevision set.
            return m_DownloadServer.GetRevisions().Select(r => new RevisionInfoDo {Number = r.Number, IsRetained = r.IsRetained}).ToArray();
        }

        [PrincipalPermission(SecurityAction.Demand, Role = "Member")]
        RevisionInfoDo[] IProjectContractV30.GetRevisionInfos()
        {
            return ((IProjectContractV15) this).GetRevisionInfos();
        }

        /// <summary>
        /// Chat needs only an authenticated caller, not a project role. The message is stored as
        /// given, and the returned integer comes from the chat server.
        /// </summary>
        [PrincipalPermission(SecurityAction.Demand)]
        public int ChatPut(ChatMessageDo message)
        {
            return m_ChatServer.Put(message);
        }

        [PrincipalPermission(SecurityAction.Demand)]
        public IEnumerable<ChatMessageDo> ChatGet(int fromId, string user)
        {
            // fromId and user are passed through unchanged; the chat server decides which messages
            // they select.
            return m_ChatServer.Get(fromId, user);
        }

        [PrincipalPermission(SecurityAction.Demand, Role = "Member")]
        public void UpdateWorkspaceRevision(int workspaceId, int revisionNumber)
        {
            // The workspace id is not run through the validator here; only existence is checked
            // before the range check.
            if (!m_WorkspaceServer.Exists(workspaceId))
            {
                throw new FaultException<WorkspaceNotFoundFault>(new WorkspaceNotFoundFault {Id = workspaceId});
            }

            // The accepted range is 1 up to the last uploaded revision, inclusive. With a last
            // revision of 12, the values 1 to 12 are stored, while 0 and 13 throw
            // ArgumentOutOfRangeException, which is not a typed fault.
            if (revisionNumber < 1 || revisionNumber > m_UploadServer.GetLastRevision())
            {
                throw new ArgumentOutOfRangeException("revisionNumber", revisionNumber, "Revision number is not valid.");
            }

            m_WorkspaceServer.UpdateRevisionNumber(workspaceId, revisionNumber);
        }

        [PrincipalPermission(SecurityAction.Demand, Role = "Member")]
        public HistoryDo[] GetHistory(int fromRevision, int toRevision)
        {
            // The revision range is passed to the history server unchanged; no bounds are checked
            // here.
            return m_HistoryServer.GetHistory(fromRevision, toRevision);
        }

        [PrincipalPermission(SecurityAction.Demand, Role = "Member")]
        ChangeDataPageDo IProjectContractV15.GetChangeData(int revision, long currentSyncId)
        {
            // Returns one page of change data for the revision. currentSyncId tells the history
            // server where the previous page ended, and the client passes the next position back
            // on the following call.
            return m_HistoryServer.GetChangeData(revision, currentSyncId);
        }

        [PrincipalPermission(SecurityAction.Demand, Role = "Member")]
        ChangeDataPageDo IProjectContractV30.GetChangeData(int revision, long currentSyncId)
        {
            return ((IProjectContractV15)this).GetChangeData(revision, currentSyncId);
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        [PrincipalPermission(SecurityAction.Demand, Role = "Manager")]
        public string GetRoleForUser(string userName)
        {
            // With Impersonation Required, WCF runs the role lookup under the caller's Windows
            // identity. Only Manager callers reach this code, and an empty name counts as missing.
            if (String.IsNullOrEmpty(userName)) throw new ArgumentNullException("userName");

            var roles = m_RoleProvider.GetRolesForUser(userName);
            // A user with exactly one role gets that role. A user with no role, or with more than
            // one such as ["Member", "Manager"], gets null, so the caller cannot tell those two
            // cases apart from the result.
            if (roles.Length != 1) return null;
            return roles[0];
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        [PrincipalPermission(SecurityAction.Demand, Role = "Manager")]
        public void AddUsersToRoles(string[] userNames, string roleName)
        {
            // An empty user list is rejected like a null one, with ArgumentNullException, so the
            // role provider is never called with no users.
            if (userNames == null || userNames.Length == 0) throw new ArgumentNullException("userNames");
            if (String.IsNullOrEmpty(roleName)) throw new ArgumentNullException("roleName");

            // The audit line uses the identity on Thread.CurrentPrincipal, the caller whose
            // Manager role was just demanded, and joins the user names with commas.
            Log.InfoFormat("{0}: Adds {1} to role: {2}", Thread.CurrentPrincipal.Identity.Name, string.Join(",", userNames), roleName);

            try
            {
                // One role per call; it is wrapped in a one-element array for the provider. Role
                // rule violations and unknown users are turned into separate typed faults that
                // carry the provider's message.
                m_RoleProvider.AddUsersToRoles(userNames, new[] {roleName});
            }
            catch (UserRoleException e)
            {
                throw new FaultException<ProjectUserRoleFault>(new ProjectUserRoleFault {Message = e.Message});
            }
            catch (UnknownUserException e)
            {
                throw new FaultException<UnknownProjectUserFault>(new UnknownProjectUserFault {Message = e.Message});
            }
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        [PrincipalPermission(SecurityAction.Demand, Role = "Manager")]
        public void RemoveUsersFromRoles(string[] userNames, string roleName)
        {
            // Same argument rules as AddUsersToRoles: an empty user list or an empty role name is
            // rejected before anything is logged.
            if (userNames == null || userNames.Length == 0) throw new ArgumentNullException("userNames");
            if (String.IsNullOrEmpty(roleName)) throw new ArgumentNullException("roleName");

            Log.InfoFormat("{0}: Removes user {1}", Thread.CurrentPrincipal.Identity.Name, string.Join(",", userNames));

            try
            {
                m_RoleProvider.RemoveUsersFromRoles(userNames, new[] {roleName});
            }
            catch (RemoveAccessRuleException)
            {
                throw new FaultException<RemoveProjectAccessRuleFault>(new RemoveProjectAccessRuleFault());
            }
            catch (UnknownUserException e)
            {
                throw new FaultException<UnknownProjectUserFault>(new UnknownProjectUserFault {Message = e.Message});
            }
            
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        [PrincipalPermission(SecurityAction.Demand, Role = "Manager")]
        public string[] GetUsersInRole(string roleName)
        {
            // Returns the provider's user list for the role as is; the only check is that a role
            // name was given.
            if (String.IsNullOrEmpty(roleName)) throw new ArgumentNullException("roleName");

            return m_RoleProvider.GetUsersInRole(roleName);
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        [PrincipalPermission(SecurityAction.Demand, Role = "Manager")]
        public string[] GetAllRoles()
        {
            // Lists every role the provider knows, under the caller's impersonated identity.
            return m_RoleProvider.GetAllRoles();
        }

        #endregion

        #region IDisposable
        /// <summary>
        /// Holds no resources of its own, and does not dispose any of the injected servers.
        /// </summary>
        void IDisposable.Dispose()
        {
        }
        #endregion

        #region Customdata
        /// <summary>
        /// The custom data operations do no checks and no fault mapping; exceptions from the custom
        /// data server reach the client unchanged. The long returned for a batch comes straight
        /// from AddCustomdata.
        /// </summary>
        [PrincipalPermission(SecurityAction.Demand, Role = "Member")]
        public long BatchAddCustomdata(CustomdataDo[] customdata)
        {
            return m_CustomdataServer.AddCustomdata(customdata);
        }

        [PrincipalPermission(SecurityAction.Demand, Role = "Member")]
        public long AddCustomdata(CustomdataDo customdataPairDo)
        {
            // Adds a single entry; the long returned is whatever the custom data server's Add
            // yields.
            return m_CustomdataServer.Add(customdataPairDo);
        }

        [PrincipalPermission(SecurityAction.Demand, Role = "Member")]
        public void RemoveCustomdata(Guid guid)
        {
            m_CustomdataServer.Remove(guid);
        }
        
        [PrincipalPermission(SecurityAction.Demand, Role = "Member")]
        public void BatchRemoveCustomdata(CustomdataDo[] customdata)
        {
            m_CustomdataServer.BatchRemove(customdata);
        }
        
        [PrincipalPermission(SecurityAction.Demand, Role = "Member")]
        public CustomdataDo[] GetCustomdata(Guid guid)
        {
            // GetCustomdata with one Guid returns the entries for that object; GetCustomdataSubset
            // calls the overload that takes several Guids.
            return m_CustomdataServer.GetCustomdata(guid);
        }

        [PrincipalPermission(SecurityAction.Demand, Role = "Member")]
        public CustomdataDo[] GetCustomdataSubset(Guid[] guids)
        {
            return m_CustomdataServer.GetCustomdata(guids);
        }

        [PrincipalPermission(SecurityAction.Demand, Role = "Member")]
        public CustomdataPageDo GetNextCustomdataPage(long currentId)
        {
            return m_CustomdataServer.GetNext(currentId);
        }
        #endregion

        /// <summary>
        /// Marking a revision as retained needs the Contributor role and, like uploads, a valid,
        /// existing workspace that currently owns the project lock.
        /// </summary>
        [PrincipalPermission(SecurityAction.Demand, Role = "Contributor")]
        public void RetainRevision(int clientWorkspaceId, int revision)
        {
            m_WorkspaceIdValidator.ThrowIfNotValidWorkspaceId(clientWorkspaceId);

            if (!m_WorkspaceServer.Exists(clientWorkspaceId))
            {
                throw new FaultException<WorkspaceNotFoundFault>(new WorkspaceNotFoundFault {Id = clientWorkspaceId});
            }

            if (m_WorkspaceServer.GetProjectLockOwner() != clientWorkspaceId)
            {
                throw new FaultException<ProjectLockRequiredFault>(new ProjectLockRequiredFault {WorkspaceId = clientWorkspaceId});
            }

            try
            {
                // Sets the retained flag that GetRevisionInfos reports as IsRetained. An unknown
                // revision becomes RevisionNotFoundFault with the requested number.
                m_DownloadServer.SetRetainRevision(revision, true);   
            }
            catch (RevisionNotFoundException)
            {
                throw new FaultException<RevisionNotFoundFault>(new RevisionNotFoundFault {Revision = revision});
            }
        }

        /// <summary>
        /// Clearing the retained flag only needs the Member role, but the caller's workspace must
        /// still exist and own the project lock, as in RetainRevision.
        /// </summary>
        [PrincipalPermission(SecurityAction.Demand, Role = "Member")]
        public void ReleaseRevision(int clientWorkspaceId, int revision)
        {
            m_WorkspaceIdValidator.ThrowIfNotValidWorkspaceId(clientWorkspaceId);

            if (!m_WorkspaceServer.Exists(clientWorkspaceId))
            {
                throw new FaultException<WorkspaceNotFoundFault>(new WorkspaceNotFoundFault { Id = clientWorkspaceId });
            }

            if (m_WorkspaceServer.GetProjectLockOwner() != clientWorkspaceId)
            {
                throw new FaultException<ProjectLockRequiredFault>(new ProjectLockRequiredFault { WorkspaceId = clientWorkspaceId });
            }

            try
            {
                m_DownloadServer.SetRetainRevision(revision, false);
            }
            catch (RevisionNotFoundException)
            {
                throw new FaultException<RevisionNotFoundFault>(new RevisionNotFoundFault { Revision = revision });
            }
        }

        [PrincipalPermission(SecurityAction.Demand, Role = "Contributor")]
        public void AddRevisionNote(int revision, string createdBy, DateTime creationDate, string text)
        {
            // No workspace or lock checks. createdBy and creationDate are stored as the client
            // sends them, and a missing revision record is reported as RevisionNotFoundFault.
            try
            {
                m_HistoryServer.AddRevisionNote(revision, createdBy, creationDate, text);
            }
            catch (RevisionRecordNotFoundException)
            {
                throw new FaultException<RevisionNotFoundFault>(new RevisionNotFoundFault { Revision = revision });
            }
        }

        [PrincipalPermission(SecurityAction.Demand, Role = "Contributor")]
        bool IProjectContractV30.DeleteRevisions(IEnumerable<int> revisonNumbers)
        {
            try
            {
                // The result of deleting the given revision numbers comes straight from the
                // download server. An access problem is reported as RevisionAccessFault with the
                // exception message, whereas StartUpload reports the same exception type as
                // InvalidProjectArgumentFault with only a folder name.
                return m_DownloadServer.DeleteRevisions(revisonNumbers);
            }
            catch (RevisionAccessException e)
            {
                throw new FaultException<RevisionAccessFault>(new RevisionAccessFault { Message = e.Message });
            }
        }

        [PrincipalPermission(SecurityAction.Demand, Role = "Member")]
        public RevisionNotePageDo GetRevisionNotes(int revision, long currentSyncId)
        {
            // Returns one page of notes for the revision, continuing from currentSyncId, in the
            // same paging style as GetChangeData.
            return m_HistoryServer.GetRevisionNotes(revision, currentSyncId);
        }

        [PrincipalPermission(SecurityAction.Demand, Role = "Member")]
        public IDictionary<string, string> GetAlerts()
        {
            // Any Member may read alerts, while removing one needs the Contributor role.
            return m_AlertService.Get();
        }

        [PrincipalPermission(SecurityAction.Demand, Role = "Contributor")]
        public bool AcknowledgeAlert(string alert)
        {
            // The result of Remove is returned as is; the alert key is passed through without any
            // check.
            return m_AlertService.Remove(alert);
        }

        #region Project Database Import

        /// <summary>
        /// Import sessions are keyed by project name, like export. Start has no exception mapping,
        /// so its failures reach the client as they are.
        /// </summary>
        [PrincipalPermission(SecurityAction.Demand, Role = "Contributor")]
        public void StartImportProjectDatabase()
        {
            m_ImportDatabaseServer.StartImportProjectDatabase(m_ProjectFolders.ProjectName);
        }

        [PrincipalPermission(SecurityAction.Demand, Role = "Contributor")]
        public void PutImportProjectDatabaseChunk(byte[] fileBytes)
        {
            try
            {
                // Writes one chunk of the imported database file into the running import session.
                // Without StartImportProjectDatabase first, the client gets
                // OperationNotRunningFault.
                m_ImportDatabaseServer.PutImportProjectDatabaseChunk(m_ProjectFolders.ProjectName, fileBytes);
            }
            catch (SessionNotFoundException)
            {
                throw new FaultException<OperationNotRunningFault>(new OperationNotRunningFault());
            }
        }

        [PrincipalPermission(SecurityAction.Demand, Role = "Contributor")]
        public void EndImportProjectDatabase()
        {
            try
            {
                // The import is finished first, and only then are the lock journal and workspace
                // data reloaded, so that lock and workspace answers reflect the imported database.
                // If End throws, both refreshes are skipped.
                m_ImportDatabaseServer.EndImportProjectDatabase(m_ProjectFolders.ProjectName);
                m_LockServer.RefreshLockjournalDb();
                m_WorkspaceServer.RefreshWrokspaceDb();
            }
            catch (SessionNotFoundException)
            {
                throw new FaultException<OperationNotRunningFault>(new OperationNotRunningFault());
            }
        }

        [PrincipalPermission(SecurityAction.Demand, Role = "Contributor")]
        public void CancelImportProjectDatabase()
        {
            try
            {
                // Aborts the import session for the project. No lock journal or workspace refresh
                // happens on cancel.
                m_ImportDatabaseServer.CancelImportProjectDatabase(m_ProjectFolders.ProjectName);
            }
            catch (SessionNotFoundException)
            {
                throw new FaultException<OperationNotRunningFault>(new OperationNotRunningFault());
            }
        }

        #endregion
    }
}

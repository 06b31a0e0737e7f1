/*
 * Wraps one named project on a multiuser server. Load pulls capability flags, lock state and the
 * project's JSON info record from the communication facade into properties, and later calls read
 * or write the server through the same facade. Sessions, roles, history and alert managers are
 * built through the Ninject resolution root, with this project passed in. Locking uses workspace
 * 0. Rollback chains these steps: acquire the lock, download a revision to a temp folder, merge
 * the changes of later revisions, upload them and release the lock. Facade fault exceptions are
 * caught and rethrown via ToAdministrationException, while file system failures become
 * RollbackException or FileSystemException.
 */
namespace Siemens.Automation.Multiuser.Administration
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Threading;

    using Ninject.Syntax;

    using Newtonsoft.Json;

    using Siemens.Automation.Multiuser.Administration.History;
    using Siemens.Automation.Multiuser.Administration.Sessions;
    using Siemens.Automation.Multiuser.Administration.UserManagement;
    using Siemens.Automation.Multiuser.Communication;
    using Siemens.Automation.Portal.Server.Administration;

    internal class Project : IProject, IRightsManagement, IAlertManagerProvider
    {
        /// <summary>
        /// Raised by DeleteSession after the server deleted the workspace, carrying the deleted
        /// session's id.
        /// </summary>
        public event EventHandler<SessionEventArgs> SessionRemoved;

        /// <summary>
        /// Raised by UpdateCommissioning after a successful server update, and also by Load
        /// whenever it has subscribers.
        /// </summary>
        public event EventHandler ComissioningUpdated;

        /// <summary>
        /// Raised by UpdateDivergentData after a successful server update, and also by Load
        /// whenever it has subscribers.
        /// </summary>
        public event EventHandler DivergentDataEnabled;

        /// <summary>
        /// Every server call of this class goes through this facade.
        /// </summary>
        private readonly ICommunicationFacade m_CommunicationFacade;

        /// <summary>
        /// Factory for sessions, roles, history and alert managers; each one gets this project
        /// instance.
        /// </summary>
        private readonly IResolutionRoot m_ResolutionRoot;

        public IServer Server { get; }

        public string Name { get; }

        /// <summary>
        /// The owner id is -1 after ReleaseLock, 0 after AcquireLock, and otherwise whatever the
        /// server reported in Load; any non-negative value counts as locked.
        /// </summary>
        public bool IsLocked => ProjectLockOwnerSessionId >= 0;

        public DateTime LastModifiedTime { get; private set; }

        public string LastModifiedBy { get; private set; }

        public string Comment { get; private set; }

        public string CreatedBy { get; private set; }

        public ProjectAddress Address { get; }

        public IEnumerable<IRole> Roles => this.LoadRoles();

        public DateTime CreationTime { get; private set; }

        /// <summary>
        /// Workspace id of the lock holder, where negative values mean no lock; ReleaseLock sends
        /// this id back to the server.
        /// </summary>
        internal int ProjectLockOwnerSessionId { get; private set; }

        /// <summary>
        /// Only set by Load; AcquireLock and ReleaseLock change the id but leave this session as it
        /// was.
        /// </summary>
        public ISession ProjectLockOwner { get; private set; }

        public string Version { get; private set; }

        public bool IsCommissioningEnabled { get; private set; }

        public bool IsDivergentDataEnabled { get; private set; }

        /// <summary>
        /// Writes a full project info record back to the server. The comment, version and divergent
        /// data flag are copied from the current record, while the user and modification time are
        /// replaced by the process user and UTC now. If no record matches this project's name,
        /// nothing is sent and no event fires. The local flag and the event follow only when the
        /// upload returns without throwing.
        /// </summary>
        public void UpdateCommissioning(bool commissioningEnabled)
        {
            ProjectInfoData currentProjectInfo = this.GetProjectInfo();

            if (currentProjectInfo != null)
            {
                var projectData = new Siemens.Automation.Portal.Server.Administration.ProjectData(
                    currentProjectInfo.Comment,
                    Environment.UserName,
                    DateTime.UtcNow,
                    currentProjectInfo.ProjectVersion,
                    commissioningEnabled,
                    currentProjectInfo.EnableDivergentData);
                this.m_CommunicationFacade.UpdateProjectInfo(this.Address, JsonConvert.SerializeObject(projectData));

                this.IsCommissioningEnabled = commissioningEnabled;

                this.ComissioningUpdated?.Invoke(this, new EventArgs());
            }
        }

        /// <summary>
        /// Mirrors UpdateCommissioning, but keeps the commissioning flag from the server record and
        /// replaces the divergent data flag.
        /// </summary>
        public void UpdateDivergentData(bool divergentDataEnabled)
        {
            ProjectInfoData currentProjectInfo = this.GetProjectInfo();

            if (currentProjectInfo != null)
            {
                var projectData = new Siemens.Automation.Portal.Server.Administration.ProjectData(
                    currentProjectInfo.Comment,
                    Environment.UserName,
                    DateTime.UtcNow,
                    currentProjectInfo.ProjectVersion,
                    currentProjectInfo.EnableCommissioning,
                    divergentDataEnabled);
                this.m_CommunicationFacade.UpdateProjectInfo(this.Address, JsonConvert.SerializeObject(projectData));

                this.IsDivergentDataEnabled = divergentDataEnabled;

                this.DivergentDataEnabled?.Invoke(this, new EventArgs());
            }
        }

        /// <summary>
        /// Shape of one JSON project info record from GetProjectInfos; fields absent from the JSON
        /// stay at their defaults.
        /// </summary>
        private sealed class ProjectInfoData
        {
            public string Name { get; set; }

            public string Comment { get; set; }

            public string LastModifiedBy { get; set; }

            public string CreatedBy { get; set; }

            public DateTime Created { get; set; }

            public DateTime LastModified { get; set; }

            public string ProjectVersion { get; set; }

            public bool EnableCommissioning { get; set; }

            /// <summary>
            /// Nullable so a record without this field can be told apart; Load reads null as
            /// enabled.
            /// </summary>
            public bool? EnableDivergentData { get; set; }
        }

        /// <summary>
        /// Forwards to the facade; four facade exception types are each rethrown via
        /// ToAdministrationException, and anything else passes unchanged.
        /// </summary>
        bool IProject.DeleteRevisions(IEnumerable<int> revisonNumbers)
        {
            try
            {
                return this.m_CommunicationFacade.DeleteRevisions(this.Address, revisonNumbers);
            }
            catch (ServerUnreachableException exception)
            {
                throw exception.ToAdministrationException();
            }
            catch (RevisionAccessException exception)
            {
                throw exception.ToAdministrationException();
            }
            catch (ServerFaultException exception)
            {
                throw exception.ToAdministrationException();
            }
            catch (AccessDeniedException exception)
            {
                throw exception.ToAdministrationException();
            }
        }

        /// <summary>
        /// Capability flags are filled by LoadCapabilities during Load and stay false until then.
        /// </summary>
        public bool CanRetain { get; private set; }

        public bool CanDeleteRevision { get; private set; }

        public bool CanGetAlertManager { get; private set; }

        public bool CanAddNotes { get; private set; }

        public Project(ICommunicationFacade communicationFacade, IResolutionRoot resolutionRoot, IServer server, string projectName)
        {
            if (communicationFacade == null)
            {
                throw new ArgumentNullException("communicationFacade");
            }

            if (resolutionRoot == null)
            {
                throw new ArgumentNullException("resolutionRoot");
            }

            if (server == null)
            {
                throw new ArgumentNullException("server");
            }

            if (projectName == null)
            {
                throw new ArgumentNullException("projectName");
            }

            this.m_CommunicationFacade = communicationFacade;
            this.m_ResolutionRoot = resolutionRoot;

            this.Server = server;
            this.Name = projectName;

            // The address combines the project name with the server's own address.
            this.Address = new ProjectAddress(projectName, server.Address);
        }

        public IProjectHistory GetHistory()
        {
            // Each call creates a new history object.
            return this.m_ResolutionRoot.CreateProjectHistory(this);
        }

        /// <summary>
        /// Takes the project lock for workspace 0 and returns that address for the caller's
        /// downloads and uploads. A refused lock throws ProjectLockAcquisitionException and leaves
        /// the owner id unchanged.
        /// </summary>
        public WorkspaceAddress AcquireLock()
        {
            var workspaceAddress = new WorkspaceAddress(0, this.Address);

            if (!this.TryAcquireProjectLock(workspaceAddress))
            {
                throw new ProjectLockAcquisitionException("Failed to acquire project lock");
            }

            this.ProjectLockOwnerSessionId = 0;
            return workspaceAddress;
        }

        public void ReleaseLock()
        {
            // Releases under whichever id is stored: 0 after AcquireLock, or the server's owner
            // after Load.
            var workspaceAddress = new WorkspaceAddress(this.ProjectLockOwnerSessionId, this.Address);

            try
            {
                this.m_CommunicationFacade.ReleaseProjectLock(workspaceAddress);
                this.ProjectLockOwnerSessionId = -1;
            }
            catch (ProjectLockRequiredException)
            {
                // A server reporting that no lock is held still counts as released, so the id is
                // cleared here as well.
                this.ProjectLockOwnerSessionId = -1;
            }
            catch (CommunicationFaultException exception)
            {
                throw exception.ToAdministrationException();
            }
        }

        public IEnumerable<ISession> GetSessions()
        {
            try
            {
                // Workspace 0 is the administrative one used by AcquireLock and export, so it is
                // not listed as a session. ToList runs the query here so that facade faults during
                // enumeration are caught by this try.
                return this.m_CommunicationFacade.GetProjectWorkspaceData(this.Address)
                    .Where(workspaceData => workspaceData.Address.WorkspaceId != 0)
                    .Select(workspaceData => this.m_ResolutionRoot.CreateSession(this, workspaceData))
                    .ToList();
            }
            catch (CommunicationFaultException exception)
            {
                throw exception.ToAdministrationException();
            }
        }

        public void DeleteSession(ISession session)
        {
            if (session == null)
            {
                throw new ArgumentNullException("session");
            }

            var sessionAddress = new WorkspaceAddress(session.Id, this.Address);

            try
            {
                this.m_CommunicationFacade.DeleteWorkspace(sessionAddress);
            }
            catch (CommunicationFaultException exception)
            {
                throw exception.ToAdministrationException();
            }

            // Raised only after DeleteWorkspace returned without throwing.
            this.SessionRemoved?.Invoke(this, new SessionEventArgs(session.Id));
        }

        /// <summary>
        /// Steps run in a fixed order under the project lock: check that the revision is not
        /// unavailable, download it into a temp folder named after the project, collect the merged
        /// changes of every later revision, compare versions, then upload the downloaded files with
        /// those changes and a rollback comment. The finally block releases the lock on every path,
        /// while the temp folder is deleted only after a successful upload.
        /// </summary>
        public void Rollback(int revision)
        {
            WorkspaceAddress rollbackWorkspaceAddress = this.AcquireLock();

            try
            {
                this.EnsureRevisionIsAvailable(revision);

                var tempDirectory = CreateDirectoryIfNotExists(Path.Combine(Path.GetTempPath(), this.Name));

                try
                {
                    this.m_CommunicationFacade.DownloadRevision(rollbackWorkspaceAddress, tempDirectory, revision, CancellationToken.None, new Progress<string>());
                    // Covers the revisions after the target; for example, rolling back to 5 merges
                    // the changes of 6 onward.
                    var toRevisionChangeData = this.GetChangeData(revision, this.Address);
                    var toRevisionProjectVersion = this.GetProjectVersion(revision, this.Address);
                    // A rollback goes ahead only when the target revision has the same project
                    // version string as the latest one; otherwise RollbackToLowerVersionException
                    // is thrown before anything is uploaded.
                    if (!this.IsRollbackAllowed(toRevisionProjectVersion))
                    {
                        throw new RollbackToLowerVersionException();
                    }

                    this.m_CommunicationFacade.Upload(rollbackWorkspaceAddress, tempDirectory, toRevisionChangeData, GetRollbackCommentJson(revision, toRevisionProjectVersion, this.IsCommissioningEnabled, this.IsDivergentDataEnabled), CancellationToken.None, new Progress<string>());
                }
                catch (CommunicationFaultException exception)
                {
                    throw exception.ToAdministrationException();
                }
                catch (IOException exception)
                {
                    // The message is left empty and the IOException is kept as the inner
                    // exception.
                    throw new RollbackException(string.Empty, exception);
                }

                DeleteDirectory(tempDirectory);
            }
            finally
            {
                this.ReleaseLock();
            }
        }

        /// <summary>
        /// Treats the first revision info returned by the facade as the latest revision; an empty
        /// list makes First throw InvalidOperationException. Both versions come from history data
        /// and are compared by exact string equality, so two null versions count as equal.
        /// </summary>
        private bool IsRollbackAllowed(string rollbackprojectVersion)
        {
            var latestRevisionNumber = this.m_CommunicationFacade.GetRevisionInfos(this.Address).Select(x => x.Number).First();
            var latestProjectVersion = this.GetProjectVersion(latestRevisionNumber, this.Address);
            return latestProjectVersion == rollbackprojectVersion;
        }

        /// <summary>
        /// Downloads the revision through workspace 0 without taking the project lock, into a
        /// subfolder of path named after the project, then renames the main project file.
        /// </summary>
        public void ExportAsSingleUserProject(int revision, string path)
        {
            var directoryForExport = Path.Combine(path, this.Name);

            this.EnsureRevisionIsAvailable(revision);

            string singleUserProjectFile;
            try
            {
                WorkspaceAddress initialWorkspaceAddress = new WorkspaceAddress(0, this.Address);
                DirectoryInfo tempDirectory = CreateDirectoryIfNotExists(directoryForExport);

                this.m_CommunicationFacade.DownloadRevision(initialWorkspaceAddress, tempDirectory, revision, CancellationToken.None, new Progress<string>());
            }
            catch (CommunicationFaultException exception)
            {
                throw exception.ToAdministrationException();
            }
            catch (IOException exception)
            {
                throw new FileSystemException(exception.Message.Trim(), exception);
            }

            // Picks the first file whose name without extension equals the project name, ignoring
            // case, and whose path matches the session file pattern; if no file matches, nothing
            // is renamed.
            singleUserProjectFile = Directory.GetFiles(directoryForExport).FirstOrDefault(p => StringComparer.InvariantCultureIgnoreCase.Equals(Path.GetFileNameWithoutExtension(p), this.Name) && s_SessionFileRegex.IsMatch(p));

            if (singleUserProjectFile != null && File.Exists(singleUserProjectFile))
            {
                // Example: "Plant.amc17" has the extension ".amc17", which becomes ".ap17", so the
                // file is moved to "Plant.ap17".
                var singleUserProjectFileExtension = Path.GetExtension(singleUserProjectFile).Replace(".amc", ".ap");
                File.Move(singleUserProjectFile, Path.ChangeExtension(singleUserProjectFile, singleUserProjectFileExtension));
            }
        }

        /// <summary>
        /// Fills all properties from three server reads, in the order capabilities, project state,
        /// project info. A missing info record leaves the text fields null, the times at default,
        /// commissioning false and divergent data true. Both events fire on every Load that has
        /// subscribers, whether or not any value changed.
        /// </summary>
        internal void Load()
        {
            this.LoadCapabilities();
            var projectState = this.GetProjectState();
            var projectInfoData = this.GetProjectInfo();

            this.ProjectLockOwnerSessionId = projectState.ProjectLockOwner;
            // A negative owner id yields a null session without a server call.
            this.ProjectLockOwner = this.LoadProjectLockOwner(projectState.ProjectLockOwner);
            this.Comment = projectInfoData?.Comment;
            this.CreatedBy = projectInfoData?.CreatedBy;
            this.CreationTime = projectInfoData?.Created ?? default(DateTime);
            this.LastModifiedBy = projectInfoData?.LastModifiedBy;
            this.LastModifiedTime = projectInfoData?.LastModified ?? default(DateTime);
            this.Version = projectInfoData?.ProjectVersion;
            this.IsCommissioningEnabled = projectInfoData?.EnableCommissioning ?? false;
            this.IsDivergentDataEnabled = projectInfoData?.EnableDivergentData ?? true;
            
            if (this.ComissioningUpdated != null)
            {
                this.ComissioningUpdated(this, new EventArgs());
            }

            if (this.DivergentDataEnabled != null)
            {
                this.DivergentDataEnabled(this, new EventArgs());
            }
        }

        /// <summary>
        /// Runs on every read of Roles, so each read asks the server for the role names and loads
        /// every role again.
        /// </summary>
        private ISet<AbstractRole> LoadRoles()
        {
            string[] roleNames;
            try
            {
                roleNames = this.m_CommunicationFacade.GetRoles(this.Address);
            }
            catch (CommunicationFaultException exception)
            {
                throw exception.ToAdministrationException();
            }

            var roles = new HashSet<AbstractRole>(roleNames.Select(this.CreateRoleInstance));

            foreach (var role in roles)
            {
                role.Load();
            }

            return roles;
        }

        private ProjectState GetProjectState()
        {
            try
            {
                return this.m_CommunicationFacade.GetProjectState(this.Address);
            }
            catch (CommunicationFaultException exception)
            {
                throw exception.ToAdministrationException();
            }
        }

        /// <summary>
        /// Fetches the info records of all projects on the server, not only this one, skips null or
        /// empty strings and deserializes each. A record that fails with JsonSerializationException
        /// becomes null instead of aborting the whole list.
        /// </summary>
        private ProjectInfoData GetProjectInfo()
        {
            try
            {
                var deserializedProjectInfos = this.m_CommunicationFacade.GetProjectInfos(this.Address.ServerAddress)
                    .Where(str => !string.IsNullOrEmpty(str))
                    .Select(json =>
                    {
                        try
                        {
                            return JsonConvert.DeserializeObject<ProjectInfoData>(json);
                        }
                        catch (JsonSerializationException)
                        {
                            return null;
                        }
                    })
                    .ToArray();

                // The match on Name is exact and case-sensitive, and the first match wins; null
                // entries and null names fall through the null-conditional chain as no match.
                return deserializedProjectInfos.FirstOrDefault(x => x?.Name?.Equals(this.Name) ?? false);
            }
            catch (CommunicationFaultException exception)
            {
                throw exception.ToAdministrationException();
            }
        }

        private ISession LoadProjectLockOwner(int lockOwnerSessionId)
        {
            if (lockOwnerSessionId < 0)
            {
                return null;
            }

            try
            {
                return this.m_ResolutionRoot.CreateSession(this, this.m_CommunicationFacade.GetWorkspaceData(new WorkspaceAddress(lockOwnerSessionId, this.Address)));
            }
            catch (CommunicationFaultException exception)
            {
                throw exception.ToAdministrationException();
            }
        }

        /// <summary>
        /// Makes four separate server queries; if one faults, the flags set before it keep their
        /// new values and the rest keep their old ones.
        /// </summary>
        private void LoadCapabilities()
        {
            try
            {
                this.CanDeleteRevision = this.m_CommunicationFacade.CanDeleteRevisions(this.Address);
                this.CanRetain = this.m_CommunicationFacade.CanRetainOrReleaseRevision(this.Address);
                this.CanGetAlertManager = this.m_CommunicationFacade.CanGetOrAcknowledgeAlerts(this.Address);
                this.CanAddNotes = this.m_CommunicationFacade.CanGetOrAddRevisionNotes(this.Address);
            }
            catch (CommunicationFaultException exception)
            {
                throw exception.ToAdministrationException();
            }
        }

        private AbstractRole CreateRoleInstance(string name)
        {
            return this.m_ResolutionRoot.CreateProjectRole(this, name);
        }

        /// <summary>
        /// Returns the server's answer unchanged; only communication faults are translated.
        /// </summary>
        private bool TryAcquireProjectLock(WorkspaceAddress workspaceAddress)
        {
            try
            {
                return this.m_CommunicationFacade.TryAcquireProjectLock(workspaceAddress);
            }
            catch (CommunicationFaultException exception)
            {
                throw exception.ToAdministrationException();
            }
        }

        /// <summary>
        /// Returns an existing folder as it is, so any files already in it remain. Each listed
        /// failure becomes a RollbackException with the original inside, whether the caller is
        /// Rollback or ExportAsSingleUserProject.
        /// </summary>
        private static DirectoryInfo CreateDirectoryIfNotExists(string localDirectoryPath)
        {
            try
            {
                return !Directory.Exists(localDirectoryPath) ? Directory.CreateDirectory(localDirectoryPath) : new DirectoryInfo(localDirectoryPath);
            }
            catch (System.Security.SecurityException exception)
            {
                throw new RollbackException(string.Empty, exception);
            }
            catch (UnauthorizedAccessException exception)
            {
                throw new RollbackException(string.Empty, exception);
            }
            catch (IOException exception)
            {
                throw new RollbackException(string.Empty, exception);
            }
            catch (ArgumentException exc)
            {
                throw new RollbackException(string.Empty, exc);
            }
        }

        /// <summary>
        /// Deletes recursively; failures are wrapped in RollbackException in the same way as in
        /// CreateDirectoryIfNotExists.
        /// </summary>
        private static void DeleteDirectory(DirectoryInfo localDirectory)
        {
            try
            {
                localDirectory.Delete(true);
            }
            catch (System.Security.SecurityException exception)
            {
                throw new RollbackException(string.Empty, exception);
            }
            catch (UnauthorizedAccessException exception)
            {
                throw new RollbackException(string.Empty, exception);
            }
            catch (IOException exception)
            {
                throw new RollbackException(string.Empty, exception);
            }
            catch (ArgumentException exc)
            {
                throw new RollbackException(string.Empty, exc);
            }
        }

        /// <summary>
        /// Reads the history from the revision after fromRevision up to int.MaxValue and fetches
        /// the full change data of each entry in the order returned. ChangeDataMerger then reduces
        /// the combined list into one set for the rollback upload.
        /// </summary>
        private ChangeData[] GetChangeData(int fromRevision, ProjectAddress projectAddress)
        {
            try
            {
                var historyEntries = this.m_CommunicationFacade.GetHistory(projectAddress, fromRevision + 1, int.MaxValue);
                var fromCachedChanged = new List<ChangeData>();
                foreach (var historyEntry in historyEntries)
                {
                    var fullChangeData = this.m_CommunicationFacade.GetFullChangeData(projectAddress, historyEntry.Revision);
                    fromCachedChanged.AddRange(fullChangeData);
                }

                return ChangeDataMerger.MergeChangeDataForRollback(fromCachedChanged);
            }
            catch (CommunicationFaultException exception)
            {
                throw exception.ToAdministrationException();
            }
        }

        /// <summary>
        /// Requests the history range from revision to revision + 1 and expects at most one entry,
        /// since SingleOrDefault throws when more come back. The entry is converted by
        /// CustomHistoryData.FromHistoryData and its ProjectVersion returned; with no entry the
        /// result is null.
        /// </summary>
        private string GetProjectVersion(int revision, ProjectAddress address)
        {
            try
            {
                var singleHistoryData = this.m_CommunicationFacade.GetHistory(address, revision, revision + 1).SingleOrDefault();

                return (singleHistoryData != null ? CustomHistoryData.FromHistoryData(singleHistoryData) : null)?.ProjectVersion;
            }
            catch (CommunicationFaultException exception)
            {
                throw exception.ToAdministrationException();
            }
        }

        /// <summary>
        /// Builds the JSON history comment for a rollback upload: a fixed text naming the target
        /// revision, such as "Rollback to Revision 5", plus the current user, UTC time, the
        /// target's project version, the current flags and the machine name.
        /// </summary>
        private static string GetRollbackCommentJson(int revision, string projectVersion, bool isCommissioningEnabled, bool isDivergentDataEnabled)
        {
            return JsonConvert.SerializeObject(new CustomHistoryData(
                $"Rollback to Revision {revision}",
                Environment.UserName,
                DateTime.UtcNow,
                projectVersion,
                isCommissioningEnabled,
                isDivergentDataEnabled,
                Environment.MachineName));
        }

        /// <summary>
        /// Only a revision whose data is unavailable is rejected; available and retained ones go
        /// ahead.
        /// </summary>
        private void EnsureRevisionIsAvailable(int revision)
        {
            if (this.GetHistory().GetEntry(revision).Availability == Availability.Unavailable)
            {
                throw new RevisionUnavailableException(
                    $"Revision {revision} is not available for rollback");
            }
        }

        /// <summary>
        /// CanGetAlertManager is only set by Load, so before Load this always throws
        /// NotSupportedException.
        /// </summary>
        public IAlertManager GetAlertManager()
        {
            if (this.CanGetAlertManager)
            {
                return this.m_ResolutionRoot.CreateProjectAlertManager(this);
            }

            throw new NotSupportedException();
        }

        /// <summary>
        /// The pattern is unanchored and case-insensitive, so it matches when ".amc" followed by at
        /// least one digit appears anywhere in the path.
        /// </summary>
        private static readonly Regex s_SessionFileRegex = new Regex(
            @".*\.amc\d+",
            RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);
    }
}

/*
 * Declares every client operation on a repository server, its projects and workspaces, and adds
 * one extension that reads a revision's change data in full. The extension uses only
 * GetChangeData. It passes each page's LastSyncPosition back as the next position until a page
 * reports HasMore false. Any implementation of the interface therefore gets full change retrieval
 * without further code.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace Siemens.Automation.Multiuser.Communication
{
    /// <summary>
    /// The client of a repository server and its project servers. Every failure arrives as a
    /// <see cref="CommunicationFaultException"/> (or OperationCanceledException, and the local file
    /// system's own exceptions for up- and download).
    /// </summary>
    public interface ICommunicationFacade
    {
        // Server
        void Ping(ServerAddress addr);

        bool IsLicenseRequired(ServerAddress addr);

        ServerInfo GetServerInfo(ServerAddress addr);

        string[] GetProjects(ServerAddress addr);

        /// <summary>
        /// The JSON info of every project of the server.
        /// </summary>
        string[] GetProjectInfos(ServerAddress serverAddress);

        string GetProjectInfo(ProjectAddress projectAddress);

        void UpdateProjectInfo(ProjectAddress projectAddress, string commentData);

        ProjectAddress CreateProject(ServerAddress serverAddress, string name);

        bool DeleteProject(ProjectAddress project);

        void ConvertProject(string projectName, int targetVersion, ServerAddress addr);

        // Workspaces
        void MoveWorkspace(WorkspaceAddress workspaceAddress, WorkspaceInitData workspaceInitData);

        WorkspaceAddress CreateWorkspace(ProjectAddress project, WorkspaceInitData workspaceInitData);

        WorkspaceData GetWorkspaceData(WorkspaceAddress workspaceAddress);

        WorkspaceData[] GetProjectWorkspaceData(ProjectAddress projectAddress);

        void UpdateWorkspaceCustomData(WorkspaceAddress workspaceAddress, string customData, Guid customdataChangeTicket);

        bool DeleteWorkspace(WorkspaceAddress workspaceAddress);

        void UpdateWorkspaceRevision(WorkspaceAddress workspaceAddress, int revisionNumber);

        // Transfer
        /// <summary>
        /// Makes the local folder equal to the project's last revision; returns that revision.
        /// </summary>
        int Download(WorkspaceAddress workspaceAddress, DirectoryInfo localDirectory, CancellationToken cancellationToken, IProgress<string> progress);

        int DownloadRevision(WorkspaceAddress workspaceAddress, DirectoryInfo localDirectory, int revision, CancellationToken cancellationToken, IProgress<string> progress);

        /// <summary>
        /// Uploads the local folder as a new revision (the workspace must hold the project lock);
        /// returns the new revision.
        /// </summary>
        int Upload(WorkspaceAddress workspaceAddress, DirectoryInfo localDirectory, ChangeData[] changes, string commentJson, CancellationToken cancellationToken, IProgress<string> progress);

        /// <summary>
        /// Callers of this overload get a compiler warning. It differs from the overload above only
        /// in the type of its fourth parameter, so both can exist side by side without an ambiguous
        /// call.
        /// </summary>
        [Obsolete("Use the Upload() overload that accepts an array of ChangeData objects instead")]
        int Upload(WorkspaceAddress workspaceAddress, DirectoryInfo localDirectory, Guid[] modifiedGuids, string commentJson, CancellationToken cancellationToken, IProgress<string> progress);

        void ExportProject(ProjectAddress projectAddress, DirectoryInfo localDirectory, CancellationToken cancellationToken, IProgress<string> progress);

        void ImportProject(ProjectAddress projectAddress, string localDirectoryPath, string commentJson, CancellationToken cancellationToken, IProgress<string> progress);

        void ExportSessions(ProjectAddress projectAddress, string targetLocalPath, int? sessionId = null);

        int ImportSessions(ProjectAddress projectAddress, string sourceDirectoryPath, string alias);

        // Locks
        bool TryAcquireProjectLock(WorkspaceAddress workspaceAddress);

        void ReleaseProjectLock(WorkspaceAddress workspaceAddress);

        LockResult TryAcquireObjectLocks(Guid[] guids, LockConditions conditions, WorkspaceAddress workspaceAddress);

        void ReleaseObjectLocks(Guid[] guids, WorkspaceAddress workspaceAddress);

        Guid[] GetLockedObjects(WorkspaceAddress workspaceAddress);

        LockInfo[] GetLockObjectInfos(Guid[] guids, WorkspaceAddress workspaceAddress);

        ProjectState GetProjectState(ProjectAddress addr);

        LockSyncResult SyncLockObjectInfos(long fromJournalPosition, WorkspaceAddress workspaceAddress);

        // History and revisions
        Guid[] GetChangedObjects(int revision, ProjectAddress addr);

        /// <summary>
        /// Calls to this member also raise a compiler warning. It returns plain revision numbers,
        /// while the member below returns RevisionInfo objects.
        /// </summary>
        [Obsolete("Use GetRevisionInfos() instead")]
        int[] GetRevisions(ProjectAddress addr);

        RevisionInfo[] GetRevisionInfos(ProjectAddress addr);

        /// <summary>
        /// This overload takes no revision range; the overload below limits the history with
        /// fromRevision and toRevision.
        /// </summary>
        HistoryData[] GetHistory(ProjectAddress addr);

        /// <summary>
        /// The history of the revisions from fromRevision up to, not including, toRevision.
        /// </summary>
        HistoryData[] GetHistory(ProjectAddress addr, int fromRevision, int toRevision);

        /// <summary>
        /// Returns one page at a time. The long argument is 0 for the first page, and for each
        /// later page it is the LastSyncPosition of the page before; GetFullChangeData shows the
        /// whole loop.
        /// </summary>
        ChangeDataPage GetChangeData(ProjectAddress addr, int revision, long lastSyncPosition);

        void RetainRevision(WorkspaceAddress addr, int revision);

        void ReleaseRevision(WorkspaceAddress addr, int revision);

        bool CanRetainOrReleaseRevision(ProjectAddress addr);

        void AddRevisionNote(ProjectAddress addr, int revision, string createdBy, DateTime creationTime, string text);

        bool CanGetOrAddRevisionNotes(ProjectAddress addr);

        RevisionNotePage GetRevisionNotes(ProjectAddress addr, int revision, long currentSyncId);

        bool DeleteRevisions(ProjectAddress addr, IEnumerable<int> revisonNumbers);

        bool CanDeleteRevisions(ProjectAddress projectAddress);

        // Chat
        int ChatPut(ChatMessage message, ProjectAddress addr);

        ChatMessage[] ChatGet(int fromId, string user, ProjectAddress addr);

        // Roles
        string[] GetRoles(ServerAddress addr);

        /// <summary>
        /// Each role operation exists twice, once taking a ServerAddress and once a ProjectAddress.
        /// Overload resolution picks the member from the static type of the address passed.
        /// </summary>
        string[] GetRoles(ProjectAddress addr);

        string GetRoleForUser(string userName, ServerAddress addr);

        void AddUsersToRoles(string[] userNames, string roleName, ServerAddress addr);

        void RemoveUsers(string[] userNames, ServerAddress addr);

        string[] GetUsersInRole(string roleName, ServerAddress addr);

        string GetRoleForUser(string userName, ProjectAddress addr);

        void AddUsersToRoles(string[] userNames, string roleName, ProjectAddress addr);

        void RemoveUsers(string[] userNames, ProjectAddress addr);

        string[] GetUsersInRole(string roleName, ProjectAddress addr);

        // Alerts
        IDictionary<string, string> GetAlerts(ServerAddress addr);

        bool AcknowledgeAlert(string alert, ServerAddress addr);

        /// <summary>
        /// The alert pair repeats the same split: the type of the address argument selects the
        /// server member or the project member.
        /// </summary>
        IDictionary<string, string> GetAlerts(ProjectAddress addr);

        bool AcknowledgeAlert(string alert, ProjectAddress addr);

        bool CanGetOrAcknowledgeAlerts(ProjectAddress addr);

        // Custom data
        long AddCustomdata(ProjectAddress projectAddress, CustomdataInfo[] customdataDo);

        /// <summary>
        /// This single-item overload sits beside the array overload above; both return a long.
        /// </summary>
        long AddCustomdata(ProjectAddress projectAddress, CustomdataInfo customdataDo);

        CustomdataInfo[] GetCustomdata(ProjectAddress projectAddress, Guid guid);

        /// <summary>
        /// The collection overload takes any IReadOnlyCollection of Guids, so a list or an array
        /// can be passed without copying it first.
        /// </summary>
        CustomdataInfo[] GetCustomdata(ProjectAddress projectAddress, IReadOnlyCollection<Guid> guids);

        CustomdataSyncResult GetNextCustomdata(ProjectAddress projectAddress, long currentId);

        void RemoveCustomdata(ProjectAddress projectAddress, Guid guid);

        void RemoveCustomdata(ProjectAddress projectAddress, CustomdataInfo[] customdataInfos);
    }

    /// <summary>
    /// Helpers built only on the interface's members, so they work for every implementation.
    /// </summary>
    public static class CommunicationFacadeExtensions
    {
        /// <summary>
        /// All change data of a revision: reads page after page until the server has no more.
        /// </summary>
        public static ChangeData[] GetFullChangeData(this ICommunicationFacade facade, ProjectAddress addr, int revision)
        {
            // An extension method can be called on a null reference. This check turns that case
            // into an ArgumentNullException instead of a NullReferenceException from the first
            // GetChangeData call.
            if (facade == null)
            {
                throw new ArgumentNullException(nameof(facade));
            }

            // Pages are appended in the order received, so the result keeps the server's page
            // order.
            var changes = new List<ChangeData>();
            // Position 0 requests the first page.
            long position = 0;
            while (true)
            {
                var page = facade.GetChangeData(addr, revision, position);
                changes.AddRange(page.Changes);
                // For example, pages of 100, 100 and 40 changes with HasMore true, true and false
                // give three calls. The first call uses position 0, the second the first page's
                // LastSyncPosition, the third the second page's, and the result is a 240-element
                // array.
                if (!page.HasMore)
                {
                    return changes.ToArray();
                }
                // The next request starts from the position this page reports.
                position = page.LastSyncPosition;
            }
        }
    }
}

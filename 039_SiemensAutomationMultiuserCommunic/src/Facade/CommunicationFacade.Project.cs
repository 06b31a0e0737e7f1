using System;
using System.Collections.Generic;
using System.Linq;
using Siemens.Automation.Portal.Project.Server.Locking;
using Siemens.Automation.Project.Server.ServiceContract;

namespace Siemens.Automation.Multiuser.Communication.Facade
{
    public sealed partial class CommunicationFacade
    {
        #region Workspaces

        public WorkspaceAddress CreateWorkspace(ProjectAddress project, WorkspaceInitData workspaceInitData)
        {
            // The server returns only the new workspace's id, so the address is built here by
            // pairing that id with the project it was created in.
            var id = OnProject(project, p => p.Channel.CreateWorkspace(ToDo(workspaceInitData)));
            return new WorkspaceAddress(id, project);
        }

        public void MoveWorkspace(WorkspaceAddress workspaceAddress, WorkspaceInitData workspaceInitData)
        {
            OnProject(workspaceAddress.Project, p => p.Channel.MoveWorkspace(workspaceAddress.WorkspaceId, ToDo(workspaceInitData)));
        }

        public WorkspaceData GetWorkspaceData(WorkspaceAddress workspaceAddress)
        {
            var data = OnProject(workspaceAddress.Project, p => p.Channel.GetWorkspace(workspaceAddress.WorkspaceId));
            // A null from the server stays null, because FromDo returns null for null data.
            return FromDo(workspaceAddress.Project, data);
        }

        public WorkspaceData[] GetProjectWorkspaceData(ProjectAddress projectAddress)
        {
            var data = OnProject(projectAddress, p => p.Channel.GetWorkspaces());
            // A null list becomes an empty array. Each entry gets the caller's project address,
            // since the server data carries only the workspace id.
            return (data ?? Enumerable.Empty<WorkspaceDataDoV15>()).Select(x => FromDo(projectAddress, x)).ToArray();
        }

        public void UpdateWorkspaceCustomData(WorkspaceAddress workspaceAddress, string customData, Guid customdataChangeTicket)
        {
            // The ticket is handed to the server unchanged.
            // WorkspaceCustomdataTicketOutdatedException describes the refusal when the custom
            // data changed since that ticket was read.
            OnProject(workspaceAddress.Project, p => p.Channel.UpdateWorkspaceCustomData(workspaceAddress.WorkspaceId, customData, customdataChangeTicket));
        }

        public bool DeleteWorkspace(WorkspaceAddress workspaceAddress)
        {
            // The server's boolean answer is returned unchanged.
            return OnProject(workspaceAddress.Project, p => p.Channel.DeleteWorkspace(workspaceAddress.WorkspaceId));
        }

        public void UpdateWorkspaceRevision(WorkspaceAddress workspaceAddress, int revisionNumber)
        {
            OnProject(workspaceAddress.Project, p => p.Channel.UpdateWorkspaceRevision(workspaceAddress.WorkspaceId, revisionNumber));
        }

        #endregion

        #region Locks

        public bool TryAcquireProjectLock(WorkspaceAddress workspaceAddress)
        {
            // Returns the server's answer. False means the lock was not acquired and no exception
            // is raised for that case.
            return OnProject(workspaceAddress.Project, p => p.Channel.TryAcquireProjectLock(workspaceAddress.WorkspaceId));
        }

        public void ReleaseProjectLock(WorkspaceAddress workspaceAddress)
        {
            OnProject(workspaceAddress.Project, p => p.Channel.ReleaseProjectLock(workspaceAddress.WorkspaceId));
        }

        public LockResult TryAcquireObjectLocks(Guid[] guids, LockConditions conditions, WorkspaceAddress workspaceAddress)
        {
            // LockConditions is cast through int, so its members must have the same numeric values
            // as LockConditionsDo's.
            var result = OnProject(workspaceAddress.Project, p => p.Channel.TryLockObjects(guids, workspaceAddress.WorkspaceId, (LockConditionsDo)(int)conditions));
            // A null result stays null. A null LockInfos list becomes an empty array, and each
            // entry goes through the LockInfo overload of FromDo.
            return result == null ? null : new LockResult(result.Accuired, (result.LockInfos ?? Enumerable.Empty<LockInfoDo>()).Select(FromDo).ToArray());
        }

        public void ReleaseObjectLocks(Guid[] guids, WorkspaceAddress workspaceAddress)
        {
            OnProject(workspaceAddress.Project, p => p.Channel.ReleaseObjectLocks(guids, workspaceAddress.WorkspaceId));
        }

        public Guid[] GetLockedObjects(WorkspaceAddress workspaceAddress)
        {
            // An empty array stands in for a null answer, so callers can enumerate without a null
            // check.
            return OnProject(workspaceAddress.Project, p => p.Channel.GetLockedObjects(workspaceAddress.WorkspaceId)) ?? new Guid[0];
        }

        public LockInfo[] GetLockObjectInfos(Guid[] guids, WorkspaceAddress workspaceAddress)
        {
            var infos = OnProject(workspaceAddress.Project, p => p.Channel.GetLockObjectInfos(guids, workspaceAddress.WorkspaceId));
            return (infos ?? new LockInfoDo[0]).Select(FromDo).ToArray();
        }

        public ProjectState GetProjectState(ProjectAddress addr)
        {
            var state = OnProject(addr, p => p.Channel.GetProjectState());
            // The owner, last revision and UTC time are copied as the server reports them. A null
            // state stays null.
            return state == null ? null : new ProjectState(state.ProjectLockOwner, state.LastRevision, state.UtcDateTime);
        }

        public LockSyncResult SyncLockObjectInfos(long fromJournalPosition, WorkspaceAddress workspaceAddress)
        {
            // The facade takes the journal position first, but the server call takes the workspace
            // id first; the order here matches the channel's signature.
            var result = OnProject(workspaceAddress.Project, p => p.Channel.SyncLockObjectInfos(workspaceAddress.WorkspaceId, fromJournalPosition));
            // JournalPosition, Succeed and HasMore are copied unchanged. The caller is expected to
            // pass JournalPosition back as fromJournalPosition on its next call.
            return result == null ? null : new LockSyncResult((result.LockInfos ?? new LockInfoDo[0]).Select(FromDo).ToArray(), result.JournalPosition, result.Succeed, result.HasMore);
        }

        #endregion

        #region History and revisions

        public Guid[] GetChangedObjects(int revision, ProjectAddress addr)
        {
            // Asks for the history from revision to revision + 1, for example 5 to 6, and flattens
            // the object ids of every returned entry into one array.
            return GetHistory(addr, revision, revision + 1).SelectMany(x => x.Guids).ToArray();
        }

        [Obsolete("Use GetRevisionInfos() instead")]
        public int[] GetRevisions(ProjectAddress addr)
        {
            // The numbers inherit GetRevisionInfos' order, newest first.
            return GetRevisionInfos(addr).Select(x => x.Number).ToArray();
        }

        /// <summary>
        /// Newest first (the server lists them in no order): the administration takes the first
        /// as the last revision.
        /// </summary>
        public RevisionInfo[] GetRevisionInfos(ProjectAddress addr)
        {
            var infos = OnProject(addr, p => p.Channel.GetRevisionInfos());
            // Sorting is by Number, descending: revisions listed as 3, 7, 5 come back as 7, 5, 3.
            // A null list yields an empty array.
            return (infos ?? new RevisionInfoDo[0]).OrderByDescending(x => x.Number).Select(x => new RevisionInfo(x.Number, x.IsRetained)).ToArray();
        }

        public HistoryData[] GetHistory(ProjectAddress addr)
        {
            // Zero to int.MaxValue is the widest range of non-negative revision numbers, so the
            // whole history is requested.
            return GetHistory(addr, 0, int.MaxValue);
        }

        public HistoryData[] GetHistory(ProjectAddress addr, int fromRevision, int toRevision)
        {
            var history = OnProject(addr, p => p.Channel.GetHistory(fromRevision, toRevision));
            // Each history entry is copied field for field, Guids included. A null history becomes
            // an empty array.
            return (history ?? new HistoryDo[0]).Select(x => new HistoryData(x.Revision, x.WorkspaceId, x.CustomData, x.Guids)).ToArray();
        }

        /// <summary>
        /// A V14 server keeps only the ids of the objects a revision changed, which are recorded
        /// as edits; they come back as one page.
        /// </summary>
        public ChangeDataPage GetChangeData(ProjectAddress addr, int revision, long lastSyncPosition)
        {
            return OnProject(addr, p =>
            {
                // Without change data the history of the one revision stands in. lastSyncPosition
                // is ignored on this path.
                if (!p.Channel.HasChangeData)
                {
                    var changes = p.Channel.GetHistory(revision, revision + 1)
                        .SelectMany(x => x.Guids ?? new Guid[0])
                        .Select(x => new ChangeData(x, ChangeType.Edit, null, null))
                        .ToArray();
                    // HasMore is false and the position is 0, so a caller paging by HasMore stops
                    // after this single page.
                    return new ChangeDataPage(changes, false, 0);
                }

                // The position the caller last received is passed on, so the server can continue
                // from there.
                var page = p.Channel.GetChangeData(revision, lastSyncPosition);
                // ChangeType is cast through int, so the client enum must match the server's
                // numeric values. A null Changes list yields an empty page body.
                return new ChangeDataPage(
                    (page.Changes ?? Enumerable.Empty<ChangeDataDo>()).Select(x => new ChangeData(x.ObjectId, (ChangeType)(int)x.ChangeType, x.ObjectName, x.ObjectType)).ToArray(),
                    page.HasMore,
                    page.LastSyncPosition);
            });
        }

        public void RetainRevision(WorkspaceAddress addr, int revision)
        {
            OnProject(addr.Project, p => p.Channel.RetainRevision(addr.WorkspaceId, revision));
        }

        public void ReleaseRevision(WorkspaceAddress addr, int revision)
        {
            OnProject(addr.Project, p => p.Channel.ReleaseRevision(addr.WorkspaceId, revision));
        }

        public bool CanRetainOrReleaseRevision(ProjectAddress addr)
        {
            return OnProject(addr, p => p.Channel.CanRetainOrReleaseRevision);
        }

        public void AddRevisionNote(ProjectAddress addr, int revision, string createdBy, DateTime creationTime, string text)
        {
            // ToUniversalTime treats a DateTime of unspecified kind as local time, so callers
            // should pass local or UTC times.
            OnProject(addr, p => p.Channel.AddRevisionNote(revision, createdBy, creationTime.ToUniversalTime(), text));
        }

        public bool CanGetOrAddRevisionNotes(ProjectAddress addr)
        {
            return OnProject(addr, p => p.Channel.CanGetOrAddRevisionNotes);
        }

        public RevisionNotePage GetRevisionNotes(ProjectAddress addr, int revision, long currentSyncId)
        {
            var page = OnProject(addr, p => p.Channel.GetRevisionNotes(revision, currentSyncId));
            // HasMore and LastSyncPosition are copied so the caller can request the following page
            // with that position as currentSyncId.
            return new RevisionNotePage(
                (page.Notes ?? Enumerable.Empty<RevisionNoteDo>()).Select(x => new RevisionNote(x.Revision, x.CreatedBy, x.CreationDateUtc, x.Text)).ToArray(),
                page.HasMore,
                page.LastSyncPosition);
        }

        public bool DeleteRevisions(ProjectAddress addr, IEnumerable<int> revisonNumbers)
        {
            // The numbers are copied into an array before the server call, so a lazy sequence is
            // enumerated once, here, rather than inside the lambda.
            var numbers = revisonNumbers.ToArray();
            return OnProject(addr, p => p.Channel.DeleteRevisions(numbers));
        }

        public bool CanDeleteRevisions(ProjectAddress projectAddress)
        {
            return OnProject(projectAddress, p => p.Channel.CanDeleteRevisions);
        }

        #endregion

        #region Chat

        public int ChatPut(ChatMessage message, ProjectAddress addr)
        {
            // The message is copied field for field, Id included, before the call. The server's
            // int result is returned as is.
            var messageDo = new ChatMessageDo { FromUser = message.FromUser, ToUser = message.ToUser, Text = message.Text, Timestamp = message.Timestamp, Id = message.Id };
            return OnProject(addr, p => p.Channel.ChatPut(messageDo));
        }

        public ChatMessage[] ChatGet(int fromId, string user, ProjectAddress addr)
        {
            var messages = OnProject(addr, p => p.Channel.ChatGet(fromId, user));
            return (messages ?? Enumerable.Empty<ChatMessageDo>()).Select(x => new ChatMessage(x.FromUser, x.ToUser, x.Text, x.Timestamp, x.Id)).ToArray();
        }

        #endregion

        #region Project roles and alerts

        public string[] GetRoles(ProjectAddress addr)
        {
            // A null role list from the server becomes an empty array.
            return OnProject(addr, p => p.Security.Invoke(c => c.GetAllRoles())) ?? new string[0];
        }

        public string GetRoleForUser(string userName, ProjectAddress addr)
        {
            // Returns whatever role name the server reports, without substituting a value for
            // null.
            return OnProject(addr, p => p.Security.Invoke(c => c.GetRoleForUser(userName)));
        }

        public void AddUsersToRoles(string[] userNames, string roleName, ProjectAddress addr)
        {
            OnProject(addr, p => p.Security.Invoke(c => c.AddUsersToRoles(userNames, roleName)));
        }

        /// <summary>
        /// Takes every project role from each user; a user without a role is skipped.
        /// </summary>
        public void RemoveUsers(string[] userNames, ProjectAddress addr)
        {
            OnProject(addr, p =>
            {
                foreach (var userName in userNames)
                {
                    // RemoveFromAllRoles gets the user's current role and a callback. The callback
                    // removes the user from the given role and then asks the server again,
                    // returning the role the user holds afterwards.
                    RemoveFromAllRoles(userName, p.Security.Invoke(c => c.GetRoleForUser(userName)), (user, role) =>
                    {
                        p.Security.Invoke(c => c.RemoveUsersFromRoles(new[] { user }, role));
                        return p.Security.Invoke(c => c.GetRoleForUser(user));
                    });
                }
            });
        }

        public string[] GetUsersInRole(string roleName, ProjectAddress addr)
        {
            return OnProject(addr, p => p.Security.Invoke(c => c.GetUsersInRole(roleName))) ?? new string[0];
        }

        public IDictionary<string, string> GetAlerts(ProjectAddress addr)
        {
            // A null answer becomes a new, empty dictionary rather than a shared instance.
            return OnProject(addr, p => p.Channel.GetAlerts()) ?? new Dictionary<string, string>();
        }

        public bool AcknowledgeAlert(string alert, ProjectAddress addr)
        {
            return OnProject(addr, p => p.Channel.AcknowledgeAlert(alert));
        }

        public bool CanGetOrAcknowledgeAlerts(ProjectAddress addr)
        {
            return OnProject(addr, p => p.Channel.CanGetOrAcknowledgeAlerts);
        }

        #endregion

        #region Custom data

        public long AddCustomdata(ProjectAddress projectAddress, CustomdataInfo[] customdataDo)
        {
            // Every item is converted to a CustomdataDo before the single batch call. The server's
            // long result is returned unchanged.
            var items = customdataDo.Select(ToDo).ToArray();
            return OnProject(projectAddress, p => p.Channel.BatchAddCustomdata(items));
        }

        public long AddCustomdata(ProjectAddress projectAddress, CustomdataInfo customdataDo)
        {
            var item = ToDo(customdataDo);
            return OnProject(projectAddress, p => p.Channel.AddCustomdata(item));
        }

        public CustomdataInfo[] GetCustomdata(ProjectAddress projectAddress, Guid guid)
        {
            return (OnProject(projectAddress, p => p.Channel.GetCustomdata(guid)) ?? new CustomdataDo[0]).Select(FromDo).ToArray();
        }

        public CustomdataInfo[] GetCustomdata(ProjectAddress projectAddress, IReadOnlyCollection<Guid> guids)
        {
            // The collection is copied to an array because the subset call takes an array.
            var ids = guids.ToArray();
            return (OnProject(projectAddress, p => p.Channel.GetCustomdataSubset(ids)) ?? new CustomdataDo[0]).Select(FromDo).ToArray();
        }

        public CustomdataSyncResult GetNextCustomdata(ProjectAddress projectAddress, long currentId)
        {
            var page = OnProject(projectAddress, p => p.Channel.GetNextCustomdataPage(currentId));
            // Succeeded, HasMore and LastSyncPosition are copied unchanged. A null Records list
            // becomes an empty array.
            return new CustomdataSyncResult((page.Records ?? Enumerable.Empty<CustomdataDo>()).Select(FromDo).ToArray(), page.Succeeded, page.HasMore, page.LastSyncPosition);
        }

        public void RemoveCustomdata(ProjectAddress projectAddress, Guid guid)
        {
            OnProject(projectAddress, p => p.Channel.RemoveCustomdata(guid));
        }

        public void RemoveCustomdata(ProjectAddress projectAddress, CustomdataInfo[] customdataInfos)
        {
            // The records are converted before the call and removed in one batch request.
            var items = customdataInfos.Select(ToDo).ToArray();
            OnProject(projectAddress, p => p.Channel.BatchRemoveCustomdata(items));
        }

        #endregion

        #region Conversions

        private static WorkspaceInitDataDo ToDo(WorkspaceInitData data)
        {
            // A null argument maps to null. Otherwise only the computer name and local directory
            // path are carried over.
            return data == null ? null : new WorkspaceInitDataDo { ComputerName = data.ComputerName, LocalDirectoryPath = data.LocalDirectoryPath };
        }

        private static WorkspaceData FromDo(ProjectAddress project, WorkspaceDataDoV15 data)
        {
            // Returning null here lets both GetWorkspaceData and the list mapping pass a missing
            // workspace through as null.
            if (data == null)
            {
                return null;
            }
            var initData = data.InitData == null ? null : new WorkspaceInitData(data.InitData.ComputerName, data.InitData.LocalDirectoryPath);
            // The workspace id is joined with the caller's project to form the address. Both
            // revisions and the custom data ticket are kept for later calls such as
            // UpdateWorkspaceCustomData.
            return new WorkspaceData(new WorkspaceAddress(data.WorkspaceId, project), initData, data.CustomData, data.Revision, data.PreviousRevision, data.CustomdataChangeTicket);
        }

#pragma warning disable 618 // The holder flags are passed on as the server computed them.
        private static LockInfo FromDo(LockInfoDo info)
        {
            // Used as a method group in Select, so every element it receives must be non-null.
            return new LockInfo(info.Guid, info.Revision, info.Workspaces, info.IsHeldByThis, info.IsHeldByOthers, info.IsUpToDate);
        }
#pragma warning restore 618

        private static CustomdataDo ToDo(CustomdataInfo info)
        {
            // Id, Guid and Customdata are the only fields carried in either direction, so the two
            // CustomdataDo mappings mirror each other.
            return new CustomdataDo { Id = info.Id, Guid = info.Guid, Customdata = info.Customdata };
        }

        private static CustomdataInfo FromDo(CustomdataDo item)
        {
            return new CustomdataInfo(item.Id, item.Guid, item.Customdata);
        }

        #endregion
    }
}

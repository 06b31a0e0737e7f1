using System;
using System.Collections.Generic;
using System.Linq;

namespace Siemens.Automation.Multiuser.Communication
{
    /// <summary>
    /// Describes the server (its two description texts).
    /// </summary>
    public sealed class ServerInfo
    {
        public ServerInfo(string description, string shortDescription)
        {
            Description = description;
            ShortDescription = shortDescription;
        }

        public string Description { get; }

        public string ShortDescription { get; }
    }

    /// <summary>
    /// Where a workspace lives on the client: the computer and the local folder.
    /// </summary>
    public sealed class WorkspaceInitData
    {
        public WorkspaceInitData(string computerName, string localDirectoryPath)
        {
            ComputerName = computerName;
            LocalDirectoryPath = localDirectoryPath;
        }

        public string ComputerName { get; }

        public string LocalDirectoryPath { get; }
    }

    /// <summary>
    /// A workspace as the project server keeps it.
    /// </summary>
    public sealed class WorkspaceData
    {
        public WorkspaceData(WorkspaceAddress address, WorkspaceInitData initData, string customData, int revision, int previousRevision, Guid customdataChangeTicket)
        {
            Address = address;
            InitData = initData;
            CustomData = customData;
            Revision = revision;
            PreviousRevision = previousRevision;
            CustomdataChangeTicket = customdataChangeTicket;
        }

        public WorkspaceAddress Address { get; }

        public WorkspaceInitData InitData { get; }

        public string CustomData { get; }

        public int Revision { get; }

        public int PreviousRevision { get; }

        /// <summary>
        /// The ticket to hand to UpdateWorkspaceCustomData; a server of contract V14 has none
        /// (Guid.Empty).
        /// </summary>
        public Guid CustomdataChangeTicket { get; }
    }

    /// <summary>
    /// One revision of the project history: who made it (workspace), its JSON comment and the
    /// objects it changed.
    /// </summary>
    public sealed class HistoryData
    {
        public HistoryData(int revision, int workspaceId, string customData, Guid[] guids)
        {
            Revision = revision;
            WorkspaceId = workspaceId;
            CustomData = customData;
            Guids = guids ?? new Guid[0];
        }

        public int Revision { get; }

        public int WorkspaceId { get; }

        public string CustomData { get; }

        public Guid[] Guids { get; }
    }

    /// <summary>
    /// How an object changed in a revision; the values are those of the server's ChangeType.
    /// </summary>
    public enum ChangeType
    {
        Unknown = 0,
        User = 1,
        Create = 2,
        Delete = 3,
        Edit = 4
    }

    /// <summary>
    /// One changed object of a revision.
    /// </summary>
    public sealed class ChangeData
    {
        public ChangeData(Guid objectId, ChangeType changeType, string objectName, string objectType)
        {
            ObjectId = objectId;
            ChangeType = changeType;
            ObjectName = objectName;
            ObjectType = objectType;
        }

        public Guid ObjectId { get; }

        public ChangeType ChangeType { get; }

        public string ObjectName { get; }

        public string ObjectType { get; }
    }

    /// <summary>
    /// One page of the change data of a revision. The next page is asked for with
    /// LastSyncPosition while HasMore is set.
    /// </summary>
    public sealed class ChangeDataPage
    {
        public ChangeDataPage(ChangeData[] changes, bool hasMore, long lastSyncPosition)
        {
            Changes = changes ?? new ChangeData[0];
            HasMore = hasMore;
            LastSyncPosition = lastSyncPosition;
        }

        public ChangeData[] Changes { get; }

        public bool HasMore { get; }

        public long LastSyncPosition { get; }
    }

    /// <summary>
    /// The state of a project: the workspace holding the project lock (-1 when none), the last
    /// revision and the server's time.
    /// </summary>
    public sealed class ProjectState
    {
        public ProjectState(int projectLockOwner, int lastRevision, DateTime utcDateTime)
        {
            ProjectLockOwner = projectLockOwner;
            LastRevision = lastRevision;
            UtcDateTime = utcDateTime;
        }

        public int ProjectLockOwner { get; }

        public int LastRevision { get; }

        public DateTime UtcDateTime { get; }
    }

    /// <summary>
    /// A revision the server holds and whether it is kept from clean-up.
    /// </summary>
    public sealed class RevisionInfo
    {
        public RevisionInfo(int number, bool isRetained)
        {
            Number = number;
            IsRetained = isRetained;
        }

        public int Number { get; }

        public bool IsRetained { get; }
    }

    /// <summary>
    /// A note written on a revision.
    /// </summary>
    public sealed class RevisionNote
    {
        public RevisionNote(int revision, string createdBy, DateTime creationDateUtc, string text)
        {
            Revision = revision;
            CreatedBy = createdBy;
            CreationDateUtc = creationDateUtc;
            Text = text;
        }

        public int Revision { get; }

        public string CreatedBy { get; }

        public DateTime CreationDateUtc { get; }

        public string Text { get; }
    }

    /// <summary>
    /// One page of the notes of a revision, paged like <see cref="ChangeDataPage"/>.
    /// </summary>
    public sealed class RevisionNotePage
    {
        public RevisionNotePage(RevisionNote[] notes, bool hasMore, long lastSyncPosition)
        {
            Notes = notes ?? new RevisionNote[0];
            HasMore = hasMore;
            LastSyncPosition = lastSyncPosition;
        }

        public RevisionNote[] Notes { get; }

        public bool HasMore { get; }

        public long LastSyncPosition { get; }
    }

    /// <summary>
    /// A message of the project chat. Id and Timestamp are given by the server.
    /// </summary>
    public sealed class ChatMessage
    {
        public ChatMessage(string fromUser, string toUser, string text)
        {
            FromUser = fromUser;
            ToUser = toUser;
            Text = text;
        }

        public ChatMessage(string fromUser, string toUser, string text, DateTime timestamp, int id)
            : this(fromUser, toUser, text)
        {
            Timestamp = timestamp;
            Id = id;
        }

        public string FromUser { get; }

        public string ToUser { get; }

        public string Text { get; }

        public DateTime Timestamp { get; }

        public int Id { get; }
    }

    /// <summary>
    /// The conditions an object lock request is checked against.
    /// </summary>
    [Flags]
    public enum LockConditions
    {
        None = 0,
        NotHeldByOther = 1,
        WorkspaceUpToDate = 2
    }

    /// <summary>
    /// The lock state of one object: its revision, the workspaces holding it (one bit per workspace
    /// id) and what that means for the asking workspace.
    /// </summary>
    public sealed class LockInfo
    {
        public LockInfo(Guid guid, int revision, long workspaces, bool isHeldByThis, bool isHeldByOthers, bool isUpToDate)
        {
            Guid = guid;
            Revision = revision;
            Workspaces = workspaces;
            IsHeldByThis = isHeldByThis;
            IsHeldByOthers = isHeldByOthers;
            IsUpToDate = isUpToDate;
        }

        public Guid Guid { get; }

        public int Revision { get; }

        public long Workspaces { get; }

        public bool IsHeldByThis { get; }

        public bool IsHeldByOthers { get; }

        public bool IsUpToDate { get; }
    }

    /// <summary>
    /// The answer to an object lock request: whether all locks were taken, and the lock state of
    /// the objects asked for.
    /// </summary>
    public sealed class LockResult
    {
        public LockResult(bool acquired, LockInfo[] lockInfos)
        {
            Acquired = acquired;
            LockInfos = lockInfos ?? new LockInfo[0];
        }

        public bool Acquired { get; }

        public LockInfo[] LockInfos { get; }
    }

    /// <summary>
    /// The lock changes since a journal position.
    /// </summary>
    public sealed class LockSyncResult
    {
        public LockSyncResult(LockInfo[] lockInfos, long journalPosition, bool succeed, bool hasMore)
        {
            LockInfos = lockInfos ?? new LockInfo[0];
            JournalPosition = journalPosition;
            Succeed = succeed;
            HasMore = hasMore;
        }

        public LockInfo[] LockInfos { get; }

        public long JournalPosition { get; }

        public bool Succeed { get; }

        public bool HasMore { get; }
    }

    /// <summary>
    /// One item of the project's custom data container: a text stored under an object id. Id is
    /// given by the server.
    /// </summary>
    public sealed class CustomdataInfo
    {
        public CustomdataInfo(Guid guid, string customdata)
            : this(0, guid, customdata)
        {
        }

        public CustomdataInfo(long id, Guid guid, string customdata)
        {
            Id = id;
            Guid = guid;
            Customdata = customdata;
        }

        public long Id { get; }

        public Guid Guid { get; }

        public string Customdata { get; }
    }

    /// <summary>
    /// The custom data added after a known id, page by page.
    /// </summary>
    public sealed class CustomdataSyncResult
    {
        public CustomdataSyncResult(CustomdataInfo[] records, bool succeeded, bool hasMore, long lastSyncPosition)
        {
            Records = records ?? new CustomdataInfo[0];
            Succeeded = succeeded;
            HasMore = hasMore;
            LastSyncPosition = lastSyncPosition;
        }

        public CustomdataInfo[] Records { get; }

        public bool Succeeded { get; }

        public bool HasMore { get; }

        public long LastSyncPosition { get; }
    }
}

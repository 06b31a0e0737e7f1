/*
 * Wraps another ICommunicationFacade so that calls aimed at the same server run one at a time,
 * while calls to different servers may overlap. Each method reduces its server, project or
 * workspace address to the owning ServerAddress, takes that server's monitor from a shared
 * dictionary and forwards the call unchanged to the inner facade. Results come back and exceptions
 * propagate as they are, and the lock is released either way. Five server-level queries also
 * report to the call tracker around the locked call. The dictionary of lock objects is the only
 * state shared between calls; within this class it gains one entry per distinct server and loses
 * none.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Siemens.Automation.Multiuser.Communication;

namespace Siemens.Automation.Multiuser.Administration.UI.ViewModel
{
  public class SynchronizedCommunicationFacade : ICommunicationFacade
  {
    /// <summary>
    /// Receives every call once the server's monitor is held; this class adds nothing beyond
    /// locking and, for some calls, tracking.
    /// </summary>
    private readonly ICommunicationFacade m_InnerFacade;
    /// <summary>
    /// Used only by CallFacadeWithLockAndCallTracking, so calls that go through plain lock blocks
    /// are never reported to it.
    /// </summary>
    private readonly IServerCallTracker m_ServerCallTracker;
    /// <summary>
    /// One monitor object per server. Project and workspace addresses are reduced to their server
    /// before lookup, so every call touching one server shares a single monitor. Two addresses
    /// share an entry only when the dictionary treats them as equal keys.
    /// </summary>
    private readonly ConcurrentDictionary<ServerAddress, object> m_Locks = new ConcurrentDictionary<ServerAddress, object>();

    /// <summary>
    /// Both collaborators are stored as given; the lock dictionary starts empty and fills as
    /// servers are first used.
    /// </summary>
    public SynchronizedCommunicationFacade(ICommunicationFacade innerFacade, IServerCallTracker serverCallTracker)
    {
      m_InnerFacade = innerFacade;
      m_ServerCallTracker = serverCallTracker;
    }

    /// <summary>
    /// Locks on the server directly but, unlike GetServerInfo, is not reported to the call tracker.
    /// </summary>
    public void Ping(ServerAddress addr)
    {
      lock (GetLockObject(addr))
      {
        m_InnerFacade.Ping(addr);
      }
    }

    public bool IsLicenseRequired(ServerAddress addr)
    {
      lock (GetLockObject(addr))
      {
        return m_InnerFacade.IsLicenseRequired(addr);
      }
    }

    /// <summary>
    /// The method group binds to the inner GetServerInfo(ServerAddress), which the helper invokes
    /// once inside the lock, with tracking around it.
    /// </summary>
    public ServerInfo GetServerInfo(ServerAddress addr)
    {
      return CallFacadeWithLockAndCallTracking(m_InnerFacade.GetServerInfo, addr);
    }

    public string[] GetProjects(ServerAddress addr)
    {
      return CallFacadeWithLockAndCallTracking(m_InnerFacade.GetProjects, addr);
    }

    public string[] GetProjectInfos(ServerAddress serverAddress)
    {
      return CallFacadeWithLockAndCallTracking(m_InnerFacade.GetProjectInfos, serverAddress);
    }

    /// <summary>
    /// A project address takes its server's monitor, so this waits behind any running call to any
    /// project or workspace on the same server.
    /// </summary>
    public string GetProjectInfo(ProjectAddress projectAddress)
    {
      lock (GetLockObject(projectAddress))
      {
        return m_InnerFacade.GetProjectInfo(projectAddress);
      }
    }

    /// <summary>
    /// Explicit interface implementation: callable only through an ICommunicationFacade reference,
    /// not through a variable typed as this class.
    /// </summary>
    void ICommunicationFacade.UpdateProjectInfo(ProjectAddress projectAddress, string commentData)
    {
      lock (GetLockObject(projectAddress))
      {
        m_InnerFacade.UpdateProjectInfo(projectAddress, commentData);
      }
    }

    /// <summary>
    /// Locks by the target server, so two concurrent creations on one server reach the inner facade
    /// one after the other.
    /// </summary>
    public ProjectAddress CreateProject(ServerAddress serverAddress, string name)
    {
      lock (GetLockObject(serverAddress))
      {
        return m_InnerFacade.CreateProject(serverAddress, name);
      }
    }

    public bool DeleteProject(ProjectAddress project)
    {
      lock (GetLockObject(project))
      {
        return m_InnerFacade.DeleteProject(project);
      }
    }

    public void MoveWorkspace(WorkspaceAddress workspaceAddress, WorkspaceInitData workspaceInitData)
    {
      lock (GetLockObject(workspaceAddress))
      {
        m_InnerFacade.MoveWorkspace(workspaceAddress, workspaceInitData);
      }
    }

    public WorkspaceAddress CreateWorkspace(ProjectAddress project, WorkspaceInitData workspaceInitData)
    {
      lock (GetLockObject(project))
      {
        return m_InnerFacade.CreateWorkspace(project, workspaceInitData);
      }
    }

    public WorkspaceData GetWorkspaceData(WorkspaceAddress workspaceAddress)
    {
      lock (GetLockObject(workspaceAddress))
      {
        return m_InnerFacade.GetWorkspaceData(workspaceAddress);
      }
    }

    public WorkspaceData[] GetProjectWorkspaceData(ProjectAddress projectAddress)
    {
      lock (GetLockObject(projectAddress))
      {
        return m_InnerFacade.GetProjectWorkspaceData(projectAddress);
      }
    }

    public void UpdateWorkspaceCustomData(WorkspaceAddress workspaceAddress, string customData, Guid customdataChangeTicket)
    {
      lock (GetLockObject(workspaceAddress))
      {
        m_InnerFacade.UpdateWorkspaceCustomData(workspaceAddress, customData, customdataChangeTicket);
      }
    }

    public bool DeleteWorkspace(WorkspaceAddress workspaceAddress)
    {
      lock (GetLockObject(workspaceAddress))
      {
        return m_InnerFacade.DeleteWorkspace(workspaceAddress);
      }
    }

    /// <summary>
    /// The server monitor is held for the whole download, so every other call to that server,
    /// including quick ones such as Ping, blocks until it returns. The token goes only to the inner
    /// call; a thread still waiting for the lock cannot be cancelled by it.
    /// </summary>
    public int Download(WorkspaceAddress workspaceAddress, DirectoryInfo localDirectory, CancellationToken cancellationToken, IProgress<string> progress)
    {
      lock (GetLockObject(workspaceAddress))
      {
        return m_InnerFacade.Download(workspaceAddress, localDirectory, cancellationToken, progress);
      }
    }

    public int DownloadRevision(WorkspaceAddress workspaceAddress, DirectoryInfo localDirectory, int revision, CancellationToken cancellationToken, IProgress<string> progress)
    {
      lock (GetLockObject(workspaceAddress))
      {
        return m_InnerFacade.DownloadRevision(workspaceAddress, localDirectory, revision, cancellationToken, progress);
      }
    }

    public void ExportProject(ProjectAddress projectAddress, DirectoryInfo localDirectory, CancellationToken cancellationToken, IProgress<string> progress)
    {
      lock (GetLockObject(projectAddress))
      {
        m_InnerFacade.ExportProject(projectAddress, localDirectory, cancellationToken, progress);
      }
    }

    public void ExportSessions(ProjectAddress projectAddress, string targetLocalPath, int? sessionId = null)
    {
      lock (GetLockObject(projectAddress))
      {
        m_InnerFacade.ExportSessions(projectAddress, targetLocalPath, sessionId);
      }
    }

    public int ImportSessions(ProjectAddress projectAddress, string sourceDirectoryPath, string alias)
    {
      lock (GetLockObject(projectAddress))
      {
        return m_InnerFacade.ImportSessions(projectAddress, sourceDirectoryPath, alias);
      }
    }

    /// <summary>
    /// Same locking as Download: the entire upload runs under the server monitor, blocking other
    /// calls to that server until it returns.
    /// </summary>
    public int Upload(WorkspaceAddress workspaceAddress, DirectoryInfo localDirectory, ChangeData[] changes, string commentJson, CancellationToken cancellationToken, IProgress<string> progress)
    {
      lock (GetLockObject(workspaceAddress))
      {
        return m_InnerFacade.Upload(workspaceAddress, localDirectory, changes, commentJson, cancellationToken, progress);
      }
    }

    public void ImportProject(ProjectAddress projectAddress, string localDirectoryPath, string commentJson, CancellationToken cancellationToken, IProgress<string> progress)
    {
      lock (GetLockObject(projectAddress))
      {
        m_InnerFacade.ImportProject(projectAddress, localDirectoryPath, commentJson, cancellationToken, progress);
      }
    }

    /// <summary>
    /// Forwards to the inner Guid[] overload under the same server lock as the ChangeData[]
    /// overload; the attribute only warns callers and does not change behavior.
    /// </summary>
    [Obsolete("Use the Upload() overload that accepts an array of ChangeData objects instead")]
    public int Upload(WorkspaceAddress workspaceAddress, DirectoryInfo localDirectory, Guid[] modifiedGuids, string commentJson, CancellationToken cancellationToken, IProgress<string> progress)
    {
      lock (GetLockObject(workspaceAddress))
      {
        return m_InnerFacade.Upload(workspaceAddress, localDirectory, modifiedGuids, commentJson, cancellationToken, progress);
      }
    }

    /// <summary>
    /// The monitor taken here only orders this request against other calls to the server; whatever
    /// the inner facade acquires is separate from this monitor, which is released on leaving the
    /// block.
    /// </summary>
    public bool TryAcquireProjectLock(WorkspaceAddress workspaceAddress)
    {
      lock (GetLockObject(workspaceAddress))
      {
        return m_InnerFacade.TryAcquireProjectLock(workspaceAddress);
      }
    }

    public void ReleaseProjectLock(WorkspaceAddress workspaceAddress)
    {
      lock (GetLockObject(workspaceAddress))
      {
        m_InnerFacade.ReleaseProjectLock(workspaceAddress);
      }
    }

    /// <summary>
    /// Object locks are requested per workspace, but the monitor is still the server's, so requests
    /// from different workspaces or projects on one server are serialized.
    /// </summary>
    public LockResult TryAcquireObjectLocks(Guid[] guids, LockConditions conditions, WorkspaceAddress workspaceAddress)
    {
      lock (GetLockObject(workspaceAddress))
      {
        return m_InnerFacade.TryAcquireObjectLocks(guids, conditions, workspaceAddress);
      }
    }

    public void ReleaseObjectLocks(Guid[] guids, WorkspaceAddress workspaceAddress)
    {
      lock (GetLockObject(workspaceAddress))
      {
        m_InnerFacade.ReleaseObjectLocks(guids, workspaceAddress);
      }
    }

    public Guid[] GetLockedObjects(WorkspaceAddress workspaceAddress)
    {
      lock (GetLockObject(workspaceAddress))
      {
        return m_InnerFacade.GetLockedObjects(workspaceAddress);
      }
    }

    public LockInfo[] GetLockObjectInfos(Guid[] guids, WorkspaceAddress workspaceAddress)
    {
      lock (GetLockObject(workspaceAddress))
      {
        return m_InnerFacade.GetLockObjectInfos(guids, workspaceAddress);
      }
    }

    public ProjectState GetProjectState(ProjectAddress addr)
    {
      lock (GetLockObject(addr))
      {
        return m_InnerFacade.GetProjectState(addr);
      }
    }

    /// <summary>
    /// The journal position is passed through unchanged; this wrapper keeps no sync position of its
    /// own between calls.
    /// </summary>
    public LockSyncResult SyncLockObjectInfos(long fromJournalPosition, WorkspaceAddress workspaceAddress)
    {
      lock (GetLockObject(workspaceAddress))
      {
        return m_InnerFacade.SyncLockObjectInfos(fromJournalPosition, workspaceAddress);
      }
    }

    public Guid[] GetChangedObjects(int revision, ProjectAddress addr)
    {
      lock (GetLockObject(addr))
      {
        return m_InnerFacade.GetChangedObjects(revision, addr);
      }
    }

    [Obsolete("Use GetRevisionInfos() instead")]
    public int[] GetRevisions(ProjectAddress addr)
    {
      lock (GetLockObject(addr))
      {
        return m_InnerFacade.GetRevisions(addr);
      }
    }

    public RevisionInfo[] GetRevisionInfos(ProjectAddress addr)
    {
      lock (GetLockObject(addr))
      {
        return m_InnerFacade.GetRevisionInfos(addr);
      }
    }

    public int ChatPut(ChatMessage message, ProjectAddress addr)
    {
      lock (GetLockObject(addr))
      {
        return m_InnerFacade.ChatPut(message, addr);
      }
    }

    public ChatMessage[] ChatGet(int fromId, string user, ProjectAddress addr)
    {
      lock (GetLockObject(addr))
      {
        return m_InnerFacade.ChatGet(fromId, user, addr);
      }
    }

    /// <summary>
    /// Overloaded by address type. The method group here binds to the ServerAddress overload, so
    /// this call is tracked, whereas GetRoles(ProjectAddress) below only locks.
    /// </summary>
    public string[] GetRoles(ServerAddress addr)
    {
      return CallFacadeWithLockAndCallTracking(m_InnerFacade.GetRoles, addr);
    }

    public string[] GetRoles(ProjectAddress addr)
    {
      lock (GetLockObject(addr))
      {
        return m_InnerFacade.GetRoles(addr);
      }
    }

    public string GetRoleForUser(string userName, ServerAddress addr)
    {
      lock (GetLockObject(addr))
      {
        return m_InnerFacade.GetRoleForUser(userName, addr);
      }
    }

    public void AddUsersToRoles(string[] userNames, string roleName, ServerAddress addr)
    {
      lock (GetLockObject(addr))
      {
        m_InnerFacade.AddUsersToRoles(userNames, roleName, addr);
      }
    }

    public void RemoveUsers(string[] userNames, ServerAddress addr)
    {
      lock (GetLockObject(addr))
      {
        m_InnerFacade.RemoveUsers(userNames, addr);
      }
    }

    public string[] GetUsersInRole(string roleName, ServerAddress addr)
    {
      lock (GetLockObject(addr))
      {
        return m_InnerFacade.GetUsersInRole(roleName, addr);
      }
    }

    public string GetRoleForUser(string userName, ProjectAddress addr)
    {
      lock (GetLockObject(addr))
      {
        return m_InnerFacade.GetRoleForUser(userName, addr);
      }
    }

    public void AddUsersToRoles(string[] userNames, string roleName, ProjectAddress addr)
    {
      lock (GetLockObject(addr))
      {
        m_InnerFacade.AddUsersToRoles(userNames, roleName, addr);
      }
    }

    public void RemoveUsers(string[] userNames, ProjectAddress addr)
    {
      lock (GetLockObject(addr))
      {
        m_InnerFacade.RemoveUsers(userNames, addr);
      }
    }

    public string[] GetUsersInRole(string roleName, ProjectAddress addr)
    {
      lock (GetLockObject(addr))
      {
        return m_InnerFacade.GetUsersInRole(roleName, addr);
      }
    }

    public void UpdateWorkspaceRevision(WorkspaceAddress workspaceAddress, int revisionNumber)
    {
      lock (GetLockObject(workspaceAddress))
      {
        m_InnerFacade.UpdateWorkspaceRevision(workspaceAddress, revisionNumber);
      }
    }

    public HistoryData[] GetHistory(ProjectAddress addr)
    {
      lock (GetLockObject(addr))
      {
        return m_InnerFacade.GetHistory(addr);
      }
    }

    public HistoryData[] GetHistory(ProjectAddress addr, int fromRevision, int toRevision)
    {
      lock (GetLockObject(addr))
      {
        return m_InnerFacade.GetHistory(addr, fromRevision, toRevision);
      }
    }

    public ChangeDataPage GetChangeData(ProjectAddress addr, int revision, long lastSyncPosition)
    {
      lock (GetLockObject(addr))
      {
        return m_InnerFacade.GetChangeData(addr, revision, lastSyncPosition);
      }
    }

    /// <summary>
    /// Server-level alerts are tracked; the project-level GetAlerts and both AcknowledgeAlert
    /// overloads only lock.
    /// </summary>
    public IDictionary<string, string> GetAlerts(ServerAddress addr)
    {
      return CallFacadeWithLockAndCallTracking(m_InnerFacade.GetAlerts, addr);
    }

    public bool AcknowledgeAlert(string alert, ServerAddress addr)
    {
      lock (GetLockObject(addr))
      {
        return m_InnerFacade.AcknowledgeAlert(alert, addr);
      }
    }

    public IDictionary<string, string> GetAlerts(ProjectAddress addr)
    {
      lock (GetLockObject(addr))
      {
        return m_InnerFacade.GetAlerts(addr);
      }
    }

    public bool AcknowledgeAlert(string alert, ProjectAddress addr)
    {
      lock (GetLockObject(addr))
      {
        return m_InnerFacade.AcknowledgeAlert(alert, addr);
      }
    }

    public bool CanGetOrAcknowledgeAlerts(ProjectAddress addr)
    {
      lock (GetLockObject(addr))
      {
        return m_InnerFacade.CanGetOrAcknowledgeAlerts(addr);
      }
    }

    /// <summary>
    /// Takes a project name rather than a ProjectAddress, so it locks on the server passed in.
    /// </summary>
    public void ConvertProject(string projectName, int targetVersion, ServerAddress addr)
    {
      lock (GetLockObject(addr))
      {
        m_InnerFacade.ConvertProject(projectName, targetVersion, addr);
      }
    }

    public long AddCustomdata(ProjectAddress projectAddress, CustomdataInfo[] customdataDo)
    {
      lock (GetLockObject(projectAddress))
      {
        return m_InnerFacade.AddCustomdata(projectAddress, customdataDo);
      }
    }

    public long AddCustomdata(ProjectAddress projectAddress, CustomdataInfo customdataDo)
    {
      lock (GetLockObject(projectAddress))
      {
        return m_InnerFacade.AddCustomdata(projectAddress, customdataDo);
      }
    }

    public CustomdataInfo[] GetCustomdata(ProjectAddress projectAddress, Guid guid)
    {
      lock (GetLockObject(projectAddress))
      {
        return m_InnerFacade.GetCustomdata(projectAddress, guid);
      }
    }

    public CustomdataInfo[] GetCustomdata(ProjectAddress projectAddress, IReadOnlyCollection<Guid> guids)
    {
      lock (GetLockObject(projectAddress))
      {
        return m_InnerFacade.GetCustomdata(projectAddress, guids);
      }
    }

    public CustomdataSyncResult GetNextCustomdata(ProjectAddress projectAddress, long currentId)
    {
      lock (GetLockObject(projectAddress))
      {
        return m_InnerFacade.GetNextCustomdata(projectAddress, currentId);
      }
    }

    public void RemoveCustomdata(ProjectAddress projectAddress, Guid guid)
    {
      lock (GetLockObject(projectAddress))
      {
        m_InnerFacade.RemoveCustomdata(projectAddress, guid);
      }
    }

    public void RemoveCustomdata(ProjectAddress projectAddress, CustomdataInfo[] customdataInfos)
    {
      lock (GetLockObject(projectAddress))
      {
        m_InnerFacade.RemoveCustomdata(projectAddress, customdataInfos);
      }
    }

    /// <summary>
    /// A workspace call is locked by the server two steps up the address chain: workspace, then
    /// project, then server.
    /// </summary>
    public void RetainRevision(WorkspaceAddress addr, int revision)
    {
      lock (GetLockObject(addr))
      {
        m_InnerFacade.RetainRevision(addr, revision);
      }
    }

    public void ReleaseRevision(WorkspaceAddress addr, int revision)
    {
      lock (GetLockObject(addr))
      {
        m_InnerFacade.ReleaseRevision(addr, revision);
      }
    }

    public bool CanRetainOrReleaseRevision(ProjectAddress addr)
    {
      lock (GetLockObject(addr))
      {
        return m_InnerFacade.CanRetainOrReleaseRevision(addr);
      }
    }

    public void AddRevisionNote(ProjectAddress addr, int revision, string createdBy, DateTime creationTime, string text)
    {
      lock (GetLockObject(addr))
      {
        m_InnerFacade.AddRevisionNote(addr, revision, createdBy, creationTime, text);
      }
    }

    public bool CanGetOrAddRevisionNotes(ProjectAddress addr)
    {
      lock (GetLockObject(addr))
      {
        return m_InnerFacade.CanGetOrAddRevisionNotes(addr);
      }
    }

    public RevisionNotePage GetRevisionNotes(ProjectAddress addr, int revision, long currentSyncId)
    {
      lock (GetLockObject(addr))
      {
        return m_InnerFacade.GetRevisionNotes(addr, revision, currentSyncId);
      }
    }

    /// <summary>
    /// The sequence is passed on without being materialized, so any enumeration of it by the inner
    /// facade happens while the server lock is held.
    /// </summary>
    public bool DeleteRevisions(ProjectAddress addr, IEnumerable<int> revisonNumbers)
    {
      lock (GetLockObject(addr))
      {
        return m_InnerFacade.DeleteRevisions(addr, revisonNumbers);
      }
    }

    public bool CanDeleteRevisions(ProjectAddress projectAddress)
    {
      lock (GetLockObject(projectAddress))
      {
        return m_InnerFacade.CanDeleteRevisions(projectAddress);
      }
    }

    /// <summary>
    /// Shared path for the five tracked server queries. Example: two threads call GetProjects on
    /// server A at once. Both call Increment first, and one then waits on the monitor. Each call's
    /// Decrement runs in finally after its own inner call returns or throws.
    /// </summary>
    private T CallFacadeWithLockAndCallTracking<T>(System.Func<ServerAddress, T> facadeCall, ServerAddress address)
    {
      // Called before the lock is requested, so a call that is only waiting for the monitor has
      // already been reported.
      m_ServerCallTracker.Increment(address);

      lock (GetLockObject(address))
      {
        try
        {
          return facadeCall(address);
        }
        finally
        {
          // Runs while the monitor is still held, just before the lock block releases it.
          m_ServerCallTracker.Decrement(address);
        }
      }
    }

    /// <summary>
    /// A workspace maps to its project's server, so workspace calls share one monitor with project
    /// and server calls for that server.
    /// </summary>
    private object GetLockObject(WorkspaceAddress addr)
    {
      return GetLockObject(addr.Project.ServerAddress);
    }

    /// <summary>
    /// Reduces a project to its server for the same reason.
    /// </summary>
    private object GetLockObject(ProjectAddress addr)
    {
      return GetLockObject(addr.ServerAddress);
    }

    /// <summary>
    /// When threads race on a new server, GetOrAdd may run the factory more than once, but every
    /// caller receives the single instance stored in the dictionary and so locks the same object.
    /// Monitors are reentrant, so a thread already holding this lock can take it again.
    /// </summary>
    private object GetLockObject(ServerAddress addr)
    {
      return m_Locks.GetOrAdd(addr, _ => new object());
    }
  }
}

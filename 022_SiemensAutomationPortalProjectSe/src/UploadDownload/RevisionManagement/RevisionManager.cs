/*
 * Manages numbered project revision folders under one directory, together with the inboxes that
 * uploads write into. A plain number names a revision, "N.v" a prepared inbox from revision N,
 * "_N.v" an inbox still being built and "#N.v" an inbox handed to an upload; "N.retain" files
 * protect revisions. An upload claims an inbox with GetRevisionUploadPath, and EndUpload renames
 * it to N+1. EndUpload also starts a background task that prepares the next inbox and then deletes
 * crashed and surplus folders. Lookups treat the first plain number in the folder listing as the
 * last revision, so the listing order decides which revision is newest.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using log4net;
using Ninject;
using Siemens.Automation.Multiuser.Server.Common.Logging;
using Siemens.Automation.Portal.Project.Server.Configuration;
using Siemens.Automation.Portal.Project.Server.PerformanceMonitoring;

namespace Siemens.Automation.Portal.Project.Server.UploadDownload.RevisionManagement;

internal class RevisionManager : IRevisionManager, IInitializable
{
    /// <summary>
    /// Performs every folder and retention-file operation; this class builds the names and paths
    /// and decides what to call.
    /// </summary>
    internal readonly IRevisionAccess RevisionAccess;
    private readonly string m_Path;
    [Inject]
    public ILog Log
    {
        get;
        set;
    } = NullLog.Instance;
    /// <summary>
    /// These prefixes and the delimiter form the names "#N.v", "_N.v" and "N.v"; GetRevisionName
    /// joins them.
    /// </summary>
    internal const char s_StartInboxPrefix = '#';
    internal const char s_DeltaInboxPrefix = '_';
    internal const char s_InboxVersionDelimitor = '.';
    /// <summary>
    /// Retention markers are named "&lt;revision&gt;.retain" and sit in the revisions folder
    /// itself.
    /// </summary>
    internal const string s_RetainedFileExtensions = ".retain";
    /// <summary>
    /// Download jobs decide which revisions are in use, and reuse and cleanup leave those revisions
    /// alone.
    /// </summary>
    private readonly DeltaJobs m_DownloadJobs = new DeltaJobs();
    /// <summary>
    /// At least 1. It is the number of leading listing entries that reuse and old-revision cleanup
    /// never touch.
    /// </summary>
    private readonly int m_MaxRevisionCount;
    private readonly IProjectPerfmon m_Perfmon;
    /// <summary>
    /// The pending inbox preparation, or null when none was started or its result has been
    /// consumed.
    /// </summary>
    private Task<string> m_PrepareInboxTask;

    public RevisionManager(ProjectFolders structureProvider, IRevisionAccess revisionAccess, IProjectPerfmon perfmon, Options options)
        : this(structureProvider.GetRevisionsFolder(), revisionAccess, options.MaxRevisionCount, perfmon)
    {
    }

    /// <summary>
    /// A count of zero or less is raised to 1.
    /// </summary>
    internal RevisionManager(string path, IRevisionAccess revisionAccess, int maxRevisionCount, IProjectPerfmon perfmon)
    {
        m_Path = path;
        RevisionAccess = revisionAccess;
        m_MaxRevisionCount = maxRevisionCount <= 0 ? 1 : maxRevisionCount;
        Log.InfoFormat("Maximum numbers of stored project versions: {0}", m_MaxRevisionCount);
        m_Perfmon = perfmon;
    }

    public DeltaJobs DownloadJobs => m_DownloadJobs;

    public DeltaJobs UploadJobs { get; } = new DeltaJobs();

    /// <summary>
    /// Adds or removes the "N.retain" file, and repeating either request only logs. The revision
    /// itself is not checked for existence.
    /// </summary>
    public void SetRetainRevision(int revision, bool retain)
    {
        var retentionFilePath = GetRetentionFilePath(revision);
        var isRetained = IsRetained(revision);
        if (retain)
        {
            if (isRetained)
            {
                Log.DebugFormat("Revision {0} is already retained", revision);
                return;
            }
            Log.DebugFormat("Retaining revision {0}", revision);
            RevisionAccess.CreateRetentionFile(retentionFilePath);
        }
        else if (isRetained)
        {
            Log.DebugFormat("Releasing retained revision {0}", revision);
            RevisionAccess.DeleteRetentionFile(retentionFilePath);
        }
        else Log.DebugFormat("Retaining {0} is not retained and does not need to be relased", revision);
    }

    /// <summary>
    /// Takes one listing snapshot, then deletes each requested number that exists, is not retained
    /// and is not the last revision; the last revision is listed again for each number. Returns
    /// true if at least one folder was deleted. I/O and access errors become a
    /// RevisionAccessException that carries only the message.
    /// </summary>
    bool IRevisionManager.DeleteRevisions(IEnumerable<int> revisionNumbers)
    {
        try
        {
            bool result = false;
            RevisionInfo[] revisionInfoArray = GetRevisions();
            foreach (int revisionNumber in revisionNumbers)
            {
                if (CanDeleteRevision(revisionNumber, revisionInfoArray))
                {
                    RevisionAccess.DeleteRevision(GetRevisionPath(revisionNumber.ToString()));
                    result = true;
                }
            }
            return result;
        }
        catch (IOException ex)
        {
            throw new Exceptions.RevisionAccessException(ex.Message);
        }
        catch (UnauthorizedAccessException ex)
        {
            throw new Exceptions.RevisionAccessException(ex.Message);
        }
    }

    /// <summary>
    /// An unknown number is refused rather than causing an exception.
    /// </summary>
    private bool CanDeleteRevision(int revisionNumber, IEnumerable<RevisionInfo> revisionInfos)
    {
        var revisionInfo = revisionInfos.FirstOrDefault(x => x.Number == revisionNumber);
        if (revisionInfo == null)
        {
            return false;
        }
        return !revisionInfo.IsRetained && revisionNumber != GetLastRevision();
    }

    /// <summary>
    /// IsRevision drops prefixed and versioned names. int.TryParse then drops names such as
    /// "7.retain", which pass IsRevision because their suffix is not a number. The result keeps the
    /// listing order.
    /// </summary>
    public RevisionInfo[] GetRevisions()
    {
        var revisionNames = RevisionAccess.GetRevisions(m_Path).Where(IsRevision);
        var revisions = new List<RevisionInfo>();
        foreach (var name in revisionNames)
        {
            if (int.TryParse(name, out int value))
            {
                revisions.Add(new RevisionInfo(value, IsRetained(value)));
            }
        }
        return revisions.ToArray();
    }

    public bool RevisionExists(int revision)
    {
        return GetRevisions().Any(r => r.Number == revision);
    }

    /// <summary>
    /// Oldest revision inside the kept window. Example: last 10 with max 3 gives 8; last 2 with max
    /// 5 gives -2, which is clamped to 0.
    /// </summary>
    public int GetMinimumRevisionToMaintain()
    {
        int revision = GetLastRevision(RevisionAccess.GetRevisions(m_Path)) - m_MaxRevisionCount + 1;
        if (revision <= 0)
        {
            return 0;
        }
        return revision;
    }

    /// <summary>
    /// Only builds the path; whether the folder exists is not checked.
    /// </summary>
    public string GetRevisionDownloadPath(int revision)
    {
        return GetRevisionPath(revision.ToString());
    }

    /// <summary>
    /// Claims a prepared inbox "N.v" by renaming it to "#N.v". The prefix hides it from
    /// TryGetPreparedInboxName, so the next caller needs another inbox. Blocks while an inbox is
    /// still being prepared.
    /// </summary>
    public string GetRevisionUploadPath()
    {
        var inboxName = WaitForPreparedInbox();
        var targetPath = GetRevisionPath(s_StartInboxPrefix + inboxName);
        RevisionAccess.RenameRevision(GetRevisionPath(inboxName), targetPath);
        Log.DebugFormat("Start Upload for inbox {0} has been finished successfully.", targetPath);
        return targetPath;
    }

    public void EndUpload(string inbox)
    {
        // Only the folder name is checked. It must start with "#", and N comes from
        // GetRevisionFromName. Example: "#7.2" gives 7, so the upload becomes revision 8.
        var name = GetNameFromRevisionPath(inbox);
        if (!name.StartsWith(s_StartInboxPrefix.ToString()))
        {
            throw new InvalidOperationException("Illegal Inbox path");
        }
        if (!GetRevisionFromName(name, out int usedForInbox))
        {
            throw new InvalidOperationException("Illegal Inbox path");
        }
        var newRevision = usedForInbox + 1;
        // If revision 8 or later already exists, the inbox was built on an older revision and is
        // rejected. Its folder remains and is deleted by a later cleanup.
        if (GetLastRevision() >= newRevision)
        {
            throw new InvalidOperationException("Your inbox revision is outdated!");
        }
        RevisionAccess.RenameRevision(inbox, GetRevisionPath(newRevision.ToString()));
        Log.DebugFormat("End Upload for revision {0} has been finished successfully.", newRevision);
        // The listing is taken after the rename, so the next inbox is built on the new revision.
        var revisions = RevisionAccess.GetRevisions(m_Path);
        StartPrepareInboxTask(revisions);
    }

    /// <summary>
    /// Only validates the name and logs; the "#" folder is not removed here. Cleanup deletes it
    /// once it no longer belongs to the last revision.
    /// </summary>
    public void CancelUpload(string inbox)
    {
        var name = GetNameFromRevisionPath(inbox);
        if (!name.StartsWith(s_StartInboxPrefix.ToString()))
        {
            throw new InvalidOperationException("Illegal Inbox path");
        }
        Log.DebugFormat("Cancel upload for revision {0} has been finished successfully.", inbox);
    }

    public int GetLastRevision()
    {
        var revisions = RevisionAccess.GetRevisions(m_Path);
        return GetLastRevision(revisions);
    }

    /// <summary>
    /// A result of 0 means there is no plain revision or only "0". In both cases folder "0" is
    /// requested, so inbox preparation has a source.
    /// </summary>
    public void Initialize()
    {
        int lastRevision = GetLastRevision();
        if (lastRevision == 0)
        {
            RevisionAccess.CreateRevision(GetRevisionPath(lastRevision.ToString()));
        }
    }

    /// <summary>
    /// At first we need to check whether we can reuse a revision BEFORE the cleanup is started. Because after the cleanup maybe a revision
    /// has not been created, which could be reused.
    /// At second the cleanup should not be synchronized with the inbox creation process. Reason: TIA-160402
    /// </summary>
    /// <param name="revisions">
    /// revisions before the cleanup is started 
    /// </param>
    private void StartPrepareInboxTask(IEnumerable<string> revisions)
    {
        // Cleanup runs inside the same task after the inbox is ready and its size is recorded, so
        // waiting for the inbox also waits for cleanup.
        m_PrepareInboxTask = Task<string>.Factory.StartNew(() =>
        {
            Log.DebugFormat("Prepare new Inbox Task has been started successfully. Server Revisions: {0}", string.Join(",", revisions));
            var inboxName = PrepareInbox(revisions);
            m_Perfmon.SetProjectSizeBytes(RevisionAccess.GetRevisionSize(GetRevisionPath(inboxName)));
            CleanUpRevisions();
            return inboxName;
        }, TaskCreationOptions.LongRunning);
    }

    /// <summary>
    /// Returns the name "N.v" of a prepared inbox for the current last revision, waiting for or
    /// starting a preparation as needed. The finished task's result is only logged; the folder is
    /// listed again so that only an inbox for the current last revision is returned.
    /// </summary>
    internal string WaitForPreparedInbox()
    {
        if (m_PrepareInboxTask != null)
        {
            try
            {
                m_PrepareInboxTask.Wait();
                Log.DebugFormat("Prepare new Inbox Task has been finished successfully. Inbox name: {0}", m_PrepareInboxTask.Result);
                m_PrepareInboxTask = null;
            }
            catch (AggregateException ex)
            {
                // Clearing the task first lets the next call start afresh instead of meeting the
                // same failure. The base exception is rethrown unwrapped.
                m_PrepareInboxTask = null;
                throw ex.GetBaseException();
            }
        }
        var revisions = RevisionAccess.GetRevisions(m_Path);
        if (!TryGetPreparedInboxName(revisions, out var name))
        {
            // No usable inbox exists, so one is prepared now and this call blocks on it. A failure
            // here surfaces as an AggregateException.
            StartPrepareInboxTask(revisions);
            try
            {
                name = m_PrepareInboxTask.Result;
            }
            catch (AggregateException)
            {
                m_PrepareInboxTask = null;
                throw;
            }
            Log.DebugFormat("Prepare new Inbox Task has been finished successfully. Inbox name: {0}", name);
        }
        Log.DebugFormat("WaitForPreparedInbox has been finished successfully. Inbox name: {0}", name);
        return name;
    }

    /// <summary>
    /// Finds an unclaimed inbox "N.v" for the last revision N. Names starting with "#" or "_" do
    /// not start with "N.", so they are never returned.
    /// </summary>
    internal bool TryGetPreparedInboxName(IEnumerable<string> revisions, out string inboxName)
    {
        inboxName = string.Empty;
        var revision = GetLastRevision(revisions);
        if (TryGetPreparedInboxVersion(revisions, revision, out int version))
        {
            inboxName = GetRevisionName(string.Empty, revision, version.ToString());
            return true;
        }
        return false;
    }

    /// <summary>
    /// Picks the next free inbox version for the last revision, then either recycles a surplus old
    /// revision folder or copies the last revision. Example: last revision 7 with "#7.1" present
    /// gives inbox "7.2".
    /// </summary>
    internal string PrepareInbox(IEnumerable<string> revisions)
    {
        var revision = GetLastRevision(revisions);
        var inboxVersion = GetUnusedInboxVersion(revisions, revision);
        if (TryGetReuseRevision(revisions.Where(IsRevision).ToList(), out int reuseRevision))
        {
            return ReuseForInbox(reuseRevision, revision, inboxVersion);
        }
        return CopyForInbox(revision, inboxVersion);
    }

    /// <summary>
    /// Takes its own listing. Every handled error is only logged, so a failed cleanup never fails
    /// the preparation task, and leftovers are tried again on the next run.
    /// </summary>
    internal void CleanUpRevisions()
    {
        var revisions = RevisionAccess.GetRevisions(m_Path);
        try
        {
            // Every "_" folder and every "#" folder of an older revision is deleted here.
            DeleteCrashedRevisions(revisions);
            DeleteOldRevisions(revisions.Where(IsRevision).ToList());
        }
        catch (DirectoryNotFoundException ex)
        {
            Log.ErrorFormat("CleanUpRevisions failed: {0}", ex.Message);
        }
        catch (PathTooLongException ex)
        {
            Log.ErrorFormat("CleanUpRevisions failed: {0}", ex.Message);
        }
        catch (IOException ex)
        {
            Log.ErrorFormat("CleanUpRevisions failed: {0}", ex.Message);
        }
        catch (UnauthorizedAccessException ex)
        {
            Log.ErrorFormat("CleanUpRevisions failed: {0}", ex.Message);
        }
    }

    /// <summary>
    /// The last revision's "#N." inboxes are spared because they may belong to an upload that has
    /// not ended. Any "_" folder found here is not this task's own, which has already been renamed.
    /// </summary>
    private void DeleteCrashedRevisions(IEnumerable<string> revisions)
    {
        var lastRevision = GetLastRevision(revisions);
        foreach (var revision in revisions)
        {
            if (HasNamePrefix(revision))
            {
                // The trailing delimiter in "#7." keeps "#70.1" from matching revision 7.
                if (revision.StartsWith(GetRevisionName(s_StartInboxPrefix.ToString(), lastRevision, string.Empty)))
                {
                    continue;
                }
                Log.DebugFormat("Try to delete crashed revision {0}.", revision);
                RevisionAccess.DeleteRevision(GetRevisionPath(revision));
            }
        }
    }

    /// <summary>
    /// Skips the first m_MaxRevisionCount entries. Example: with max 3 and the listing 10, 9, 8, 7,
    /// 6, only 7 and 6 are candidates, and retained or downloaded ones are kept.
    /// </summary>
    private void DeleteOldRevisions(IList<string> revisions)
    {
        foreach (var revision in revisions.Skip(m_MaxRevisionCount))
        {
            if (!int.TryParse(revision, out int revisionNumber))
            {
                continue;
            }
            if (IsRetained(revisionNumber))
            {
                Log.DebugFormat("Revision {0} is retained and will not be deleted", revision);
                continue;
            }
            if (IsRevisionInUse(revisionNumber))
            {
                continue;
            }
            Log.DebugFormat("Try to delete old revision {0}.", revision);
            RevisionAccess.DeleteRevision(GetRevisionPath(revision));
        }
    }

    /// <summary>
    /// Returns the first plain revision in the sequence, not the largest, or 0 when there is none.
    /// </summary>
    private int GetLastRevision(IEnumerable<string> revisions)
    {
        foreach (var revision in revisions)
        {
            if (TryGetDownloadRevision(revision, out int lastRevision))
            {
                return lastRevision;
            }
        }
        return 0;
    }

    /// <summary>
    /// Walks from the end of the list toward the front, but only over entries after the first
    /// m_MaxRevisionCount. Example: with max 3 and 10, 9, 8, 7, 6, "6" is returned unless it is
    /// downloaded or retained; then "7" is tried, and "8" is never a candidate.
    /// </summary>
    internal bool TryGetReuseRevision(IList<string> revisions, out int reuseRevision)
    {
        reuseRevision = 0;
        // limit the count of the revisions we could potentially reuse
        var count = revisions.Count();
        while (count > m_MaxRevisionCount)
        {
            if (!int.TryParse(revisions[count - 1], out int revision))
            {
                count--;
                continue;
            }
            if (IsRevisionInUse(revision))
            {
                count--;
                continue;
            }
            if (IsRetained(revision))
            {
                count--;
                continue;
            }
            reuseRevision = revision;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Only download jobs count; upload jobs are not checked.
    /// </summary>
    private bool IsRevisionInUse(int revision)
    {
        return m_DownloadJobs.IsRevisionInUse(revision);
    }

    private bool TryGetDownloadRevision(string name, out int revision)
    {
        revision = 0;
        if (!IsRevision(name))
        {
            return false;
        }
        return int.TryParse(name, out revision);
    }

    /// <summary>
    /// Matches names beginning "N." for the given revision and returns the first version that
    /// parses. Example: for revision 7, "#7.1" is skipped and "7.3" gives 3.
    /// </summary>
    internal bool TryGetPreparedInboxVersion(IEnumerable<string> revisions, int lastRevision, out int version)
    {
        version = 0;
        foreach (var revision in revisions)
        {
            if (revision.StartsWith(GetRevisionName(string.Empty, lastRevision, string.Empty)) &&
                GetVersionFromName(revision, out version))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns one more than the highest version among the "_N." and "#N." entries, or 1 if there
    /// are none. Example: "_7.1" and "#7.4" give 5. Unclaimed "N.v" inboxes are not counted.
    /// </summary>
    internal int GetUnusedInboxVersion(IEnumerable<string> revisions, int lastRevision)
    {
        var version = 1;
        foreach (var revision in revisions)
        {
            if (!revision.StartsWith(GetRevisionName( s_DeltaInboxPrefix.ToString(), lastRevision, string.Empty)) &&
                !revision.StartsWith(GetRevisionName(s_StartInboxPrefix.ToString(), lastRevision, string.Empty)))
            {
                continue;
            }
            if (!GetVersionFromName(revision, out int usedVersion))
            {
                continue;
            }
            if (usedVersion >= version)
            {
                version = usedVersion + 1;
            }
        }
        return version;
    }

    /// <summary>
    /// Example: ("#", 7, "") gives "#7.", which is used as a prefix pattern; ("", 7, "2") gives
    /// "7.2".
    /// </summary>
    private string GetRevisionName(string prefix, int revision, string version)
    {
        return prefix + revision + s_InboxVersionDelimitor + version;
    }

    private string GetRevisionPath(string name)
    {
        return Path.Combine(m_Path, name);
    }

    internal string GetNameFromRevisionPath(string revisionPath)
    {
        return Path.GetFileName(revisionPath);
    }

    /// <summary>
    /// True for names like "12", which have no prefix, a numeric part before any delimiter and no
    /// numeric version after it.
    /// </summary>
    internal bool IsRevision(string name)
    {
        if (HasNamePrefix(name))
        {
            return false;
        }
        if (!GetRevisionFromName(name, out int _))
        {
            return false;
        }
        if (GetVersionFromName(name, out int _))
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Parses everything after the first delimiter. "_7.3" gives 3; "7" and "7.retain" give false.
    /// </summary>
    internal bool GetVersionFromName(string name, out int version)
    {
        version = 0;
        var index = name.IndexOf(s_InboxVersionDelimitor);
        if (index == -1)
        {
            return false;
        }
        return int.TryParse(name.Substring(index + 1, name.Length - index - 1), out version);
    }

    /// <summary>
    /// Skips a one-character prefix and reads up to the delimiter. Example: "#12.3" gives offset 1
    /// and length 2, so "12". For "12", IndexOf returns -1, the length is not positive, and the
    /// whole name is parsed.
    /// </summary>
    internal bool GetRevisionFromName(string name, out int revision)
    {
        var offset = 0;
        if (HasNamePrefix(name))
        {
            offset = 1;
        }
        var length = name.IndexOf(s_InboxVersionDelimitor) - offset;
        if (length <= 0)
        {
            length = name.Length - offset;
        }
        return int.TryParse(name.Substring(offset, length), out revision);
    }

    private bool HasNamePrefix(string name)
    {
        return name.StartsWith(s_DeltaInboxPrefix.ToString()) || name.StartsWith(s_StartInboxPrefix.ToString());
    }

    /// <summary>
    /// The copy is built under "_N.v" and renamed only after it is complete, so a partial folder is
    /// never taken as a prepared inbox. Cleanup removes a leftover "_" folder.
    /// </summary>
    private string CopyForInbox(int revision, int inboxVersion)
    {
        Log.DebugFormat("Copy revision for new inbox has been started successfully. Used revision: {0}", revision);
        var workingUploadName = GetRevisionName(s_DeltaInboxPrefix.ToString(), revision, inboxVersion.ToString());
        var workingUploadPath = GetRevisionPath(workingUploadName);
        RevisionAccess.CreateRevision(workingUploadPath);
        RevisionAccess.CopyRevision(GetRevisionPath(revision.ToString()), workingUploadPath);
        var inboxName = GetRevisionName(string.Empty, revision, inboxVersion.ToString());
        RevisionAccess.RenameRevision(workingUploadPath, GetRevisionPath(inboxName));
        Log.DebugFormat("Copy revision for new inbox has been finished successfully. New inbox name: {0}", inboxName);
        return inboxName;
    }

    /// <summary>
    /// Recycles an old revision folder instead of copying one. The folder is renamed to "_N.v",
    /// DeltaRevision runs with revision N's folder as its first argument, and the result becomes
    /// "N.v". After the first rename the old revision no longer exists as a revision.
    /// </summary>
    internal string ReuseForInbox(int previouseRevision, int revision, int inboxVersion)
    {
        Log.DebugFormat("Reuse old revision for new inbox has been started successfully. Used old revision: {0}", previouseRevision);
        var workingUploadName = GetRevisionName(s_DeltaInboxPrefix.ToString(), revision, inboxVersion.ToString());
        var workingUploadPath = GetRevisionPath(workingUploadName);
        RevisionAccess.RenameRevision(GetRevisionPath(previouseRevision.ToString()), workingUploadPath);
        RevisionAccess.DeltaRevision(GetRevisionPath(revision.ToString()), workingUploadPath);
        var inboxName = GetRevisionName(string.Empty, revision, inboxVersion.ToString());
        RevisionAccess.RenameRevision(workingUploadPath, GetRevisionPath(inboxName));
        Log.DebugFormat("Reuse old revision for new inbox has been finished successfully. New inbox name: {0}", inboxName);
        return inboxName;
    }

    internal bool IsRetained(int revision)
    {
        return RevisionAccess.RetentionFileExists(GetRetentionFilePath(revision));
    }

    /// <summary>
    /// Example: revision 7 gives "7.retain" inside the revisions folder.
    /// </summary>
    private string GetRetentionFilePath(int revision)
    {
        var retentionFilePath = revision + s_RetainedFileExtensions;
        return Path.Combine(m_Path, retentionFilePath);
    }
}

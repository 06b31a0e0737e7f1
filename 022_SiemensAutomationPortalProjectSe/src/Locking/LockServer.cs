/*
 * Keeps an in-memory table of which workspaces hold locks on which object GUIDs, and which
 * revision each object is at. Every change is also appended to a lock journal. On startup the
 * table is rebuilt by replaying that journal on a background task, and the journal is then cleaned
 * up and possibly flattened. Writers (TryLock, Release, SetRevision) take the write lock, and
 * queries take the read lock. Every acquisition waits at most m_Timeout; past that it throws
 * ServerTooBusyException instead of blocking.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;

using log4net;

using Ninject;

using Siemens.Automation.Multiuser.Communication.Common.Timeout;
using Siemens.Automation.Multiuser.Server.Common.ErrorHandling;
using Siemens.Automation.Multiuser.Server.DataAccess;
using Siemens.Automation.Portal.Project.Server.PerformanceMonitoring;
using Siemens.Automation.Project.Server.ServiceContract;

using DiagnosticServices = Siemens.Automation.Diagnostics.Client.DiagnosticServices;

namespace Siemens.Automation.Portal.Project.Server.Locking
{
    /// <summary>
    /// Ninject builds this class through its constructor, injects Log, and then calls Initialize
    /// through IInitializable, so Log is set before the journal is replayed.
    /// </summary>
    internal class LockServer : ILockServer, IInitializable, IDisposable
    {
        #region InjectedProperties

        [Inject]
        public ILog Log { get; set; }

        #endregion

        #region Fields

        /// <summary>
        /// This text is used for every ServerTooBusyException thrown when a lock cannot be entered
        /// in time, so clients see one uniform busy message.
        /// </summary>
        private const string ServerTooBusyExceptionMessage = "This operation returned because the timeout period expired.";
        /// <summary>
        /// This is the revision given to an object that is locked before any revision has been
        /// recorded for it.
        /// </summary>
        private const int defaultWorkspaceRevision = 1;

        private readonly ILockJournalDataProvider m_JournalDataProvider;
        private readonly ILockRepository m_Repository;
        private readonly ILockJournalCleanupStrategy m_LockJournalCleanupStrategy;
        private readonly IProjectPerfmon m_Perfmon;

        /// <summary>
        /// Guards m_Repository and the journal appends, so that a repository change and its journal
        /// record happen under the same exclusive lock.
        /// </summary>
        private readonly ReaderWriterLockSlim m_ReaderWriterLock;

        /// <summary>
        /// This prevents the server hanging.
        /// </summary>
        private readonly int m_Timeout;

        #endregion

        #region ConstructorAndInitialization

        /// <summary>
        /// Only stores dependencies and creates the lock; the repository stays empty until
        /// Initialize runs.
        /// </summary>
        public LockServer(ILockJournalDataProvider journalDataProvider, ILockRepository repository,
            ILockJournalCleanupStrategy lockJournalCleanupStrategy, IProjectPerfmon perfmon, TimeOutConfig timeOutConfig)
        {
            m_JournalDataProvider = journalDataProvider;
            m_Repository = repository;
            m_LockJournalCleanupStrategy = lockJournalCleanupStrategy;
            m_Perfmon = perfmon;
            m_ReaderWriterLock = new ReaderWriterLockSlim();
            // Passed to the int overloads of TryEnter*, so it is in milliseconds, and -1 would
            // mean waiting forever.
            m_Timeout = timeOutConfig.LockServerTimeOut;
        }

        public void Initialize()
        {
            // The event makes the calling thread wait until the background task holds the write
            // lock or has failed to get it. A lock request that arrives right after Initialize
            // therefore queues behind the rebuild and cannot see a half-built repository.
            using (AutoResetEvent locksToBeEntered = new AutoResetEvent(false))
            {
                Task.Factory.StartNew(
                    () =>
                    {
                            // The upgradeable lock is taken first and kept through the cleanup, so
                            // no other writer can interleave between the replay and the
                            // flattening.
                            var upgradableResult = m_ReaderWriterLock.TryEnterUpgradeableReadLock(m_Timeout);
                            if (!upgradableResult)
                            {
                                // The waiting thread is released before the throw, otherwise
                                // Initialize would block forever on WaitOne.
                                locksToBeEntered.Set();
                                throw new ServerTooBusyException(ServerTooBusyExceptionMessage);
                            }
                        try
                        {
                            var writeResult = m_ReaderWriterLock.TryEnterWriteLock(m_Timeout);
                            if (!writeResult)
                            {
                                locksToBeEntered.Set();
                                throw new ServerTooBusyException(ServerTooBusyExceptionMessage);
                            }

                            // The signal is given only once exclusive access is held, which is
                            // what lets Initialize return.
                            locksToBeEntered.Set();
                            long journalLength;
                            try
                            {
                                journalLength = BuildLockRepositoryFromJournal();
                            }
                            finally
                            {
                                // Dropping to the upgradeable lock lets readers such as GetLocked
                                // and GetLockInfos run during cleanup. TryLock, Release and
                                // SetRevision still wait, because a write lock cannot be entered
                                // while another thread holds the upgradeable lock.
                                m_ReaderWriterLock.ExitWriteLock();
                            }

                            m_Perfmon.SetJournalSize(journalLength);
                            m_LockJournalCleanupStrategy.RemoveOutdatedLockInfo();
                            // The journal record count and the number of distinct objects are
                            // passed in. For example, three records for one object give 3 and 1,
                            // which the strategy can use to decide whether flattening pays off.
                            var couldFlatten = m_LockJournalCleanupStrategy.FlattenIfNeeded(journalLength, m_Repository.ItemCount);
                            if (couldFlatten)
                            {
                                // After flattening, the journal size counter is reset to the
                                // repository's item count instead of the replayed record count.
                                m_Perfmon.SetJournalSize(m_Repository.ItemCount);
                            }
                        }
                        finally
                        {
                            m_ReaderWriterLock.ExitUpgradeableReadLock();
                        }
                    },
                    TaskCreationOptions.LongRunning)
                    .ContinueWith(antecedent => DiagnosticServices.GenerateCrashReport(
                        new TerminationException("Failed to build lock cache from journal in backgroundor failed to flatten the journal.", antecedent.Exception))
                    , TaskContinuationOptions.OnlyOnFaulted);
                // Once this returns, the using block disposes the event; all Set calls happen
                // before this wait can finish.
                locksToBeEntered.WaitOne(); // ensures exclusive access, for very fast locking attempts
            }
        }

        /// <summary>
        /// Builds the lock repository from the lock journal and returns the number of journal records read.
        /// </summary>
        private long BuildLockRepositoryFromJournal()
        {
            // Runs while the write lock is held in Initialize.
            Log.Info("Reading lock journal, building lock cache.");


            // Each record counts, including older records for an object that later records
            // overwrite.
            long journalLength = 0;
            foreach (LockJournalRecordV14 info in m_JournalDataProvider.GetAll())
            {
                LockValue newInfo = new LockValue(info.Revision, info.WorkspaceIds);
                // Each record carries the object's full workspace set and revision, so AddOrUpdate
                // replaces the entry and the last record for each object decides its state. The
                // repository is not cleared first.
                m_Repository.AddOrUpdate(info.ObjectId, newInfo);
                journalLength++;
            }

            Log.Info("Finished reading lock journal. Lock cache is up to date.");
            return journalLength;
        }
        #endregion
        #region PublicLockingInterface

        /// <summary>
        /// Checks the conditions for all GUIDs first, then locks either all of them or none. In
        /// both cases it returns the resulting lock state of every known GUID.
        /// </summary>
        public LockResultDo TryLock(Guid[] guids, int workspaceId, LockConditionsDo conditions, int workspaceRevision)
        {
            if (guids == null)
            {
                throw new ArgumentNullException(nameof(guids));
            }

            // Only workspace ids 0 through 63 are accepted; for example, 64 or -1 throws before
            // any lock is taken.
            if (workspaceId < 0 || workspaceId >= 64)
            {
                throw new ArgumentOutOfRangeException(nameof(guids), workspaceId, "Current implementation limitation is 0-63.");
            }

            if (!m_ReaderWriterLock.TryEnterWriteLock(m_Timeout))
            {
                throw new ServerTooBusyException(ServerTooBusyExceptionMessage);
            }

            try
            {
                var canLock = CanLock(guids, workspaceId, conditions, workspaceRevision);
                if (canLock)
                {
                    // Array is created here to prevent journal changes while lazy evaluating them.
                    var jounralRecords = PerformLock(guids, workspaceId).ToArray();

                    // Update journal file
                    m_JournalDataProvider.Append(jounralRecords);
                    // The counter grows only by the records actually written, which excludes
                    // objects this workspace already held.
                    m_Perfmon.IncJournalSize(jounralRecords.Length);
                }

                // The infos are read after the lock is applied and inside the write lock. A failed
                // attempt therefore reports the current holders, and a successful one already
                // shows IsHeldByThis.
                return new LockResultDo()
                {
                    Accuired = canLock,
                    LockInfos = GetLockInfosEnum(guids, workspaceId, workspaceRevision).ToArray()
                };
            }
            finally
            {
                m_ReaderWriterLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// An unknown GUID gets a new entry at the default revision with no holders. A record is
        /// produced only when Add reports the workspace was newly added, so locking an object twice
        /// writes one journal entry.
        /// </summary>
        private IEnumerable<LockJournalRecordV14> PerformLock(Guid[] guids, int workspaceId)
        {
            foreach (Guid guid in guids)
            {
                LockValue info;
                if (!m_Repository.TryGetInfo(guid, out info))
                {
                    info = new LockValue(defaultWorkspaceRevision, Enumerable.Empty<int>());
                }

                var workspaceAdded = info.Add(workspaceId);
                if (workspaceAdded)
                {
                    m_Repository.AddOrUpdate(guid, info);

                    yield return new LockJournalRecordV14()
                    {
                        ObjectId = guid,
                        Revision = info.Revision,
                        WorkspaceIds = info.GetIds().ToArray(),
                    };
                }
            }
        }

        /// <summary>
        /// With no conditions it returns true without looking at the repository. Otherwise it stops
        /// at the first GUID that fails, so one refused object refuses the whole request.
        /// </summary>
        private bool CanLock(IEnumerable<Guid> guids, int workspaceId, LockConditionsDo conditions, int workspaceRevision)
        {
            if (conditions == LockConditionsDo.None)
            {
                return true;
            }

            foreach (var guid in guids)
            {
                LockConditionsDo reason;
                var canLock = CanLockOne(guid, workspaceId, conditions, workspaceRevision, out reason);
                if (canLock == false)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// An object with no repository entry can always be locked, whatever the conditions. Both
        /// checks are evaluated so that reason can carry both flags at once.
        /// </summary>
        private bool CanLockOne(Guid guid, int workspaceId, LockConditionsDo conditions, int workspaceRevision, out LockConditionsDo reason)
        {
            reason = LockConditionsDo.None;
            LockValue info;
            if (!m_Repository.TryGetInfo(guid, out info))
            {
                // not locked
                return true;
            }

            var canUpdate = true;
            if (conditions.HasFlag(LockConditionsDo.WorkspaceUpToDate))
            {
                // For example, a workspace at revision 4 asking for an object at revision 5 fails
                // this check, while revision 5 or higher passes.
                canUpdate = IsUpToDate(workspaceRevision, info.Revision);
            }

            var canLock = true;
            if (conditions.HasFlag(LockConditionsDo.NotHeldByOther))
            {
                canLock = info.CanLock(workspaceId);
            }

            if (!canUpdate)
            {
                reason |= LockConditionsDo.WorkspaceUpToDate;
            }

            if (!canLock)
            {
                reason |= LockConditionsDo.NotHeldByOther;
            }

            return canUpdate && canLock;
        }

        /// <summary>
        /// An equal revision counts as up to date: 5 against 5 gives true, and 4 against 5 gives
        /// false.
        /// </summary>
        private static bool IsUpToDate(int workspaceRevision, int objectRevision)
        {
            return workspaceRevision >= objectRevision;
        }

        /// <summary>
        /// Unlike TryLock, there are no conditions and nothing is returned; GUIDs this workspace
        /// does not hold are skipped silently.
        /// </summary>
        public void Release(Guid[] guids, int workspaceId)
        {
            if (guids == null)
            {
                throw new ArgumentNullException(nameof(guids));
            }

            if (workspaceId < 0 || workspaceId >= 64)
            {
                throw new ArgumentOutOfRangeException(nameof(guids), workspaceId, "Current implementation limitation is 0-63.");
            }

            if (!m_ReaderWriterLock.TryEnterWriteLock(m_Timeout))
            {
                throw new ServerTooBusyException(ServerTooBusyExceptionMessage);
            }

            try
            {
                // Array is created here to prevent journal changes while lazy evaluating them.
                var journalRecords = PerformUnlock(guids, workspaceId).ToArray();

                // Update journal file
                m_JournalDataProvider.Append(journalRecords);
                m_Perfmon.IncJournalSize(journalRecords.Length);
            }
            finally
            {
                m_ReaderWriterLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// An entry stays in the repository after its last holder is removed, because AddOrUpdate
        /// is still called. Its journal record then lists the remaining workspaces, possibly none.
        /// </summary>
        private IEnumerable<LockJournalRecordV14> PerformUnlock(Guid[] guids, int workspaceId)
        {
            foreach (Guid guid in guids)
            {
                LockValue info;
                if (m_Repository.TryGetInfo(guid, out info))
                {
                    if (info.Remove(workspaceId))
                    {
                        m_Repository.AddOrUpdate(guid, info);
                        yield return new LockJournalRecordV14()
                        {
                            ObjectId = guid,
                            Revision = info.Revision,
                            WorkspaceIds = info.GetIds().ToArray(),
                        };
                    }
                }
            }
        }

        /// <summary>
        /// Under the read lock, so several readers can run at once while writers wait.
        /// </summary>
        public Guid[] GetLocked(int workspaceId)
        {
            if (!m_ReaderWriterLock.TryEnterReadLock(m_Timeout))
            {
                throw new ServerTooBusyException(ServerTooBusyExceptionMessage);
            }

            try
            {
                return m_Repository.GetGuids(workspaceId).ToArray();
            }
            finally
            {
                m_ReaderWriterLock.ExitReadLock();
            }
        }

        /// <summary>
        /// Read-only counterpart of the infos TryLock returns; GUIDs unknown to the repository are
        /// left out of the result.
        /// </summary>
        public LockInfoDo[] GetLockInfos(Guid[] guids, int workspaceId, int workspaceRevision)
        {
            if (guids == null)
            {
                throw new ArgumentNullException(nameof(guids));
            }

            if (!m_ReaderWriterLock.TryEnterReadLock(m_Timeout))
            {
                throw new ServerTooBusyException(ServerTooBusyExceptionMessage);
            }

            try
            {
                return GetLockInfosEnum(guids, workspaceId, workspaceRevision).ToArray();
            }
            finally
            {
                m_ReaderWriterLock.ExitReadLock();
            }
        }

        /// <summary>
        /// Every listed GUID gets the new revision and a journal record, whether or not it is
        /// locked.
        /// </summary>
        public void SetRevision(Guid[] modifiedGuids, int revisionNumber)
        {
            if (!m_ReaderWriterLock.TryEnterWriteLock(m_Timeout))
            {
                throw new ServerTooBusyException(ServerTooBusyExceptionMessage);
            }

            try
            {
                // This only builds the lazy sequence; nothing changes until ToArray enumerates it
                // below.
                var guids = PerformSetRevision(modifiedGuids, revisionNumber);
                // Consume the enumerable in the lock.
                m_JournalDataProvider.Append(guids.ToArray());
            }
            finally
            {
                m_ReaderWriterLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Reads journal records from fromJournalPosition and reports whether more remain and the
        /// position to resume from.
        /// </summary>
        public LockSyncResultDo TrySyncLockObjectInfos(int workspaceId, long fromJournalPosition, int workspaceRevision)
        {
            if (!m_ReaderWriterLock.TryEnterReadLock(m_Timeout))
            {
                throw new ServerTooBusyException(ServerTooBusyExceptionMessage);
            }

            try
            {
                // The read lock keeps writers from appending to the journal while this batch is
                // read.
                LockJournalSyncResult syncResult = m_JournalDataProvider.TrySyncLockInfos(fromJournalPosition);
                return new LockSyncResultDo
                {
                    Succeed = syncResult.Succeed,
                    HasMore = syncResult.HasMore,
                    JournalPosition = syncResult.LastSyncPosition,
                    LockInfos = GetLockInfosEnum(syncResult.LockJournalInfos, workspaceId, workspaceRevision).ToArray()
                };
            }
            finally
            {
                m_ReaderWriterLock.ExitReadLock();
            }
        }

        /// <summary>
        /// Delegates the revision comparison to the journal provider, under the read lock.
        /// </summary>
        public Guid[] GetChangedObjects(int targetRevision)
        {
            if (!m_ReaderWriterLock.TryEnterReadLock(m_Timeout))
            {
                throw new ServerTooBusyException(ServerTooBusyExceptionMessage);
            }

            try
            {
                return m_JournalDataProvider.GetNewerThan(targetRevision).ToArray();
            }
            finally
            {
                m_ReaderWriterLock.ExitReadLock();
            }
        }

        /// <summary>
        /// Replays the whole journal into the existing repository and reruns the cleanup, with the
        /// same waiting behaviour as startup.
        /// </summary>
        public void RefreshLockjournalDb()
        {
            Initialize();
        }
        #endregion

        #region Helpers
        /// <summary>
        /// Unknown GUIDs get a fresh entry at the new revision with no holders, so objects that
        /// were never locked still have their revision tracked.
        /// </summary>
        private IEnumerable<LockJournalRecordV14> PerformSetRevision(IEnumerable<Guid> guids, int revisionNumber)
        {
            foreach (Guid guid in guids)
            {
                LockValue info;
                if (!m_Repository.TryGetInfo(guid, out info))
                {
                    info = new LockValue(revisionNumber, Enumerable.Empty<int>());
                }
                else
                {
                    info.Revision = revisionNumber;
                }

                m_Repository.AddOrUpdate(guid, info);
                yield return new LockJournalRecordV14()
                {
                    ObjectId = guid,
                    Revision = info.Revision,
                    WorkspaceIds = info.GetIds().ToArray(),
                };
            }
        }

        /// <summary>
        /// Revision and holder flags come from the current repository entry. IsHeldByOthers is the
        /// negation of CanLock for this workspace.
        /// </summary>
        private IEnumerable<LockInfoDo> GetLockInfosEnum(IEnumerable<Guid> guids, int workspaceId, int workspaceRevision)
        {
            foreach (Guid guid in guids)
            {
                LockValue info;
                if (m_Repository.TryGetInfo(guid, out info))
                {
                    yield return new LockInfoDo()
                    {
                        Guid = guid,
                        Revision = info.Revision,
                        IsUpToDate = IsUpToDate(workspaceRevision, info.Revision),
                        IsHeldByThis = info.Contains(workspaceId),
                        IsHeldByOthers = info.CanLock(workspaceId) == false,
                        Workspaces = info
                    };
                }
            }
        }

        /// <summary>
        /// Revision and the held flags come from the current repository entry, but Workspaces is
        /// encoded from the journal record's ids. If a later record changed the object, the two can
        /// differ. Records whose object is not in the repository are skipped.
        /// </summary>
        private IEnumerable<LockInfoDo> GetLockInfosEnum(IEnumerable<LockJournalRecordV14> lockJournalInfos, int workspaceId, int workspaceRevision)
        {
            foreach (LockJournalRecordV14 journalInfo in lockJournalInfos)
            {
                LockValue info;
                if (m_Repository.TryGetInfo(journalInfo.ObjectId, out info))
                {
                    yield return new LockInfoDo()
                    {
                        Guid = journalInfo.ObjectId,
                        Revision = info.Revision,
                        IsUpToDate = IsUpToDate(workspaceRevision, info.Revision),
                        IsHeldByThis = info.Contains(workspaceId),
                        IsHeldByOthers = info.CanLock(workspaceId) == false,
                        Workspaces = LockValue.Encode(journalInfo.WorkspaceIds)
                    };
                }
            }
        }
        #endregion

        #region IDisposable

        /// <summary>
        /// Releases the reader/writer lock.
        /// </summary>
        public void Dispose()
        {
            // After this, any locking method that tries to enter the disposed lock fails, so calls
            // must stop before Dispose.
            if (m_ReaderWriterLock != null)
            {
                m_ReaderWriterLock.Dispose();
            }
        }

        #endregion
    }
}

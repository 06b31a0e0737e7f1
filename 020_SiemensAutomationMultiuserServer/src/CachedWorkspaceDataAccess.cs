/*
 * Keeps an in-memory dictionary of workspace records in front of another workspace data access
 * object and answers reads from that dictionary. Ninject calls Initialize after construction
 * through IInitializable, which fills the dictionary, and Refresh rebuilds it. Create, path,
 * custom-data, revision and delete calls take the write lock and call the inner object first. They
 * change the dictionary only after that call succeeds, so a call that throws leaves the cache as
 * it was. Lock-owner calls go straight to the inner object and use neither the lock nor the cache.
 */
namespace Siemens.Automation.Multiuser.Server.DataAccess
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Threading;
    using global::Ninject;

    internal sealed class CachedWorkspaceDataAccess : IWorkspaceDataAccess, IInitializable, IDisposable, IRefreshable
    {
        private readonly IWorkspaceDataAccess m_Inner;
        /// <summary>
        /// Keyed by workspace id. The stored objects are the same instances that GetWorkspace hands
        /// out, so in-place edits by UpdatePath and UpdateRevisionNumber reach holders of earlier
        /// results. A custom-data update swaps in a new instance instead.
        /// </summary>
        private readonly Dictionary<int, WorkspaceRecordV15> m_Cache;
        private readonly ReaderWriterLockSlim m_Lock;
        private readonly int m_WorkspaceLockTimeOut;

        public CachedWorkspaceDataAccess(IWorkspaceDataAccess inner, ProjectTimeOutConfig dataAccessTimeOutConfig)
        {
            m_Inner = inner;
            m_WorkspaceLockTimeOut = dataAccessTimeOutConfig.WorkspaceLockTimeOut;
            // With NoRecursion a thread holding this lock cannot enter it again, so locked methods
            // must not call one another.
            m_Lock = new ReaderWriterLockSlim(LockRecursionPolicy.NoRecursion);
            m_Cache = new Dictionary<int, WorkspaceRecordV15>();
        }

        [SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods", Justification = "workspaceRecord will not be null if the inner call succeeds.")]
        public bool TryCreateWorkspace(string machineName, string localPath, out WorkspaceRecordV15 workspaceRecord)
        {
            if (!m_Lock.TryEnterWriteLock(m_WorkspaceLockTimeOut))
            {
                throw new DatabaseBusyException();
            }

            try
            {
                // The record comes from the inner call and is cached only on success;
                // Dictionary.Add throws if the id is already cached.
                if (!m_Inner.TryCreateWorkspace(machineName, localPath, out workspaceRecord))
                {
                    return false;
                }

                m_Cache.Add(workspaceRecord.WorkspaceId, workspaceRecord);
                return true;
            }
            finally
            {
                m_Lock.ExitWriteLock();
            }
        }

        public void UpdatePath(int workspaceId, string machineName, string localPath)
        {
            if (!m_Lock.TryEnterWriteLock(m_WorkspaceLockTimeOut))
            {
                throw new DatabaseBusyException();
            }
            try
            {
                WorkspaceRecordV15 cachedRecord;
                // An unknown id fails from the cache before the database is touched.
                if (!m_Cache.TryGetValue(workspaceId, out cachedRecord))
                {
                    throw new WorkspaceNotFoundException(workspaceId);
                }

                // The cached record is edited only after the inner update returns without
                // throwing.
                m_Inner.UpdatePath(workspaceId, machineName, localPath);
                var record = m_Cache[workspaceId];
                record.LocalPath = localPath;
                record.MachineName = machineName;
            }
            finally
            {
                m_Lock.ExitWriteLock();
            }
        }

        public bool TryGetLockOwner(out int workspacedId)
        {
            return m_Inner.TryGetLockOwner(out workspacedId);
        }

        public void SetLockOwner(int workspaceId)
        {
            m_Inner.SetLockOwner(workspaceId);
        }

        public void ResetLockOwner()
        {
            m_Inner.ResetLockOwner();
        }

        public void Refresh()
        {
            // Clearing first drops entries the database no longer holds, which Initialize alone
            // would keep.
            m_Cache.Clear();
            Initialize();
        }

        public void DeleteWorkspace(int workspaceId)
        {
            if (!m_Lock.TryEnterWriteLock(m_WorkspaceLockTimeOut))
            {
                throw new DatabaseBusyException();
            }
            try
            {
                m_Inner.DeleteWorkspace(workspaceId);
                // The cache entry is removed only after the inner delete succeeds; Remove does
                // nothing for an id that is not cached.
                m_Cache.Remove(workspaceId);
            }
            finally
            {
                m_Lock.ExitWriteLock();
            }
        }

        public List<WorkspaceRecordV15> GetWorkspaces()
        {
            if (!m_Lock.TryEnterReadLock(m_WorkspaceLockTimeOut))
            {
                throw new DatabaseBusyException();
            }
            try
            {
                // ToList copies the values, so later cache changes do not alter the returned list,
                // though the record objects are shared.
                return m_Cache.Values.ToList();
            }
            finally
            {
                m_Lock.ExitReadLock();
            }
        }

        public WorkspaceRecordV15 GetWorkspace(int workspaceId)
        {
            if (!m_Lock.TryEnterReadLock(m_WorkspaceLockTimeOut))
            {
                throw new DatabaseBusyException();
            }
            try
            {
                WorkspaceRecordV15 record;
                if (!m_Cache.TryGetValue(workspaceId, out record))
                {
                    throw new WorkspaceNotFoundException(workspaceId);
                }
                return record;
            }
            finally
            {
                m_Lock.ExitReadLock();
            }
        }

        public Guid UpdateWorkspaceCustomData(int workspaceId, string customData, Guid changeTicket)
        {
            if (!m_Lock.TryEnterWriteLock(m_WorkspaceLockTimeOut))
            {
                throw new DatabaseBusyException();
            }
            Guid newTicket;
            try
            {
                WorkspaceRecordV15 record;
                if (!m_Cache.TryGetValue(workspaceId, out record))
                {
                    throw new WorkspaceNotFoundException(workspaceId);
                }

                // If the inner call throws, the cached record stays unchanged; on success the
                // returned ticket is stored with the new data.
                newTicket = m_Inner.UpdateWorkspaceCustomData(workspaceId, customData, changeTicket);
                ReplaceRecord(workspaceId, customData, newTicket, record);
            }
            finally
            {
                m_Lock.ExitWriteLock();
            }

            return newTicket;
        }

        /// <summary>
        /// Builds a fresh record with the new data and ticket and copies every other field from the
        /// cached one, leaving the old instance untouched.
        /// </summary>
        private void ReplaceRecord(int workspaceId, string customData, Guid newTicket, WorkspaceRecordV15 entry)
        {
            m_Cache.Remove(workspaceId);
            var newRecord = new WorkspaceRecordV15
            {
                CustomData = customData,
                CustomdataChangeTicket = newTicket,
                LastAccessTime = entry.LastAccessTime,
                LocalPath = entry.LocalPath,
                MachineName = entry.MachineName,
                PreviousRevision = entry.PreviousRevision,
                Revision = entry.Revision,
                WorkspaceId = entry.WorkspaceId
            };
            m_Cache.Add(workspaceId, newRecord);
        }

        public void UpdateRevisionNumber(int workspaceId, int revisionNumber)
        {
            if (!m_Lock.TryEnterWriteLock(m_WorkspaceLockTimeOut))
            {
                throw new DatabaseBusyException();
            }

            try
            {
                WorkspaceRecordV15 cachedRecord;
                if (!m_Cache.TryGetValue(workspaceId, out cachedRecord))
                {
                    throw new WorkspaceNotFoundException(workspaceId);
                }

                // Example: revision 5 updated to 7 leaves PreviousRevision 5 and Revision 7; a
                // second call with 7 returns here, so PreviousRevision stays 5.
                if (cachedRecord.Revision == revisionNumber)
                {
                    return;
                }

                m_Inner.UpdateRevisionNumber(workspaceId, revisionNumber);
                cachedRecord.PreviousRevision = cachedRecord.Revision;
                cachedRecord.Revision = revisionNumber;
            }
            finally
            {
                m_Lock.ExitWriteLock();
            }
        }

        /// <summary>
        /// The indexer overwrites any record already cached under the same id; this method takes no
        /// lock and removes nothing.
        /// </summary>
        public void Initialize()
        {
            var values = m_Inner.GetWorkspaces();
            foreach (var value in values)
            {
                m_Cache[value.WorkspaceId] = value;
            }
        }

        /// <summary>
        /// Disposes only the lock; the inner object is left as it is.
        /// </summary>
        public void Dispose()
        {
            m_Lock.Dispose();
        }
    }
}

/*
 * Wraps another lock journal store and remembers the rows of the last GetFrom call that returned
 * any, keyed by that call's start position. A later GetFrom with the same position returns the
 * remembered list without asking the wrapped store. Append and Flatten pass through to the wrapped
 * store and then drop the remembered result, because the journal has changed. GetAll and
 * GetNewerThan pass straight through.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Siemens.Automation.Multiuser.Server.DataAccess
{
    public class CachingLockJournalDataAccess : ILockJournalDataAccess
    {
        /// <summary>
        /// Int64.MinValue marks that nothing is cached; the constructor and ClearCache both set it.
        /// </summary>
        private long m_LastNonEmptySyncStartPosition;
        private IList<LockJournalRecordV14> m_LastNonEmptySyncResultList;

        private readonly ILockJournalDataAccess m_LockJournalDataAccess;

        public CachingLockJournalDataAccess(ILockJournalDataAccess lockJournalDataAccess)
        {
            m_LockJournalDataAccess = lockJournalDataAccess;
            m_LastNonEmptySyncStartPosition = Int64.MinValue;
            m_LastNonEmptySyncResultList = new List<LockJournalRecordV14>();
        }

        public IEnumerable<LockJournalRecordV14> GetAll()
        {
            return m_LockJournalDataAccess.GetAll();
        }

        public IEnumerable<LockJournalRecordV14> GetFrom(long position, int numberOfRowsToRead)
        {
            // Only the position is compared. On a hit numberOfRowsToRead is ignored, so the stored
            // list comes back even if its count differs from the count asked for now.
            if (position == m_LastNonEmptySyncStartPosition)
            {
                return GetFromCache();
            }

            return GetFromDataBase(position, numberOfRowsToRead);
        }


        public IEnumerable<Guid> GetNewerThan(int revision)
        {
            return m_LockJournalDataAccess.GetNewerThan(revision);
        }

        public long Append(LockJournalRecordV14[] lockDataArray)
        {
            if (lockDataArray == null)
            {
                throw new ArgumentNullException(nameof(lockDataArray));
            }
            
            long lastManagedJournalEntryId = m_LockJournalDataAccess.Append(lockDataArray);
            ClearCache();

            return lastManagedJournalEntryId;
        }

        public LockJournalMinMaxPositionInfo Flatten(IEnumerable<LockJournalRecordV14> allLockData)
        {
            LockJournalMinMaxPositionInfo lockJournalMinMaxPositionInfo = m_LockJournalDataAccess.Flatten(allLockData);
            ClearCache();

            return lockJournalMinMaxPositionInfo;
        }

        private IEnumerable<LockJournalRecordV14> GetFromDataBase(long position, int numberOfRowsToRead)
        {
            List<LockJournalRecordV14> result = m_LockJournalDataAccess.GetFrom(position, numberOfRowsToRead).ToList();
            // Empty reads are not cached. Polling a position past the end of the journal keeps
            // querying the wrapped store, while the last non-empty result stays cached.
            if (result.Any())
            {
                m_LastNonEmptySyncStartPosition = position;
                m_LastNonEmptySyncResultList = result;
            }
            return result;
        }

        private IEnumerable<LockJournalRecordV14> GetFromCache()
        {
            return m_LastNonEmptySyncResultList;
        }

        private void ClearCache()
        {
            m_LastNonEmptySyncStartPosition = Int64.MinValue;
            // This replaces the list instead of clearing it in place. A list already handed out by
            // an earlier GetFrom call stays as it was, because callers hold that same list.
            m_LastNonEmptySyncResultList = new List<LockJournalRecordV14>();
        }
    }
}

/*
 * Answers lock journal sync requests from a cached range of known journal positions, reading and
 * writing the records through ILockJournalDataAccess. The minimum and maximum start at 0 and are
 * updated by a fully enumerated GetAll, by Append and by Flatten. TrySyncLockInfos therefore only
 * sees storage changes made through these calls. It checks a caller's position against that range
 * before reading at most one page from storage.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Siemens.Automation.Multiuser.Server.DataAccess
{
    public class LockJournalDataProvider : ILockJournalDataProvider
    {
        private long m_MinimumJournalPosition;
        private long m_MaximumJournalPosition;

        /// <summary>
        /// Largest number of records one sync returns; one extra row is requested to tell whether
        /// more remain.
        /// </summary>
        private const int s_MaxAllowedPageSize = 165000;

        private readonly ILockJournalDataAccess m_LockJournalDataAccess;

        public LockJournalDataProvider(ILockJournalDataAccess lockJournalDataAccess)
        {
            m_LockJournalDataAccess = lockJournalDataAccess;
            m_MinimumJournalPosition = 0;
            m_MaximumJournalPosition = 0;
        }

        /// <summary>
        /// The bounds are set only once the caller has enumerated to the end: the first record read
        /// becomes the minimum and the last the maximum, and an empty journal sets both to 0.
        /// </summary>
        public IEnumerable<LockJournalRecordV14> GetAll()
        {
            long? minimumPosition = null;
            long? maximumPosition = null;

            foreach (var record in m_LockJournalDataAccess.GetAll())
            {
                maximumPosition = record.Position;
                minimumPosition = minimumPosition ?? record.Position;
                yield return record;
            }

            m_MinimumJournalPosition = minimumPosition ?? 0;
            m_MaximumJournalPosition = maximumPosition ?? 0;
        }

        public void Append(LockJournalRecordV14[] lockDataArray)
        {
            if (lockDataArray == null)
            {
                throw new ArgumentNullException("lockDataArray");
            }

            // Returning early keeps the stored maximum, since the data access would report 0 for
            // an empty array.
            if (lockDataArray.Length == 0)
            {
                return;
            }

            m_MaximumJournalPosition = m_LockJournalDataAccess.Append(lockDataArray);
        }

        public IEnumerable<Guid> GetNewerThan(int revision)
        {
            return m_LockJournalDataAccess.GetNewerThan(revision);
        }

        public void Flatten(IEnumerable<LockJournalRecordV14> allLockData)
        {
            var minMax = m_LockJournalDataAccess.Flatten(allLockData);

            m_MinimumJournalPosition = minMax.MinimumPosition;
            m_MaximumJournalPosition = minMax.MaximumPosition;
        }

        /// <summary>
        /// With bounds 5 to 7: from 3 fails and points to 5, from 9 succeeds with nothing and
        /// points to 8, and from 6 reads rows 6 and 7 and points to 8.
        /// </summary>
        public LockJournalSyncResult TrySyncLockInfos(long fromJournalPosition)
        {
            if (fromJournalPosition < m_MinimumJournalPosition)
            {
                return new LockJournalSyncResult()
                {
                    Succeed = false,
                    HasMore = false,
                    LastSyncPosition = m_MinimumJournalPosition,
                    LockJournalInfos = new LockJournalRecordV14[0],
                };
            }

            if (fromJournalPosition > m_MaximumJournalPosition)
            {
                return new LockJournalSyncResult()
                {
                    Succeed = true,
                    HasMore = false,
                    LastSyncPosition = m_MaximumJournalPosition + 1,
                    LockJournalInfos = new LockJournalRecordV14[0],
                };
            }

            // get one more record than permitted to detect, if paging is neccessary
            var lockJournalInfos = m_LockJournalDataAccess.GetFrom(fromJournalPosition, s_MaxAllowedPageSize + 1).ToArray();

            // just take the part up to max allowed page size
            var lockJournalInfosAllowedPage = lockJournalInfos.Take(s_MaxAllowedPageSize).ToArray();
            // HasMore is set only when the extra row came back; with no rows the caller keeps its
            // own position.
            return new LockJournalSyncResult
            {
                Succeed = true,
                HasMore = lockJournalInfos.Length > s_MaxAllowedPageSize,
                LastSyncPosition = lockJournalInfosAllowedPage.Length != 0 ? lockJournalInfosAllowedPage.Last().Position + 1 : fromJournalPosition,
                LockJournalInfos = lockJournalInfosAllowedPage
            };
        }
    }
}

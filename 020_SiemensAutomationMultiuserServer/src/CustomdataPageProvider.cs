/*
 * Serves custom data to clients in pages ordered by Id, and caches the lowest and highest row Id
 * as the valid sync range. Initialize must run first: it purges nulled rows and loads both bounds,
 * which otherwise stay 0. Add, RemoveAllBy and BatchRemove write through the data access and then
 * refresh the bounds from the table. GetNext uses the bounds to decide whether a client position
 * lies before, after or inside the stored range.
 */
using System;
using System.Linq;

namespace Siemens.Automation.Multiuser.Server.DataAccess
{
    internal class CustomdataPageProvider : ICustomdataPageProvider
    {
        private long m_MinimumPosition;
        private long m_MaximumPosition;
        readonly ICustomdataDataAccess m_CustomdataDataAccess;
        /// <summary>
        /// Largest number of records in one page; GetNext asks for one more to learn whether more
        /// remain.
        /// </summary>
        internal const int MaxAllowedPageSize = 1024;

        public CustomdataPageProvider(ICustomdataDataAccess customdataDataAccess)
        {
            m_CustomdataDataAccess = customdataDataAccess;
            m_MinimumPosition = 0;
            m_MaximumPosition = 0;
        }

        public void Initialize()
        {
            long? minimumId = null;
            long? maximumId = null;

            // Runs before the bounds are read, so rows that were already replaced do not widen the
            // range.
            m_CustomdataDataAccess.CleanUp();

            // min and max are queried only on a non-empty table; an empty table leaves both bounds
            // at 0.
            if (m_CustomdataDataAccess.GetTotalNumber() > 0)
            {
                maximumId = m_CustomdataDataAccess.GetLatestRecordId();
                minimumId = m_CustomdataDataAccess.GetLowestRecordId();
            }

            m_MinimumPosition = minimumId ?? 0;
            m_MaximumPosition = maximumId ?? 0;
        }

        /// <summary>
        /// Returns the new highest Id after a successful batch, or 0 when the batch was rejected or
        /// empty; a result of 0 leaves the bounds unchanged.
        /// </summary>
        public long Add(CustomdataRecord[] records)
        {
            if (m_CustomdataDataAccess.Add(records) == 0)
            {
                return 0;
            }

            m_MaximumPosition = m_CustomdataDataAccess.GetLatestRecordId();

            return m_MaximumPosition;
        }

        public CustomdataRecord[] Get(Guid guid) => m_CustomdataDataAccess.Get(guid);

        public System.Collections.Generic.IReadOnlyList<CustomdataRecord> Get(System.Collections.Generic.IReadOnlyCollection<Guid> guids) => m_CustomdataDataAccess.Get(guids);

        public long Add(CustomdataRecord record)
        {
            if(m_CustomdataDataAccess.Add(record) == 0)
            {
                return 0;
            }

            m_MaximumPosition = m_CustomdataDataAccess.GetLatestRecordId();

            return m_MaximumPosition;
        }

        public void RemoveAllBy(Guid guid)
        {
            if (!m_CustomdataDataAccess.Get(guid).Any())
            {
                return;
            }

            m_CustomdataDataAccess.RemoveAllBy(guid);
            m_MaximumPosition = m_CustomdataDataAccess.GetLatestRecordId();
            m_MinimumPosition = m_CustomdataDataAccess.GetLowestRecordId();
        }

        public void BatchRemove(CustomdataRecord[] records)
        {
            m_CustomdataDataAccess.BatchRemove(records);
            m_MinimumPosition = m_CustomdataDataAccess.GetLowestRecordId();
            m_MaximumPosition = m_CustomdataDataAccess.GetLatestRecordId();
        }

        public System.Collections.Generic.IEnumerable<CustomdataRecord> GetNewerThan(long id) => m_CustomdataDataAccess.GetNewerThan(id);

        public CustomdataPage GetNext(long currentId)
        {
            // A position below the oldest stored Id cannot be served. The page reports failure and
            // gives the minimum as the next position.
            if (currentId < m_MinimumPosition)
            {
                return GetLowestEmptyCustomdataPage();
            }

            // Past the newest Id there is nothing to send, so the page is empty and successful and
            // points one past the maximum; a maximum of 40 gives 41.
            if (currentId > m_MaximumPosition)
            {
                return GetLatestCustomdataPage();
            }

            // Example with minimum 1, maximum 3000 and currentId 100: up to 1025 rows from Id 100
            // are read, the first 1024 are returned, and HasMore is true when the 1025th row
            // exists. Pages can include replaced rows with empty CustomData.
            var records = m_CustomdataDataAccess.GetFrom(currentId, MaxAllowedPageSize + 1).ToArray();

            var returnedRecords = records.Take(MaxAllowedPageSize).ToArray();

            // LastSyncPosition is one past the last returned record.
            // Example: records 10..15 give 16.
            return new CustomdataPage
            {
                Succeeded = true,
                HasMore = records.Length > MaxAllowedPageSize,
                LastSyncPosition = returnedRecords.Length == 0 ? currentId : returnedRecords.Last().Id + 1,
                Records = returnedRecords
            };
        }

        CustomdataPage GetLatestCustomdataPage()
        {
            return new CustomdataPage
            {
                Succeeded = true,
                HasMore = false,
                LastSyncPosition = m_MaximumPosition + 1,
                Records = Array.Empty<CustomdataRecord>()
            };
        }

        CustomdataPage GetLowestEmptyCustomdataPage()
        {
            return new CustomdataPage
            {
                Succeeded = false,
                HasMore = false,
                LastSyncPosition = m_MinimumPosition,
                Records = Array.Empty<CustomdataRecord>()
            };
        }
    }
}

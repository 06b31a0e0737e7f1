/*
 * Stores lock journal records in the lockjournal.db database that DbStorage locates, running SQL
 * from an ILockJournalQueryProvider through the base class's QueryExecuter. On write, each
 * record's object Guid becomes a byte array and its workspace ids are packed into one byte blob.
 * On read, rows are turned back into records by looking up columns with the provider's names.
 * Append and Flatten both report positions taken from the scalar each insert query returns, and
 * Flatten empties the table before writing its records in the same call.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Siemens.Automation.Multiuser.Server.DataAccess
{
    internal class LockJournalDataAccess : DataAccessBase, ILockJournalDataAccess
    {
        private readonly ILockJournalQueryProvider m_QueryProvider;

        /// <summary>
        /// The base class opens the database file at the path DbStorage gives for lockjournal.db;
        /// the query provider supplies every SQL statement used afterwards.
        /// </summary>
        public LockJournalDataAccess(DbStorage dbStorage, ILockJournalQueryProvider queryProvider, IDatabaseUpgrader dbUpgrader)
            : base(dbStorage.GetDbPath("lockjournal.db"), dbUpgrader)
        {
            m_QueryProvider = queryProvider;
        }

        protected override void CreateTable()
        {
            Query createTableQuery = m_QueryProvider.CreateLockJournalTableQuery();
            QueryExecuter.ExecuteNonQuery(createTableQuery);
        }

        /// <summary>
        /// Select is deferred, so rows are mapped to records only as the caller enumerates the
        /// result.
        /// </summary>
        public IEnumerable<LockJournalRecordV14> GetAll()
        {
            Query insertQuery = m_QueryProvider.GetAllQuery();
            var lockDataArray = QueryExecuter.ExecuteReader(insertQuery);

            return lockDataArray.Select(RowToProjectRecord);
        }

        /// <summary>
        /// The provider's query selects rows at or after the position in ascending order; the row
        /// count is handed to the executor together with that SQL and its parameters.
        /// </summary>
        public IEnumerable<LockJournalRecordV14> GetFrom(long position, int numberOfRowsToRead)
        {
            Query getFromQuery = m_QueryProvider.GetFromQuery(position);
            var lockDataArray = QueryExecuter.ExecuteReader(getFromQuery.Sql, numberOfRowsToRead, getFromQuery.Parameters.ToArray());

            return lockDataArray.Select(RowToProjectRecord);
        }

        public IEnumerable<Guid> GetNewerThan(int revision)
        {
            Query insertQuery = m_QueryProvider.GetNewerThanQuery(revision);
            var objectIds = QueryExecuter.ExecuteReader(insertQuery.Sql, insertQuery.Parameters.ToArray());

            // Each returned row holds only the object id column, read back from its byte blob into
            // a Guid.
            return objectIds.Select(item => new Guid((byte[])item[m_QueryProvider.GetColumnName(LockJournalColumn.ObjectId)]));
        }

        /// <summary>
        /// Builds one insert per record in array order and returns the scalar of the last one,
        /// which LastOrDefault makes 0 for an empty array; e.g. three records stored as rows 10, 11
        /// and 12 return 12.
        /// </summary>
        public long Append(LockJournalRecordV14[] lockDataArray)
        {
            if (lockDataArray == null)
            {
                throw new ArgumentNullException("lockDataArray");
            }

            var createQueries = new Query[lockDataArray.Length];
            for (int i = 0; i < lockDataArray.Length; i++)
            {
                var lockData = lockDataArray[i];
                createQueries[i] = m_QueryProvider.CreateLockJournalQuery(lockData.ObjectId.ToByteArray(), lockData.Revision, IntArrayToByteArray(lockData.WorkspaceIds.ToArray()));
            }

            long[] lastInsertedRowIds = QueryExecuter.ExecuteScalar<long>(createQueries).ToArray();
            return lastInsertedRowIds.LastOrDefault();
        }

        public LockJournalMinMaxPositionInfo Flatten(IEnumerable<LockJournalRecordV14> allLockData)
        {
            // The first result belongs to the delete query, which has no scalar and reads as 0.
            var positions = QueryExecuter.ExecuteScalar<long>(FlattenQueries(allLockData)).Skip(1);

            // Both stay 0 when nothing is written, otherwise the minimum starts from the first
            // position; with rows 5, 6, 7 the result is (5, 7).
            long minPostion = 0;
            long maxPosition = 0;
            bool isFirstPosition = true;
            foreach (long position in positions)
            {
                minPostion = isFirstPosition ? position : Math.Min(minPostion, position);
                isFirstPosition = false;
                maxPosition = Math.Max(maxPosition, position);
            }

            return new LockJournalMinMaxPositionInfo(minPostion, maxPosition);
        }

        protected override int DefaultDatabaseVersion
        {
            get { return DbVersions.CurrentVersion.MaxVersionProject; }
        }

        /// <summary>
        /// Yields the delete first and then one insert per record, so the table is cleared before
        /// the new rows arrive; Flatten relies on this order when it skips the first result.
        /// </summary>
        private IEnumerable<Query> FlattenQueries(IEnumerable<LockJournalRecordV14> allLockData)
        {
            yield return m_QueryProvider.DeleteTableQuery();

            foreach (var lockData in allLockData)
            {
                yield return m_QueryProvider.CreateLockJournalQuery(lockData.ObjectId.ToByteArray(), lockData.Revision, IntArrayToByteArray(lockData.WorkspaceIds.ToArray()));
            }
        }

        /// <summary>
        /// Convert is used for Position and Revision so that whichever integer type the reader
        /// returns fits the record's long and int.
        /// </summary>
        private LockJournalRecordV14 RowToProjectRecord(IDictionary<string, object> tableRecord)
        {
            return new LockJournalRecordV14()
            {
                Position = Convert.ToInt64(tableRecord[m_QueryProvider.GetColumnName(LockJournalColumn.Position)]),
                ObjectId = new Guid((byte[])tableRecord[m_QueryProvider.GetColumnName(LockJournalColumn.ObjectId)]),
                Revision = Convert.ToInt32(tableRecord[m_QueryProvider.GetColumnName(LockJournalColumn.Revision)]),
                WorkspaceIds = ByteArrayToIntArray((byte[])tableRecord[m_QueryProvider.GetColumnName(LockJournalColumn.WorkspaceIds)])
            };
        }

        /// <summary>
        /// Reverses IntArrayToByteArray: every four bytes become one int in the machine's byte
        /// order, so 8 bytes give 2 workspace ids.
        /// </summary>
        private static int[] ByteArrayToIntArray(byte[] byteArray)
        {
            var intArray = new int[byteArray.Length / sizeof(int)];
            Buffer.BlockCopy(byteArray, 0, intArray, 0, byteArray.Length);
            return intArray;
        }

        /// <summary>
        /// Packs the ids back to back, four bytes each in the machine's byte order; ids {1, 2}
        /// become 8 bytes.
        /// </summary>
        private static byte[] IntArrayToByteArray(int[] intArray)
        {
            var byteArray = new byte[intArray.Length * sizeof(int)];
            Buffer.BlockCopy(intArray, 0, byteArray, 0, byteArray.Length);
            return byteArray;
        }
    }
}

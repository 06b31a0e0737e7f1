/*
 * Keeps revision history in the SQLite database history.db: one History row per revision, the
 * objects changed in it, and notes attached to it. Changes reach a revision in three steps that
 * must run in order. PrepareQueueingChangeData creates a per-workspace staging table
 * tmpChangeData{workspaceId}, QueueChangeData may be called any number of times to add rows to it,
 * and CreateHistory writes the History row, copies the staged rows into ChangeData under the new
 * revision and drops the staging table in one transaction. Object guids and name or type strings
 * are stored once each in Guids and Strings and referenced by id, and the read methods join those
 * ids back to values.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Text;
using Siemens.Automation.Multiuser.Server.Common.Utilities;

namespace Siemens.Automation.Multiuser.Server.DataAccess
{
    /// <summary>
    /// History data access
    /// </summary>
    internal sealed class HistoryDataAccess : DataAccessBase, IHistoryDataAccess
    {
        #region Properties
        /// <summary>
        /// Gets the default version number of database.
        /// </summary>
        protected override int DefaultDatabaseVersion { get { return DbVersions.CurrentVersion.MaxVersionProject; } }
        #endregion

        #region Constructor
        /// <summary>
        /// ctor
        /// </summary>
        /// <param name="dbStorage"></param>
        public HistoryDataAccess(DbStorage dbStorage, IDatabaseUpgrader dbUpgrader)
            : base(dbStorage.GetDbPath("history.db"), dbUpgrader)
        {
        }
        #endregion

        #region Public functions
        /// <summary>
        /// Both statements run in one transaction and are committed only together.
        /// </summary>
        public void CreateHistory(int revision, int workspaceId, string customData)
        {
            using (var transaction = QueryExecuter.BeginTransaction())
            {
                transaction.ExecuteNonQuery(@"
                    INSERT INTO History ( 
                        Revision, 
                        WorkspaceId, 
                        CustomData
                    ) 
                    VALUES (@Revision, @WorkspaceId, @CustomData );",
                    new QueryParameter("Revision", revision),
                    new QueryParameter("WorkspaceId", workspaceId),
                    new QueryParameter("CustomData", customData));

                // CREATE TABLE IF NOT EXISTS lets this succeed when no queue was prepared for the
                // workspace; the copy then reads an empty table and adds no change rows. revision
                // and workspaceId are ints, so inlining them only puts their decimal form into the
                // SQL text.
                transaction.ExecuteNonQuery($@"
                    CREATE TABLE IF NOT EXISTS tmpChangeData{workspaceId} (
                            GuidId INTEGER, 
                            ChangeType INTEGER DEFAULT 0,
                            ObjectNameId INTEGER,
                            ObjectTypeId INTEGER
                    );

                    INSERT INTO ChangeData (
                        Revision,
                        GuidId,
                        ChangeType,
                        ObjectNameId,
                        ObjectTypeId
                    )
                    SELECT {revision},
                           GuidId,
                           ChangeType,
                           ObjectNameId,
                           ObjectTypeId
                    FROM tmpChangeData{workspaceId} ;

                    DROP TABLE IF EXISTS tmpChangeData{workspaceId};
                ");

                transaction.Commit();
            }
        }

        /// <summary>
        /// Dropping any earlier staging table first discards rows that were queued and never
        /// committed by CreateHistory. The table is an ordinary table rather than a SQLite
        /// TEMPORARY one, so it stays in the database file until CreateHistory or
        /// ClearQueuedChangeData drops it.
        /// </summary>
        public void PrepareQueueingChangeData(int workspaceId)
        {
            QueryExecuter.ExecuteNonQuery($@"

                DROP TABLE IF EXISTS tmpChangeData{workspaceId};

                CREATE TABLE tmpChangeData{workspaceId} (
                    GuidId INTEGER, 
                    ChangeType INTEGER DEFAULT 0,
                    ObjectNameId INTEGER,
                    ObjectTypeId INTEGER,
                    FOREIGN KEY (GuidId) REFERENCES Guids(GuidId),
                    FOREIGN KEY (ObjectNameId) REFERENCES Strings(StringId),                        
                    FOREIGN KEY (ObjectTypeId) REFERENCES Strings(StringId)                        
                );
            ");
        }

        /// <summary>
        /// Discards the queued rows without creating a revision; IF EXISTS makes this a no-op when
        /// nothing was prepared.
        /// </summary>
        public void ClearQueuedChangeData(int workspaceId)
        {
            QueryExecuter.ExecuteNonQuery($"DROP TABLE IF EXISTS tmpChangeData{workspaceId};");
        }

        public void QueueChangeData(int workspaceId, ChangeDataRecord[] changes)
        {
            // A null array is treated as no changes.
            changes = changes ?? new ChangeDataRecord[0];
            using (TransactionalQueryExecutor transaction = QueryExecuter.BeginTransaction())
            {
                // check if temp table is available.
                try
                {
                    // Probe read: a missing staging table makes SQLite fail with the generic Error
                    // result code. That failure is turned into a dedicated exception, which tells
                    // the caller that PrepareQueueingChangeData was not called for this workspace.
                    transaction.ExecuteNonQuery($"SELECT * FROM tmpChangeData{workspaceId} LIMIT 1");
                }
                catch (SQLiteException e) when (e.ResultCode == SQLiteErrorCode.Error)
                {
                    throw new ChangeDataQueueNotPreparedDataAccessException("Temporary change data table not found", e);
                }
                // insert guids into main table if not exists
                IDictionary<Guid, long> guidIds = InsertGuids(transaction, changes.Select(c => c.ObjectId));

                // insert strings into main table if not exists
                IDictionary<string, long> stringIds = InsertStrings(transaction, changes.Select(c => c.ObjectName).Concat(changes.Select(c => c.ObjectType)));

                // insert change data into temporary table
                InsertTemporaryChangeData(transaction, workspaceId, changes, guidIds, stringIds);

                // Commit is reached only after all three steps succeed. The order matters:
                // InsertTemporaryChangeData looks up each change's guid and strings in the
                // dictionaries built by the two inserts before it.
                transaction.Commit();
            }
        }

        /// <summary>
        /// The revision range is half-open, so from 5 to 8 returns revisions 5, 6 and 7. History
        /// rows and their guids are read by two separate queries and matched in memory by revision.
        /// </summary>
        public List<HistoryRecord> GetHistory(int fromRevision, int toRevision)
        {
            var history = new List<HistoryRecord>();

            QueryExecuter.ExecuteReader(
                new Query(@"
                    SELECT WorkspaceId, Revision, CustomData 
                    FROM History 
                    WHERE 
                        Revision >= @FromRevision AND 
                        Revision < @ToRevision ;",
                    new QueryParameter("FromRevision", fromRevision),
                    new QueryParameter("ToRevision", toRevision)),
                reader => { history.Add(ReadHistoryRecord(reader)); });

            IEnumerable<IDictionary<string, object>> guids = QueryExecuter.ExecuteReader(
                new Query(@"
                    SELECT Revision, Guid 
                    FROM ChangeData 
                    JOIN Guids ON Guids.GuidId = ChangeData.GuidId 
                    WHERE 
                        Revision >= @FromRevision AND 
                        Revision < @ToRevision ;",
                    new QueryParameter("FromRevision", fromRevision),
                    new QueryParameter("ToRevision", toRevision)));

            // Groups guids by revision; for example rows (5,A), (5,B), (7,C) give 5 -> [A,B] and 7
            // -> [C].
            var objectChanged = new Dictionary<int, List<Guid>>();
            foreach (var row in guids)
            {
                var revision = Convert.ToInt32(row["Revision"]);
                var guid = new Guid((byte[])row["Guid"]);
                if (!objectChanged.ContainsKey(revision))
                {
                    objectChanged.Add(revision, new List<Guid>());
                }
                objectChanged[revision].Add(guid);
            }

            // Every returned record gets a Guids array, and a revision with no change rows gets an
            // empty array rather than null. Guids whose revision has no History row in the result
            // are not attached to anything.
            foreach (var h in history)
            {
                if (objectChanged.ContainsKey(h.Revision))
                {
                    h.Guids = objectChanged[h.Revision].ToArray();
                }
                else
                {
                    h.Guids = new Guid[0];
                }
            }
            return history;
        }


        /// <summary>
        /// Returns null when the revision has no History row; otherwise the record with every guid
        /// changed in that revision, possibly none.
        /// </summary>
        public HistoryRecord GetHistory(int revision)
        {
            HistoryRecord record = null;
            QueryExecuter.ExecuteReader(
                new Query(@"
                    SELECT WorkspaceId, Revision, CustomData 
                    FROM History 
                    WHERE Revision = @Revision;",
                    new QueryParameter("Revision", revision)),
                reader => { record = ReadHistoryRecord(reader); });
            // Revision is the primary key of History, so at most one row sets record.
            if (record == null)
            {
                return null;
            }

            var guids = new List<Guid>();
            QueryExecuter.ExecuteReader(
                new Query(@"
                    SELECT Guid 
                    FROM ChangeData 
                    JOIN Guids ON Guids.GuidId = ChangeData.GuidId 
                    WHERE Revision = @Revision; ",
                    new QueryParameter("Revision", revision)),
                reader => { guids.Add(ReadGuid(reader)); });

            record.Guids = guids.ToArray();

            return record;
        }

        /// <summary>
        /// Pages through one revision's changes, returning at most limit rows. ChangeId &gt;=
        /// minimumChangeId is inclusive, so passing the last seen ChangeId returns that row again.
        /// The string joins are LEFT JOINs because ObjectNameId and ObjectTypeId may be NULL;
        /// ReadString then yields an empty string, so a change queued with a null name reads back
        /// with an empty one.
        /// </summary>
        public List<ChangeDataRecord> GetChanges(int revision, long minimumChangeId, int limit)
        {
            var records = new List<ChangeDataRecord>();
            QueryExecuter.ExecuteReader(
                new Query(@"
                    SELECT 
                        ChangeId, 
                        Strings1.String AS ObjectName, 
                        Strings2.String AS ObjectType, 
                        ChangeType, 
                        Guid 
                    FROM ChangeData 
                        JOIN Guids ON ChangeData.GuidId = Guids.GuidId 
                        LEFT JOIN Strings AS Strings1 ON Strings1.StringId = ChangeData.ObjectNameId 
                        LEFT JOIN Strings AS Strings2 ON Strings2. StringId = ChangeData.ObjectTypeId 
                    WHERE 
                        Revision = @Revision AND 
                        ChangeId >= @MinimumChangeId
                    LIMIT @Limit; ",
                    new QueryParameter("Revision", revision),
                    new QueryParameter("MinimumChangeId", minimumChangeId),
                    new QueryParameter("Limit", limit)),
                reader => { records.Add(ReadChangeDataRecord(reader)); });

            return records;
        }

        public void CreateRevisionNote(int revision, string createdBy, DateTime creationDate, string text)
        {
            // Local and Unspecified kinds are rejected, so only DateTimeKind.Utc values are
            // stored.
            if (creationDate.Kind != DateTimeKind.Utc)
            {
                throw new ArgumentException("Value must be an utc value", nameof(creationDate));
            }

            try
            {
                QueryExecuter.ExecuteNonQuery(
                    new Query(@"
                        INSERT INTO RevisionNotes (
                            Revision, 
                            CreationDate, 
                            CreatedBy, 
                            Text
                        ) 
                        VALUES (
                            @Revision, 
                            @CreationDate, 
                            @CreatedBy, 
                            @Text 
                        );",
                        new QueryParameter("Revision", revision),
                        new QueryParameter("CreatedBy", createdBy),
                        new QueryParameter("CreationDate", creationDate),
                        new QueryParameter("Text", text)));
            }
            catch (SQLiteException e) when (e.ResultCode == SQLiteErrorCode.Constraint)
            {
                // Any constraint failure on this insert is reported as a missing revision. The
                // foreign key from RevisionNotes to History(Revision) is the constraint that
                // rejects an unknown revision number.
                throw new RevisionRecordNotFoundException($"Revision {revision} does not exist", e);
            }
        }

        /// <summary>
        /// Same paging rule as GetChanges: NoteId &gt;= minimumNoteId is inclusive, and at most
        /// limit notes are returned.
        /// </summary>
        public List<RevisionNoteRecord> GetRevisionNotes(int revision, long minimumNoteId, int limit)
        {
            var records = new List<RevisionNoteRecord>();

            QueryExecuter.ExecuteReader(
                new Query(@"
                    SELECT 
                        NoteId, 
                        Revision,     
                        CreationDate, 
                        CreatedBy, 
                        Text 
                    FROM RevisionNotes 
                    WHERE 
                        Revision = @Revision AND 
                        NoteId >= @MinimumNoteId 
                    LIMIT @Limit; ",
                    new QueryParameter("Revision", revision),
                    new QueryParameter("MinimumNoteId", minimumNoteId),
                    new QueryParameter("Limit", limit)),
                reader => { records.Add(ReadRevisionNoteRecord(reader)); });

            return records;
        }
        #endregion

        #region DataAccessBase implementation
        /// <summary>
        /// Builds the schema of a new database. Guids and Strings are lookup tables in which the
        /// UNIQUE constraint keeps each value once, and ChangeData refers to them by id. Guid
        /// values are the 16 bytes from Guid.ToByteArray. ChangeData may reference Strings before
        /// Strings is declared, because SQLite resolves foreign key targets only when rows are
        /// written.
        /// </summary>
        protected override void CreateTable()
        {
            QueryExecuter.ExecuteNonQuery(@"

                CREATE TABLE History (
                    Revision INTEGER NOT NULL PRIMARY KEY UNIQUE, 
                    WorkspaceId INTEGER,
                    CustomData TEXT
                );

                CREATE TABLE Guids (
                    GuidId INTEGER PRIMARY KEY NOT NULL, 
                    Guid BLOB UNIQUE NOT NULL
                );

                CREATE TABLE ChangeData (
                    ChangeId INTEGER NOT NULL PRIMARY KEY, 
                    Revision INTEGER, 
                    GuidId INTEGER, 
                    ChangeType INTEGER DEFAULT 0, 
                    ObjectNameId INTEGER, 
                    ObjectTypeId INTEGER, 
                    FOREIGN KEY (Revision) REFERENCES History(Revision),
                    FOREIGN KEY (GuidId) REFERENCES Guids(GuidId),  
                    FOREIGN KEY (ObjectNameId) REFERENCES Strings(StringId), 
                    FOREIGN KEY (ObjectTypeId) REFERENCES Strings(StringId)  
                );

                CREATE TABLE RevisionNotes (
                    NoteId INTEGER NOT NULL PRIMARY KEY, 
                    Revision INTEGER, 
                    CreatedBy TEXT NOT NULL, 
                    CreationDate TEXT NOT NULL, 
                    Text TEXT NOT NULL, 
                    FOREIGN KEY (Revision) REFERENCES History(Revision)
                );

                CREATE TABLE Strings (
                    StringId INTEGER PRIMARY KEY NOT NULL, 
                    String TEXT UNIQUE NOT NULL 
                );
            ");
        }
        #endregion

        #region Private functions
        /// <summary>
        /// A NULL CustomData becomes an empty string through ReadString.
        /// </summary>
        private HistoryRecord ReadHistoryRecord(IDataReader reader)
        {
            return new HistoryRecord()
            {
                WorkspaceId = Convert.ToInt32(reader["WorkspaceId"]),
                CustomData = ReadString(reader, "CustomData"),
                Revision = Convert.ToInt32(reader["Revision"])
            };
        }

        /// <summary>
        /// ChangeType is stored as its integer value and cast back to the enum without a range
        /// check.
        /// </summary>
        private ChangeDataRecord ReadChangeDataRecord(IDataReader reader)
        {
            return new ChangeDataRecord()
            {
                ChangeId = Convert.ToInt64(reader["ChangeId"]),
                ObjectId = ReadGuid(reader),
                ChangeType = (ChangeType)Convert.ToInt32(reader["ChangeType"]),
                ObjectName = ReadString(reader, "ObjectName"),
                ObjectType = ReadString(reader, "ObjectType")
            };
        }

        private RevisionNoteRecord ReadRevisionNoteRecord(IDataReader reader)
        {
            return new RevisionNoteRecord()
            {
                NoteId = Convert.ToInt32(reader["NoteId"]),
                Revision = Convert.ToInt32(reader["Revision"]),
                CreatedBy = ReadString(reader, "CreatedBy"),
                CreationDateUtc = ReadDateTime(reader, "CreationDate"),
                Text = ReadString(reader, "Text")
            };
        }

        /// <summary>
        /// Rebuilds the Guid from the 16-byte BLOB written by Guid.ToByteArray; both use the same
        /// byte order, so the value round-trips.
        /// </summary>
        private Guid ReadGuid(IDataReader reader)
        {
            return new Guid((byte[])reader["Guid"]);
        }

        /// <summary>
        /// Maps SQL NULL to string.Empty, so the record readers built on it never return null
        /// strings.
        /// </summary>
        private string ReadString(IDataReader reader, string columnName)
        {
            object value = reader[columnName];
            if (value != DBNull.Value)
            {
                return value.ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// NULL becomes default(DateTime) passed through ToUniversalTime. Otherwise
        /// Convert.ToDateTime parses the stored value and ToUniversalTime converts it, so the
        /// result always has DateTimeKind.Utc.
        /// </summary>
        private DateTime ReadDateTime(IDataReader reader, string columnName)
        {
            object value = reader[columnName];

            return value == DBNull.Value ?
                default(DateTime).ToUniversalTime() :
                Convert.ToDateTime(value).ToUniversalTime();
        }

        /// <summary>
        /// Returns the GuidId of each distinct guid, creating Guids rows for guids not stored yet.
        /// Distinct comes first so that each key is added to the dictionary only once. Each guid is
        /// one query parameter, which is why the segments are sized by
        /// SQLiteLimits.MaximumQueryParameterCount.
        /// </summary>
        private IDictionary<Guid, long> InsertGuids(IQueryExecutor queryExectuor, IEnumerable<Guid> guids)
        {
            byte[][] data = guids.Distinct().Select(g => g.ToByteArray()).ToArray();

            var guidIds = new Dictionary<Guid, long>();
            foreach (ArraySegment<byte[]> guidsSegment in data.SplitIntoSegments(SQLiteLimits.MaximumQueryParameterCount))
            {
                Query query = CreateAndGetGuidsQuery(guidsSegment);
                queryExectuor.ExecuteReader(query, reader =>
                {
                    var guid = new Guid((byte[])reader["Guid"]);
                    var guidId = Convert.ToInt64(reader["GuidId"]);
                    guidIds.Add(guid, guidId);
                });
            }
            return guidIds;
        }

        /// <summary>
        /// Works like InsertGuids, but for strings. Nulls are dropped first because Strings.String
        /// is NOT NULL, and InsertTemporaryChangeData maps a null name or type to a NULL id
        /// instead. Names and types share one pool, so a string used as both gets a single
        /// StringId.
        /// </summary>
        private IDictionary<string, long> InsertStrings(IQueryExecutor queryExecutor, IEnumerable<string> strings)
        {
            string[] data = strings.Where(str => str != null).Distinct().ToArray();

            var stringIds = new Dictionary<string, long>();
            foreach (ArraySegment<string> stringSegment in data.SplitIntoSegments(SQLiteLimits.MaximumQueryParameterCount))
            {
                Query query = CreateAndGetStringsQuery(stringSegment);
                queryExecutor.ExecuteReader(query, reader =>
                {
                    string str = ReadString(reader, "String");
                    var stringId = Convert.ToInt64(reader["StringId"]);
                    stringIds.Add(str, stringId);
                });
            }

            return stringIds;
        }

        private void InsertTemporaryChangeData(
            IQueryExecutor queryExectuor,
            int workspaceId,
            IEnumerable<ChangeDataRecord> changeData,
            IDictionary<Guid, long> guidIds,
            IDictionary<string, long> stringIds)
        {
            // Note: Too much writes in DB can be inefficient, we can use following
            // optimizations to make DB operations faster:
            // 1. https://blog.devart.com/increasing-sqlite-performance.html
            // 2. Inserting multiple values in one query (might not be too effective)
            // 
            // Following optimization are used in current implementation:
            // 1. Write to temporay database than copy to main database in single transaction (BeginTransaction() and Commit())
            // 2. Single insert query with multiple values (999 limit) -> InsertTemporaryChangeData() <<<<<
            //
            var rowsData = changeData.Select(c =>
            {
                // A missing key would throw here. The dictionaries came from InsertGuids and
                // InsertStrings, which received every ObjectId and every non-null name and type of
                // these changes.
                long guidId = guidIds[c.ObjectId];
                var changeType = (int)c.ChangeType;
                long? objectNameId = c.ObjectName == null ? null : (long?)stringIds[c.ObjectName];
                long? objectTypeId = c.ObjectType == null ? null : (long?)stringIds[c.ObjectType];

                return new ChangeDataRow(guidId, changeType, objectNameId, objectTypeId);
            }).ToArray();

            // Each row binds two parameters and inlines its other two values, so 499 rows use 998
            // parameters, which stays under the 999 limit.
            foreach (ArraySegment<ChangeDataRow> segment in rowsData.SplitIntoSegments(499))
            {
                Query query = CreateTempChangeDataQuery(workspaceId, segment);
                queryExectuor.ExecuteNonQuery(query);
            }
        }

        private Query CreateAndGetGuidsQuery(ArraySegment<byte[]> guids)
        {
            var sql = new StringBuilder();
            var query = new Query();

            sql.Append("CREATE TEMPORARY TABLE tmpGuids (Guid BLOB UNIQUE NOT NULL); ");
            sql.Append("INSERT INTO tmpGuids (Guid) VALUES ");

            var index = 0;
            foreach (byte[] guid in guids)
            {
                string paramName = $"Guid{index}";
                if (index != 0)
                {
                    sql.Append(" , ");
                }

                sql.Append($" (@{paramName}) ");
                query.Parameters.Add(new QueryParameter { Name = paramName, Value = guid });

                index++;
            }
            sql.Append(";\n");

            sql.Append(@"
                INSERT OR IGNORE
                INTO Guids (Guid)
                SELECT Guid FROM tmpGuids;
            ");

            // Joining on the staged values returns ids for both newly inserted and already
            // existing guids.
            sql.Append(@"
                SELECT 
                    Guids.Guid, 
                    Guids.GuidId 
                FROM Guids 
                    JOIN tmpGuids ON Guids.Guid = tmpGuids.Guid
            ;");

            // The drop lets the next segment run CREATE TEMPORARY TABLE tmpGuids again; on the
            // same connection that statement would fail while the table still exists.
            sql.AppendLine("DROP TABLE tmpGuids");

            query.Sql = sql.ToString();

            return query;
        }

        /// <summary>
        /// Uses the same four-step script as CreateAndGetGuidsQuery, for strings; the join returns
        /// the StringId of both new and existing strings.
        /// </summary>
        private Query CreateAndGetStringsQuery(ArraySegment<string> strings)
        {
            var sql = new StringBuilder();
            var query = new Query();

            sql.Append("CREATE TEMPORARY TABLE tmpStrings (String TEXT UNIQUE NOT NULL); ");
            sql.Append("INSERT INTO tmpStrings (String) VALUES ");

            var index = 0;
            foreach (string str in strings)
            {
                string paramName = $"String{index}";
                if (index != 0)
                {
                    sql.Append(" , ");
                }

                sql.Append($" (@{paramName}) ");
                query.Parameters.Add(new QueryParameter { Name = paramName, Value = str });

                index++;
            }
            sql.Append(";\n");

            sql.Append("INSERT OR IGNORE INTO Strings (String) SELECT String FROM tmpStrings;");

            sql.Append(@"
                SELECT 
                    Strings.String, 
                    Strings.StringId 
                FROM Strings 
                    JOIN tmpStrings on Strings.String = tmpStrings.String
            ;");

            sql.AppendLine("DROP TABLE tmpStrings");

            query.Sql = sql.ToString();

            return query;
        }

        private Query CreateTempChangeDataQuery(int workspaceId, ArraySegment<ChangeDataRow> rows)
        {
            var query = new Query();
            var sql = new StringBuilder();

            sql.Append($@"
                INSERT INTO tmpChangeData{workspaceId} (
                    GuidId, 
                    ChangeType, 
                    ObjectNameId, 
                    ObjectTypeId) 
                VALUES ");

            var index = 0;
            foreach (ChangeDataRow row in rows)
            {
                if (index != 0)
                {
                    sql.Append(", ");
                }

                var objectNameParam = new QueryParameter
                {
                    Name = $"ObjectNameId{index}",
                    Value = row.ObjectNameId
                };

                var objectTypeParam = new QueryParameter
                {
                    Name = $"ObjectTypeId{index}",
                    Value = row.ObjectTypeId
                };

                query.Parameters.Add(objectNameParam);
                query.Parameters.Add(objectTypeParam);

                sql.Append($" ({row.GuidId}, {row.ChangeType}, @{objectNameParam.Name}, @{objectTypeParam.Name})  ");

                index++;
            }

            sql.Append(";");
            query.Sql = sql.ToString();

            return query;
        }
        #endregion
    }    

    /// <summary>
    /// Model class represents the RevisionNotes record
    /// </summary>
    public class RevisionNoteRecord
    {
        /// <summary>
        /// The id of the record
        /// </summary>
        public int NoteId { get; set; }

        /// <summary>
        /// The ID of the revision to which this note is attached to
        /// </summary>
        public int Revision { get; set; }

        /// <summary>
        /// Name of the user who made this note
        /// </summary>
        public string CreatedBy { get; set; }

        /// <summary>
        /// The creation date of this note
        /// </summary>
        public DateTime CreationDateUtc { get; set; }

        /// <summary>
        /// The note text itself
        /// </summary>
        public string Text { get; set; }
    }

    /// <summary>
    /// Model class represents the record in the temporary change data table
    /// </summary>
    internal class ChangeDataRow
    {
        /// <summary>
        /// The id of the object changed
        /// </summary>
        public long GuidId { get; }

        /// <summary>
        /// The type of the change
        /// </summary>
        public int ChangeType { get; }

        /// <summary>
        /// The id of the Strings table entry holding the string of the object's name
        /// (or null if no name assigned)
        /// </summary>
        public long? ObjectNameId { get; }

        /// <summary>
        /// The id of the Strings table entry holding the string of the object's type
        /// (or null if no type assigned)
        /// </summary>
        public long? ObjectTypeId { get; }
        
        /// <summary>
        /// ctor
        /// </summary>
        /// <param name="guidId"></param>
        /// <param name="changeType"></param>
        /// <param name="objectNameId"></param>
        /// <param name="objectTypeId"></param>
        public ChangeDataRow(long guidId, int changeType, long? objectNameId, long? objectTypeId)
        {
            // The properties are get-only, so a row cannot change once it is built.
            this.GuidId = guidId;
            this.ChangeType = changeType;
            this.ObjectNameId = objectNameId;
            this.ObjectTypeId = objectTypeId;
        }
    }
}

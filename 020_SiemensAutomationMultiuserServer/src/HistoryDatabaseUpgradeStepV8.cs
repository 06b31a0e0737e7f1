/*
 * Moves GUID lists that History rows keep as packed byte blobs into two new tables: Guids, holding
 * each distinct GUID once with an integer id, and ChangeData, holding one (Revision, GuidId) row
 * per list entry. Execute creates the tables, unpacks the non-null blobs, inserts the distinct
 * GUIDs in parameter-limited batches to learn their ids, writes the pairs, then clears the History
 * column; ids must exist before ChangeData can name them, and blobs are cleared only after
 * copying. When run by DatabaseUpgrader, all of this shares that upgrade's transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Siemens.Automation.Multiuser.Server.Common.Utilities;

namespace Siemens.Automation.Multiuser.Server.DataAccess
{
    internal class HistoryDatabaseUpgradeStepV8 : Version.UpgradeSteps.HistoryDatabaseUpgradeStep
    {
        public override int ResultingVersion
        {
            get
            {
                return 8;
            }
        }

        public override void Execute(IQueryExecutor queryExecutor)
        {
            CreateTables(queryExecutor);

            var oldRevisionAndGuidsMap = queryExecutor.ExecuteReader(
                new Query { Sql = "SELECT Revision, Guids FROM History WHERE Guids IS NOT NULL;" })
                .ToDictionary(record => Convert.ToInt32(record["Revision"]), record => Utility.ByteArrayToGuidArray((byte[])record["Guids"]));

            // Distinct keeps a GUID shared by several revisions from being sent twice, which also
            // keeps Add in the batch reader from hitting a duplicate key.
            var allDistinctGuids = oldRevisionAndGuidsMap.Values.SelectMany(x => x).Distinct().ToArray();
            var guidIds = InsertGuids(queryExecutor, allDistinctGuids);
            InsertChangeData(queryExecutor, oldRevisionAndGuidsMap, guidIds);
            DelteGuidsFromHistoryTable(queryExecutor);
        }

        private void CreateTables(IQueryExecutor queryExecutor)
        {
            // The UNIQUE constraint on Guid is what lets INSERT OR IGNORE below skip GUIDs that
            // are already stored.
            queryExecutor.ExecuteNonQuery(@"CREATE TABLE Guids (
                                              GuidId INTEGER PRIMARY KEY NOT NULL, 
                                              Guid BLOB UNIQUE NOT NULL
                                          );");

            // ChangeId is an INTEGER PRIMARY KEY, so SQLite assigns it when the inserts below
            // leave it out; CustomData stays NULL.
            queryExecutor.ExecuteNonQuery(@"CREATE TABLE ChangeData(
                                              ChangeId INTEGER NOT NULL PRIMARY KEY, 
                                              Revision INTEGER, 
                                              GuidId INTEGER, 
                                              CustomData TEXT,
                                              FOREIGN KEY (GuidId) REFERENCES Guids(GuidId),
                                              FOREIGN KEY (Revision) REFERENCES History(Revision)
                                          );");
        }

        private IDictionary<Guid, long> InsertGuids(IQueryExecutor queryExecutor, Guid[] guids)
        {
            /* NOTE: 999 is a sqlite magic number, it is the maximum number of query parameters that can be handeled in 1 query execution
             * without tweaking the value of SQLITE_MAX_VARIABLE_NUMBER at compile time.
             * See https://www.sqlite.org/limits.html (item 9: Maximum Number Of Host Parameters In A Single SQL Statement)
             */
            const int maxQueryParameters = SQLiteLimits.MaximumQueryParameterCount;

            var allGuidIds = new Dictionary<Guid, long>();

            // No GUIDs means no statement at all, since an INSERT with an empty VALUES list is not
            // valid SQL.
            if (guids.Length == 0)
            {
                return allGuidIds;
            }

            // Each segment binds one parameter per GUID, so the segment size is what keeps each
            // batch within the limit; every batch adds its ids to the shared dictionary.
            foreach (var guidSegment in guids.SplitIntoSegments(maxQueryParameters))
            {
                InsertGuids(queryExecutor, guidSegment, allGuidIds);
            }

            return allGuidIds;
        }

        private void InsertGuids(IQueryExecutor queryExecutor, ArraySegment<Guid> guids, IDictionary<Guid, long> guidIds)
        {
            var queryText = new StringBuilder();

            var parameters = new QueryParameter[guids.Count];

            queryText.AppendLine("CREATE TEMPORARY TABLE tmpGuids (Guid BLOB UNIQUE NOT NULL); ");

            // Insert guids
            queryText.Append("INSERT INTO tmpGuids (Guid) VALUES ");
            {
                var i = 0;
                foreach (var guid in guids)
                {
                    var parameterName = String.Format("Guid{0}", i);

                    if (i != 0)
                    {
                        queryText.Append(" , ");
                    }
                    // For two GUIDs this builds (@Guid0) , (@Guid1), with each GUID bound as its
                    // 16-byte array and read back the same way below.
                    queryText.Append(" (@" + parameterName + ") ");

                    parameters[i] = new QueryParameter { Name = parameterName, Value = guid.ToByteArray() };
                    i++;
                }
            }
            queryText.Append(";\n");

            // OR IGNORE keeps already stored GUIDs and their ids; the join then returns the id of
            // every GUID in this batch, old or new, and the temporary table is dropped so the next
            // batch can create it again.
            queryText.AppendLine("INSERT OR IGNORE INTO Guids (Guid) SELECT Guid FROM tmpGuids;");
            queryText.AppendLine("SELECT Guids.Guid, Guids.GuidId FROM Guids JOIN tmpGuids on Guids.Guid = tmpGuids.Guid;");

            queryText.AppendLine("DROP TABLE tmpGuids");

            queryExecutor.ExecuteReader(queryText.ToString(), (reader) =>
            {
                var guid = new Guid((byte[])reader["Guid"]);
                var guidId = Convert.ToInt64(reader["GuidId"]);
                guidIds.Add(guid, guidId);
            }, parameters);
        }

        private void InsertChangeData(IQueryExecutor queryExecutor, IDictionary<int, Guid[]> guidsByRevision, IDictionary<Guid, long> guidIds)
        {
            // With no pairs to write, the statement would end in an empty VALUES list, so nothing
            // is run.
            if (guidsByRevision.Count == 0 || guidsByRevision.Values.All(guids => guids.Length == 0))
            {
                return;
            }

            var queryText = new StringBuilder();

            queryText.Append("INSERT INTO ChangeData (Revision, GuidId) VALUES ");

            var isFirstItem = true;
            foreach (var revision in guidsByRevision.Keys)
            {
                foreach (var guid in guidsByRevision[revision])
                {
                    var guidId = guidIds[guid];

                    if (!isFirstItem)
                    {
                        queryText.Append(",");
                    }

                    // Revisions and ids are integers written straight into the SQL, so this single
                    // statement has no parameter limit; revision 3 with ids 1 and 2 gives (3, 1) ,
                    // (3, 2).
                    queryText.Append(String.Format(" ({0}, {1}) ", revision, guidId));

                    isFirstItem = false;
                }
            }

            queryText.Append(";");

            queryExecutor.ExecuteNonQuery(queryText.ToString());
        }

        private void DelteGuidsFromHistoryTable(IQueryExecutor queryExecutor)
        {
            // Every row is cleared, not only the ones copied; rows skipped above already held
            // NULL.
            queryExecutor.ExecuteNonQuery("UPDATE History SET Guids = NULL;");
        }
    }
}

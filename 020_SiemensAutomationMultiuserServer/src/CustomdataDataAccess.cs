/*
 * Stores custom data strings per Guid in a SQLite table in Customdata.db, and keys each row by an
 * auto-incrementing Id. Add never updates a row in place. It first sets CustomData to NULL on the
 * Guid's older rows and then inserts a fresh row, so the newest Id holds the live value, and
 * readers that filter on CustomData IS NOT NULL see only that row. The nulled rows stay in the
 * table until CleanUp purges them and compacts the file. Ids also serve as sync positions for the
 * page provider, which reads ranges through GetFrom and the count, min and max queries.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Siemens.Automation.Multiuser.Server.DataAccess
{
    internal class CustomdataDataAccess : DataAccessBase, ICustomdataDataAccess
    {
        const string s_IdColumn = "Id";
        const string s_GuidColumn = "Guid";
        const string s_CustomDataColumn = "CustomData";

        public CustomdataDataAccess(DbStorage dbStorage, IDatabaseUpgrader dbUpgrader)
            : base(dbStorage.GetDbPath("Customdata.db"), dbUpgrader)
        {
        }

        /// <summary>
        /// Adds one record in its own transaction. Returns 1 on success, or 0 without writing when
        /// the Guid already has a live row newer than record.Id. A null CustomData throws before
        /// any database access.
        /// </summary>
        public long Add(CustomdataRecord record)
        {
            if (record.CustomData == null)
            {
                throw new ArgumentNullException(nameof(record));
            }

            using (var queryExecutor = QueryExecuter.BeginTransaction())
            {
                if (AlreadyExists(record, queryExecutor))
                {
                    // Nothing has been written yet, so the rollback only closes the transaction.
                    queryExecutor.Rollback();

                    return 0;
                }

                var queries = CreateAddQueries(record);
                foreach (var query in queries)
                {
                    queryExecutor.ExecuteNonQuery(query);
                }

                queryExecutor.Commit();
            }

            return 1;
        }

        /// <summary>
        /// Builds the two-step replacement for one record. The order matters: if the insert ran
        /// first, the UPDATE would null the new row as well.
        /// </summary>
        private static Query[] CreateAddQueries(CustomdataRecord record)
        {
            // remove all customdata written by the same guid
            // this is mainly to avoid data conflicts after "resolve conflicts" or concurrent committing
            const string deleteSql = "UPDATE OR IGNORE Customdata SET CustomData = @CustomDataNull WHERE Guid=@Guid";
            var deleteQuery = new Query { Sql = deleteSql };
            deleteQuery.Parameters.Add(new QueryParameter
            {
                Name = s_GuidColumn,
                Value = record.Guid
            });
            // The NULL value marks the Guid's older rows as replaced; they keep their Ids until
            // CleanUp deletes them.
            deleteQuery.Parameters.Add(new QueryParameter
            {
                Name = "CustomDataNull",
                Value = null
            });

            // The new row gets the next AUTOINCREMENT Id, which the page provider reads back
            // through GetLatestRecordId.
            const string insertSql = "INSERT INTO Customdata (CustomData, Guid) VALUES (@CustomData, @Guid)";
            var insertQuery = new Query { Sql = insertSql };
            insertQuery.Parameters.Add(new QueryParameter
            {
                Name = s_GuidColumn,
                Value = record.Guid
            });
            insertQuery.Parameters.Add(new QueryParameter
            {
                Name = s_CustomDataColumn,
                Value = record.CustomData
            });

            return new[] { deleteQuery, insertQuery };
        }

        /// <summary>
        /// Adds a batch in one transaction, all or nothing. If any record fails the newer-row
        /// check, the whole batch is rolled back, including records already written, and the method
        /// returns 0.
        /// </summary>
        public long Add(CustomdataRecord[] customdataRecords)
        {
            if (customdataRecords == null)
            {
                throw new ArgumentNullException(nameof(customdataRecords));
            }

            // delete command + insert command
            if (customdataRecords.Length == 0)
            {
                return 0;
            }

            // Two slots per record, one for each query from CreateAddQueries, filled in order.
            var affectedRowsCounter = new int[customdataRecords.Length * 2];
            using (var queryExecutor = QueryExecuter.BeginTransaction())
            {
                int indexOfArray = 0;
                foreach (var customdata in customdataRecords)
                {
                    if (AlreadyExists(customdata, queryExecutor))
                    {
                        queryExecutor.Rollback();

                        return 0;
                    }

                    var queries = CreateAddQueries(customdata);
                    foreach (var query in queries)
                    {
                        affectedRowsCounter[indexOfArray] = queryExecutor.ExecuteNonQuery(query);
                        ++indexOfArray;
                    }
                }

                queryExecutor.Commit();
            }

            // Counts the executed queries that changed at least one row, not the records stored.
            // Example: two records where only the first Guid had one earlier row give 1, 1, 0, 1
            // and return 3.
            return affectedRowsCounter.Where(index => index != 0).Count();
        }

        /// <summary>
        /// True when a non-null row for the record's Guid has an Id above record.Id. Example: a
        /// record with Id 7 and a live row with Id 9 for the same Guid returns true.
        /// </summary>
        private bool AlreadyExists(CustomdataRecord record, IQueryExecutor queryExecutor)
        {
            const string sql = "SELECT Id, Guid, CustomData FROM Customdata WHERE Id>@Id AND Guid=@Guid AND CustomData IS NOT NULL";

            var query = new Query { Sql = sql };
            query.Parameters.Add(new QueryParameter
            {
                Name = s_IdColumn,
                Value = record.Id
            });
            query.Parameters.Add(new QueryParameter
            {
                Name = s_GuidColumn,
                Value = record.Guid
            });

            return queryExecutor.ExecuteReader(query).Any();
        }

        /// <summary>
        /// Streams every live row lazily; the query runs only when the caller starts enumerating.
        /// </summary>
        public IEnumerable<CustomdataRecord> GetAll()
        {
            const string sql = "SELECT Id, Guid, CustomData FROM Customdata WHERE CustomData IS NOT NULL";

            var query = new Query { Sql = sql };

            var results = QueryExecuter.ExecuteReader(query);
            foreach (var dictionary in results)
            {
                yield return ToRecord(dictionary);
            }
        }

        /// <summary>
        /// Reads rows from id inclusive, and includes rows whose CustomData was nulled, so replaced
        /// entries come back with empty CustomData. numberOfRecords is passed to the reader call as
        /// its row-count argument.
        /// </summary>
        public CustomdataRecord[] GetFrom(long id, int numberOfRecords)
        {
            const string sql = "SELECT Id, Guid, CustomData FROM Customdata WHERE Id>=@Id";

            var query = new Query { Sql = sql };
            query.Parameters.Add(new QueryParameter
            {
                Name = s_IdColumn,
                Value = id
            });

            List<CustomdataRecord> records = new List<CustomdataRecord>();
            QueryExecuter.ExecuteReader(query, reader => records.Add(ToRecord(reader)), numberOfRecords);
            return records.ToArray();
        }

        /// <summary>
        /// Because this is an iterator, the negative-id check throws only when enumeration starts,
        /// not at the call. The rows returned start after id and include nulled ones.
        /// </summary>
        public IEnumerable<CustomdataRecord> GetNewerThan(long id)
        {
            if (id < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(id));
            }

            const string sql = "SELECT Id, Guid, CustomData FROM Customdata WHERE Id>@Id";

            var query = new Query { Sql = sql };
            query.Parameters.Add(new QueryParameter
            {
                Name = s_IdColumn,
                Value = id
            });

            var results = QueryExecuter.ExecuteReader(query.Sql, query.Parameters.ToArray());
            foreach (var dictionary in results)
            {
                yield return ToRecord(dictionary);
            }
        }

        /// <summary>
        /// The Guid column holds the Guid's bytes, so it is rebuilt with new Guid(byte[]). A NULL
        /// CustomData becomes an empty string.
        /// </summary>
        private CustomdataRecord ToRecord(IDictionary<string, object> dictionary)
        {
            return new CustomdataRecord(Convert.ToInt64(dictionary[s_IdColumn]),
                    new Guid((byte[])dictionary[s_GuidColumn]),
                    dictionary[s_CustomDataColumn]?.ToString() ?? string.Empty);
        }

        /// <summary>
        /// Returns the Guid's live rows. When there are none it returns a single placeholder with
        /// Id -1 and empty data, so the result is never empty.
        /// </summary>
        public CustomdataRecord[] Get(Guid guid)
        {
            const string sql = "SELECT Id, Guid, CustomData FROM Customdata WHERE Guid=@Guid AND CustomData IS NOT NULL";
            var query = new Query { Sql = sql };
            query.Parameters.Add(new QueryParameter
            {
                Name = s_GuidColumn,
                Value = guid
            });

            var records = new List<CustomdataRecord>();
            QueryExecuter.ExecuteReader(query, reader => records.Add(ToRecord(reader)));

            if (records.Count == 0)
            {
                records.Add(new CustomdataRecord(-1, guid, string.Empty));
            }

            return records.ToArray();
        }

        public CustomdataRecord[] Get(IReadOnlyCollection<Guid> guids)
        {
            if (guids == null)
            {
                throw new ArgumentNullException(nameof(guids));
            }

            if (guids.Count == 0)
            {
                return new CustomdataRecord[] { };
            }

            // Unlike the single-Guid overload, this query keeps nulled rows, so replaced entries
            // appear with empty data.
            const string sql = "SELECT Id, Guid, CustomData FROM Customdata WHERE Guid=@Guid";

            var records = new List<CustomdataRecord>();
            var unsucceededGuids = new List<Guid>();
            foreach (var guid in guids)
            {
                var query = new Query { Sql = sql };
                query.Parameters.Add(new QueryParameter
                {
                    Name = s_GuidColumn,
                    Value = guid
                });

                var queryResults = QueryExecuter.ExecuteReader(query.Sql, query.Parameters.ToArray()).ToArray();

                if (queryResults.Length == 0)
                {
                    unsucceededGuids.Add(guid);

                    continue;
                }

                foreach (var result in queryResults)
                {
                    records.Add(ToRecord(result));
                }
            }

            // Placeholders are added only when no Guid matched at all. Example: for A and B where
            // only A has rows, the result holds just A's rows; if neither has rows, it holds two
            // placeholders with Id -1.
            if (records.Count != 0)
            {
                return records.ToArray();
            }

            foreach (var unsucceededGuid in unsucceededGuids)
            {
                records.Add(new CustomdataRecord(-1, unsucceededGuid, string.Empty));
            }
            return records.ToArray();
        }

        CustomdataRecord ToRecord(IDataReader reader)
        {
            var id = reader.GetInt64(reader.GetOrdinal(s_IdColumn));
            var guid = reader.GetGuid(reader.GetOrdinal(s_GuidColumn));
            // For a NULL column the value is read through GetValue, and ToString of DBNull gives
            // an empty string; GetString would throw on it.
            var isNull = reader.IsDBNull(reader.GetOrdinal(s_CustomDataColumn));
            return new CustomdataRecord(
                id,
                guid,
                isNull ? reader.GetValue(reader.GetOrdinal(s_CustomDataColumn))?.ToString() : reader.GetString(reader.GetOrdinal(s_CustomDataColumn)));
        }

        /// <summary>
        /// Hard-deletes only the Guid's live rows; nulled rows remain until CleanUp.
        /// </summary>
        public void RemoveAllBy(Guid guid)
        {
            const string sql = "DELETE FROM Customdata WHERE Guid=@Guid AND CustomData IS NOT NULL";

            var query = new Query { Sql = sql };
            query.Parameters.Add(new QueryParameter
            {
                Name = s_GuidColumn,
                Value = guid
            });

            QueryExecuter.ExecuteNonQuery(query);
        }

        public void RemoveAllBy(long id)
        {
            const string sql = "DELETE FROM Customdata WHERE Id=@Id AND CustomData IS NOT NULL";

            var query = new Query { Sql = sql };
            query.Parameters.Add(new QueryParameter
            {
                Name = s_IdColumn,
                Value = id
            });

            QueryExecuter.ExecuteNonQuery(query);
        }

        /// <summary>
        /// First purges the rows nulled by Add, then VACUUM rebuilds the file to release their
        /// space. VACUUM cannot run inside a transaction, so both statements use the plain
        /// executor.
        /// </summary>
        public void CleanUp()
        {
            var query = new Query { Sql = "DELETE FROM Customdata WHERE CustomData IS NULL" };
            QueryExecuter.ExecuteNonQuery(query);

            query = new Query { Sql = "VACUUM" };
            QueryExecuter.ExecuteNonQuery(query);
        }

        /// <summary>
        /// Counts all rows, nulled ones included.
        /// </summary>
        public long GetTotalNumber()
        {
            const string sql = "SELECT Count(Id) FROM Customdata";
            var query = new Query() { Sql = sql };

            return QueryExecuter.ExecuteScalar<long>(query);
        }

        /// <summary>
        /// Highest Id over all rows, nulled ones included; on an empty table max returns SQL NULL.
        /// The page provider's Initialize checks GetTotalNumber before calling this.
        /// </summary>
        public long GetLatestRecordId()
        {
            const string sql = "SELECT max(Id) FROM Customdata";
            var query = new Query() { Sql = sql };

            return QueryExecuter.ExecuteScalar<long>(query);
        }

        public long GetLowestRecordId()
        {
            const string sql = "SELECT min(Id) FROM Customdata";
            var query = new Query() { Sql = sql };

            return QueryExecuter.ExecuteScalar<long>(query);
        }

        /// <summary>
        /// Deletes, in one transaction, only rows whose Id, Guid and CustomData all match the
        /// record. A record whose stored data differs, or is NULL, deletes nothing, because = never
        /// matches NULL.
        /// </summary>
        public void BatchRemove(CustomdataRecord[] records)
        {
            if (records == null)
            {
                throw new ArgumentNullException(nameof(records));
            }

            if (records.Length == 0)
            {
                return;
            }

            using (var queryExecutor = QueryExecuter.BeginTransaction())
            {
                foreach (var record in records)
                {
                    const string sql = "DELETE FROM Customdata WHERE Id=@Id AND Guid=@Guid AND CustomData=@CustomData";
                    var query = new Query { Sql = sql };

                    query.Parameters.Add(new QueryParameter
                    {
                        Name = s_IdColumn,
                        Value = record.Id
                    });
                    query.Parameters.Add(new QueryParameter
                    {
                        Name = s_GuidColumn,
                        Value = record.Guid
                    });
                    query.Parameters.Add(new QueryParameter
                    {
                        Name = s_CustomDataColumn,
                        Value = record.CustomData
                    });

                    queryExecutor.ExecuteNonQuery(query);
                }

                queryExecutor.Commit();
            }
        }

        protected override int DefaultDatabaseVersion => DbVersions.CurrentVersion.MaxVersionProject;

        protected override void CreateTable()
        {
            const string sql = "CREATE TABLE Customdata (Id Integer NOT NULL PRIMARY KEY AUTOINCREMENT UNIQUE, Guid Blob, CustomData TEXT); CREATE INDEX IF NOT EXISTS CustomdataIndex on Customdata (Guid)";

            var query = new Query { Sql = sql };

            QueryExecuter.ExecuteNonQuery(query);
        }
    }
}

/*
 * Builds the SQL for the LockJournal table as Query objects, using SQLite's last_insert_rowid to
 * report new positions. Every column name comes from one metadata map, and each parameter is named
 * after its column so it matches the @ placeholder in the text. The fixed statements are formatted
 * once in the constructor, and a new Query wraps them on each call. CreateTempTableQuery and
 * RenameTableQuery together let a filled LockJournal_NEW table replace the current one.
 */
using System.Collections.Generic;

namespace Siemens.Automation.Multiuser.Server.DataAccess
{
    internal class LockJournalQueryProvider : ILockJournalQueryProvider
    {
        /// <summary>
        /// Maps each journal column to its database name; the object id column is stored as Guid.
        /// </summary>
        private class LockJournalTableMetadata
        {
            internal string TableName
            {
                get { return "LockJournal"; }
            }

            internal Dictionary<LockJournalColumn, string> Columns { get; private set; }

            public LockJournalTableMetadata()
            {
                Columns = new Dictionary<LockJournalColumn, string>();
                Columns[LockJournalColumn.Position] = "Position";
                Columns[LockJournalColumn.ObjectId] = "Guid";
                Columns[LockJournalColumn.Revision] = "Revision";
                Columns[LockJournalColumn.WorkspaceIds] = "WorkspaceIds";
            }
        }

        private readonly LockJournalTableMetadata m_Metadata;
        private readonly string m_CreateTableSql;
        private readonly string m_GetAllSql;
        private readonly string m_GetFromSql;
        private readonly string m_GetNewerThanSql;
        private readonly string m_CreateRecordSql;
        private readonly string m_DeleteTableSql;
        /// <summary>
        /// Shared template for the live and the temporary table, where {0} is the table name and
        /// {1} to {4} are the columns. In SQLite an Integer primary key stands for the rowid, so
        /// inserts that leave Position out get the next rowid.
        /// </summary>
        private const string CreateTableSql = "CREATE TABLE {0} " +
                                          "( {1} Integer DEFAULT 1 PRIMARY KEY UNIQUE, " +
                                          "{2} BLOB, " +
                                          "{3} Integer, " +
                                          "{4} BLOB)";

        public LockJournalQueryProvider()
        {
            m_Metadata = new LockJournalTableMetadata();
            m_CreateTableSql = string.Format(
                CreateTableSql,
                m_Metadata.TableName,
                GetColumnName(LockJournalColumn.Position),
                GetColumnName(LockJournalColumn.ObjectId),
                GetColumnName(LockJournalColumn.Revision),
                GetColumnName(LockJournalColumn.WorkspaceIds));
            m_GetAllSql = string.Format("SELECT {0}, {1}, {2}, {3} FROM {4}",
                GetColumnName(LockJournalColumn.Position),
                GetColumnName(LockJournalColumn.ObjectId),
                GetColumnName(LockJournalColumn.Revision),
                GetColumnName(LockJournalColumn.WorkspaceIds),
                m_Metadata.TableName);
            // Ascending order by Position lets paging continue from the last position returned.
            m_GetFromSql = string.Format("SELECT {0}, {1}, {2}, {3} FROM {4} WHERE {0} >= @{0} ORDER BY {0}",
                GetColumnName(LockJournalColumn.Position),
                GetColumnName(LockJournalColumn.ObjectId),
                GetColumnName(LockJournalColumn.Revision),
                GetColumnName(LockJournalColumn.WorkspaceIds),
                m_Metadata.TableName);
            // Lists each object id once whose revision is strictly above the given one.
            m_GetNewerThanSql = string.Format(
                "SELECT DISTINCT({0}) FROM {2} WHERE {1} > @{1}",
                GetColumnName(LockJournalColumn.ObjectId),
                GetColumnName(LockJournalColumn.Revision),
                m_Metadata.TableName);
            // Position is left out so the database assigns it, and the second statement returns
            // that new rowid as the query's scalar.
            m_CreateRecordSql = string.Format(
                "INSERT INTO {0} ( {1}, {2}, {3} ) VALUES ( @{1}, @{2}, @{3} ); SELECT last_insert_rowid()",
                m_Metadata.TableName,
                GetColumnName(LockJournalColumn.ObjectId),
                GetColumnName(LockJournalColumn.Revision),
                GetColumnName(LockJournalColumn.WorkspaceIds));
            m_DeleteTableSql = string.Format("DELETE FROM {0}", m_Metadata.TableName);
        }

        public Query CreateLockJournalTableQuery()
        {
            return new Query()
            {
                Sql = m_CreateTableSql
            };
        }

        public Query CreateLockJournalQuery(byte[] objectId, int revisionNumber, byte[] workspaceIds)
        {
            return new Query()
            {
                Sql = m_CreateRecordSql,
                Parameters =
                {
                    new QueryParameter() { Name = GetColumnName(LockJournalColumn.Revision), Value = revisionNumber },
                    new QueryParameter() { Name = GetColumnName(LockJournalColumn.ObjectId), Value = objectId },
                    new QueryParameter() { Name = GetColumnName(LockJournalColumn.WorkspaceIds), Value = workspaceIds }
                }
            };
        }

        public Query GetAllQuery()
        {
            return new Query()
            {
                Sql = m_GetAllSql
            };
        }

        public Query GetFromQuery(long position)
        {
            return new Query()
            {
                Sql = m_GetFromSql,
                Parameters =
                {
                    new QueryParameter() { Name = GetColumnName(LockJournalColumn.Position), Value = position },
                }
            };
        }

        public Query GetNewerThanQuery(int revision)
        {
            return new Query()
            {
                Sql = m_GetNewerThanSql,
                Parameters =
                {
                    new QueryParameter() { Name = GetColumnName(LockJournalColumn.Revision), Value = revision },
                }
            };
        }

        /// <summary>
        /// An enum value without an entry in the map throws KeyNotFoundException from the
        /// dictionary indexer.
        /// </summary>
        public string GetColumnName(LockJournalColumn column)
        {
            return m_Metadata.Columns[column];
        }

        /// <summary>
        /// Same schema as the live table, under the name LockJournal_NEW.
        /// </summary>
        public Query CreateTempTableQuery()
        {
            string tableName = m_Metadata.TableName + "_NEW";
            Query newLockJournalTable = new Query();
            newLockJournalTable.Sql = string.Format(
                CreateTableSql,
                tableName,
                GetColumnName(LockJournalColumn.Position),
                GetColumnName(LockJournalColumn.ObjectId),
                GetColumnName(LockJournalColumn.Revision),
                GetColumnName(LockJournalColumn.WorkspaceIds));

            return newLockJournalTable;
        }

        /// <summary>
        /// The live table is renamed to LockJournal_OLD, LockJournal_NEW takes its name and the old
        /// copy is dropped, so LockJournal_NEW must already exist and hold the wanted rows.
        /// </summary>
        public Query RenameTableQuery()
        {
            string oldTableName = m_Metadata.TableName + "_OLD";
            string newTableName = m_Metadata.TableName + "_NEW";
            return new Query()
            {
                Sql = string.Format(
                            @"ALTER TABLE {0} RENAME TO {2}; 
                                      ALTER TABLE {1} RENAME TO {0};
                                      DROP TABLE {2};",
                            m_Metadata.TableName,
                            newTableName,
                            oldTableName)
            };
        }

        /// <summary>
        /// Removes every row but keeps the table; without AUTOINCREMENT, SQLite then numbers the
        /// next inserted row from 1 again.
        /// </summary>
        public Query DeleteTableQuery()
        {
            return new Query()
            {
                Sql = m_DeleteTableSql
            };
        }
    }
}

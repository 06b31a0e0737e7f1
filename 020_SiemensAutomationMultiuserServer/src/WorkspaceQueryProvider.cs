/*
 * Builds the SQL for the Workspace table and hands it out as Query objects with named parameters.
 * The constructor formats every statement once from a map of column enum values to column names,
 * and each public method wraps one stored statement in a new Query, adding parameters whose names
 * are those column names so they match the @Name placeholders. Workspaces are soft-deleted through
 * an IsActive flag, custom data is guarded by a ticket that must match before it can be replaced,
 * and a lock is marked by a nonzero IsLockOwner. Nothing here executes SQL; it only produces the
 * text and parameters.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using Siemens.Automation.Multiuser.Server.Common.Utilities;

namespace Siemens.Automation.Multiuser.Server.DataAccess
{
    /// <summary>
    /// All statement fields are readonly and set once in the constructor, so one instance can hand
    /// out any number of Query objects; each call builds a fresh Query with its own parameters.
    /// </summary>
    internal class WorkspaceQueryProvider : IWorkspaceQueryProvider
    {
        /// <summary>
        /// Table and column names come only from this map; every statement below is built from it.
        /// </summary>
        private readonly WorkspaceTableMetadata m_Metadata;
        private readonly string m_CreateWorkspaceTableSql;
        private readonly string m_CreateWorkspaceSql;
        private readonly string m_DeleteWorkspaceSql;
        private readonly string m_GetWorkspaceSql;
        private readonly string m_GetWorkspacesSql;
        private readonly string m_UpdateWorkspaceCustomDataSql;
        private readonly string m_UpdateRevisionNumberSql;
        private readonly string m_UpdatePathSql;
        private readonly string m_GetLockOwner;
        private readonly string m_UpdateLockOwner;
        private readonly string m_ResetLockOwner;
        private readonly string m_ReleaseWorkspaceLock;
        private readonly string m_SelectCustomdataTicketSql;

        public WorkspaceQueryProvider()
        {
            // Must be assigned before any string.Format below, since GetColumnName reads
            // m_Metadata and would otherwise throw a NullReferenceException.
            m_Metadata = new WorkspaceTableMetadata();

            // Column order is WorkspaceId, MachineName, LocalPath, CustomData, CustomDataTicket,
            // Revision, PreviousRevision, IsActive, IsLockOwner. The table declares no primary key
            // or UNIQUE constraint, so uniqueness of WorkspaceId is not enforced by this schema.
            m_CreateWorkspaceTableSql = string.Format(
                "CREATE TABLE {0} ( " + 
                    "{1} Text, " +
                    "{2} Text, " +
                    "{3} Text, " +
                    "{4} Text, " +
                    "{5} BLOB, " +
                    "{6} Text, " +
                    "{7} Text, " +
                    "{8} Boolean , " +
                    "{9} INTEGER " +
                    ");",
                m_Metadata.TableName,
                GetColumnName(WorkspaceColumn.WorkspaceId),
                GetColumnName(WorkspaceColumn.MachineName),
                GetColumnName(WorkspaceColumn.LocalPath),
                GetColumnName(WorkspaceColumn.CustomData),
                GetColumnName(WorkspaceColumn.CustomDataTicket),
                GetColumnName(WorkspaceColumn.Revision),
                GetColumnName(WorkspaceColumn.PreviousRevision),
                GetColumnName(WorkspaceColumn.IsActive),
                GetColumnName(WorkspaceColumn.IsLockOwner));

            // Inserts all nine columns; each placeholder is the column name with @ in front, for
            // example @WorkspaceId, which is why CreateWorkspaceQuery names its parameters through
            // GetColumnName.
            m_CreateWorkspaceSql = string.Format(
                "INSERT INTO {0} ( {1}, {2}, {3}, {4}, {5}, {6}, {7}, {8}, {9} ) VALUES ( @{1}, @{2}, @{3}, @{4}, @{5}, @{6}, @{7}, @{8}, @{9} )",
                m_Metadata.TableName,
                GetColumnName(WorkspaceColumn.WorkspaceId),
                GetColumnName(WorkspaceColumn.MachineName),
                GetColumnName(WorkspaceColumn.LocalPath),
                GetColumnName(WorkspaceColumn.CustomData),
                GetColumnName(WorkspaceColumn.CustomDataTicket),
                GetColumnName(WorkspaceColumn.Revision),
                GetColumnName(WorkspaceColumn.PreviousRevision),
                GetColumnName(WorkspaceColumn.IsActive),
                GetColumnName(WorkspaceColumn.IsLockOwner));

            // Soft delete, giving "UPDATE Workspace SET IsActive = @IsActive WHERE WorkspaceId =
            // @WorkspaceId AND IsActive = 1". The row is kept, and the IsActive = 1 test means a
            // workspace that is already inactive matches no row, so a second delete changes
            // nothing.
            m_DeleteWorkspaceSql = string.Format(
                "UPDATE {0} SET {1} = @{1} WHERE {2} = @{2} AND {1} = 1",
                m_Metadata.TableName,
                GetColumnName(WorkspaceColumn.IsActive),
                GetColumnName(WorkspaceColumn.WorkspaceId));

            // Reads seven columns, WorkspaceId through PreviousRevision; {8} is IsActive and
            // appears only in the WHERE clause, so neither IsActive nor IsLockOwner is returned.
            m_GetWorkspaceSql = string.Format(
                "SELECT {1}, {2}, {3}, {4}, {5}, {6}, {7} FROM {0} WHERE {1} = @{1} AND {8} = @{8}",
                m_Metadata.TableName,
                GetColumnName(WorkspaceColumn.WorkspaceId),
                GetColumnName(WorkspaceColumn.MachineName),
                GetColumnName(WorkspaceColumn.LocalPath),
                GetColumnName(WorkspaceColumn.CustomData),
                GetColumnName(WorkspaceColumn.CustomDataTicket),
                GetColumnName(WorkspaceColumn.Revision),
                GetColumnName(WorkspaceColumn.PreviousRevision),
                GetColumnName(WorkspaceColumn.IsActive));

            // Same seven columns as the single-workspace query, filtered only by IsActive.
            m_GetWorkspacesSql = string.Format(
                "SELECT {1}, {2}, {3}, {4}, {5}, {6}, {7} FROM {0} WHERE {8} = @{8}",
                m_Metadata.TableName,
                GetColumnName(WorkspaceColumn.WorkspaceId),
                GetColumnName(WorkspaceColumn.MachineName),
                GetColumnName(WorkspaceColumn.LocalPath),
                GetColumnName(WorkspaceColumn.CustomData),
                GetColumnName(WorkspaceColumn.CustomDataTicket),
                GetColumnName(WorkspaceColumn.Revision),
                GetColumnName(WorkspaceColumn.PreviousRevision),
                GetColumnName(WorkspaceColumn.IsActive));

            // Here {3} is CustomDataTicket and {4} is CustomDataTicketNew, giving "SET CustomData
            // = @CustomData, CustomDataTicket = @CustomDataTicketNew WHERE WorkspaceId =
            // @WorkspaceId AND CustomDataTicket = @CustomDataTicket". If the stored ticket differs
            // from the old ticket supplied, no row matches and nothing is written; on success the
            // ticket is replaced, so another writer holding the same old ticket then matches
            // nothing.
            m_UpdateWorkspaceCustomDataSql = string.Format(
                "UPDATE {0} SET {1} = @{1}, {3} = @{4} WHERE {2} = @{2} AND {3} = @{3}",
                m_Metadata.TableName,
                GetColumnName(WorkspaceColumn.CustomData),
                GetColumnName(WorkspaceColumn.WorkspaceId),
                GetColumnName(WorkspaceColumn.CustomDataTicket),
                GetColumnName(WorkspaceColumn.CustomDataTicket) + "New"
                );

            // Counts rows whose CustomDataTicket equals the given value; 0 means no workspace
            // currently holds that ticket.
            m_SelectCustomdataTicketSql = string.Format(
                "SELECT COUNT(*) FROM {0} WHERE {1} = @{1}",
                m_Metadata.TableName,
                GetColumnName(WorkspaceColumn.CustomDataTicket));

            // Gives "UPDATE Workspace SET PreviousRevision = Revision, Revision = @Revision WHERE
            // WorkspaceId = @WorkspaceId". SQLite evaluates every SET expression against the row's
            // old values, so with Revision 7 and a new value of 9 the row ends with
            // PreviousRevision 7 and Revision 9, whatever order the assignments are written in.
            m_UpdateRevisionNumberSql = string.Format(
                "UPDATE {0} SET {2} = {1}, {1} = @{1} WHERE {3} = @{3}",
                m_Metadata.TableName,
                GetColumnName(WorkspaceColumn.Revision),
                GetColumnName(WorkspaceColumn.PreviousRevision),
                GetColumnName(WorkspaceColumn.WorkspaceId));

            // Sets MachineName and LocalPath together for one WorkspaceId; there is no IsActive
            // test, so inactive rows are updated too.
            m_UpdatePathSql = string.Format(
                    "UPDATE {0} SET {1} = @{1}, {2} = @{2} WHERE {3} = @{3}",
                m_Metadata.TableName,
                GetColumnName(WorkspaceColumn.MachineName),
                GetColumnName(WorkspaceColumn.LocalPath),
                GetColumnName(WorkspaceColumn.WorkspaceId));

            // The argument order differs from the other statements: {0} is the WorkspaceId column
            // and {1} the table. Rows whose IsLockOwner is NULL do not satisfy <> 0 and are not
            // returned.
            m_GetLockOwner = string.Format(
                    "SELECT {0} FROM {1} WHERE {2} <> 0 ",
                GetColumnName(WorkspaceColumn.WorkspaceId),
                m_Metadata.TableName,
                GetColumnName(WorkspaceColumn.IsLockOwner));

            // Runs as one transaction: first every row's IsLockOwner is cleared, then rows with
            // the given WorkspaceId are set to 1, so afterwards only that workspace holds the
            // flag. The order matters, since setting first would be undone by the clear; if no row
            // has the id, every flag ends up 0. The == is SQLite's equality operator.
            m_UpdateLockOwner = string.Format(
                "BEGIN TRANSACTION; UPDATE {0} SET {1} = 0 ; UPDATE {0} SET {1} = 1 WHERE {2} == @{2} ; COMMIT; ",
                m_Metadata.TableName,
                GetColumnName(WorkspaceColumn.IsLockOwner),
                GetColumnName(WorkspaceColumn.WorkspaceId));

            // Clears IsLockOwner in every row, active or not.
            m_ResetLockOwner = string.Format(
                "UPDATE {0} SET {1} = 0 ;",
                m_Metadata.TableName,
                GetColumnName(WorkspaceColumn.IsLockOwner));

            // Clears the flag only for the given WorkspaceId and leaves any other row untouched;
            // an id with no row changes nothing.
            m_ReleaseWorkspaceLock = string.Format(
                "UPDATE {0} SET {1} = 0 WHERE {2} == @{2} ;",
                m_Metadata.TableName,
                GetColumnName(WorkspaceColumn.IsLockOwner),
                GetColumnName(WorkspaceColumn.WorkspaceId));
        }

        public Query CreateWorkspaceTableQuery()
        {
            return new Query
            {
                Sql = m_CreateWorkspaceTableSql
            };
        }

        public Query GetLockOwnerQuery()
        {
            return new Query
            {
                Sql = m_GetLockOwner
            };
        }

        public Query SetLockOwnerQuery(int workspaceId)
        {
            return new Query
            {
                Sql = m_UpdateLockOwner,
                Parameters =
                {
                    new QueryParameter
                    {
                        Name = GetColumnName(WorkspaceColumn.WorkspaceId),
                        Value = workspaceId
                    }
                }
            };
        }

        public Query ResetLockOwnerQuery()
        {
            return new Query
            {
                Sql = m_ResetLockOwner
            };
        }

        /// <summary>
        /// Unlike SetLockOwnerQuery, this leaves other workspaces' flags alone.
        /// </summary>
        public Query ReleaseWorkspaceLock(int workspaceId)
        {
            return new Query
            {
                Sql = m_ReleaseWorkspaceLock,
                Parameters =
                {
                    new QueryParameter
                    {
                        Name = GetColumnName(WorkspaceColumn.WorkspaceId),
                        Value = workspaceId
                    }
                }
            };
        }

        /// <summary>
        /// IsActive is always true and IsLockOwner always 0 for a new row, whatever the record
        /// holds; the ticket column takes the record's CustomdataChangeTicket.
        /// </summary>
        public Query CreateWorkspaceQuery(WorkspaceRecordV15 workspaceRecord)
        {
            return new Query
            {
                Sql = m_CreateWorkspaceSql,

                Parameters =
                {
                    new QueryParameter
                    {
                        Name = GetColumnName(WorkspaceColumn.WorkspaceId),
                        Value = workspaceRecord.WorkspaceId
                    },
                    new QueryParameter
                    {
                        Name = GetColumnName(WorkspaceColumn.MachineName),
                        Value = workspaceRecord.MachineName
                    },
                     new QueryParameter
                    {
                        Name = GetColumnName(WorkspaceColumn.LocalPath),
                        Value = workspaceRecord.LocalPath
                    },
                     new QueryParameter
                    {
                        Name = GetColumnName(WorkspaceColumn.CustomData),
                        Value = workspaceRecord.CustomData
                    },
                     new QueryParameter
                    {
                        Name = GetColumnName(WorkspaceColumn.CustomDataTicket),
                        Value = workspaceRecord.CustomdataChangeTicket
                    },
                    new QueryParameter
                    {
                        Name = GetColumnName(WorkspaceColumn.Revision),
                        Value = workspaceRecord.Revision
                    },
                     new QueryParameter
                    {
                        Name = GetColumnName(WorkspaceColumn.PreviousRevision),
                        Value = workspaceRecord.PreviousRevision
                    },
                    new QueryParameter
                    {
                        Name = GetColumnName(WorkspaceColumn.IsActive),
                        Value = true
                    },
                    new QueryParameter
                    {
                        Name = GetColumnName(WorkspaceColumn.IsLockOwner),
                        Value = 0
                    }
                }
            };
        }

        /// <summary>
        /// Binds IsActive to false, so the row is marked inactive rather than removed.
        /// </summary>
        public Query DeleteWorkspaceQuery(int workspaceId)
        {
            return new Query
            {
                Sql = m_DeleteWorkspaceSql,

                Parameters =
                {
                    new QueryParameter
                    {
                        Name = GetColumnName(WorkspaceColumn.IsActive),
                        Value = false
                    },
                    new QueryParameter
                    {
                        Name = GetColumnName(WorkspaceColumn.WorkspaceId),
                        Value = workspaceId
                    }
                }
            };
        }

        /// <summary>
        /// Only rows with IsActive true are listed; soft-deleted ones are skipped.
        /// </summary>
        public Query GetWorkspacesQuery()
        {
            return new Query
            {
                Sql = m_GetWorkspacesSql,

                Parameters =
                {
                     new QueryParameter
                    {
                        Name = GetColumnName(WorkspaceColumn.IsActive),
                        Value = true
                    }
                }
            };
        }

        /// <summary>
        /// Needs both the id and IsActive true, so a soft-deleted workspace returns no row.
        /// </summary>
        public Query GetWorkspaceQuery(int workspaceId)
        {
            return new Query
            {
                Sql = m_GetWorkspaceSql,

                Parameters =
                {
                    new QueryParameter
                    {
                        Name = GetColumnName(WorkspaceColumn.WorkspaceId),
                        Value = workspaceId
                    },
                    new QueryParameter
                    {
                        Name = GetColumnName(WorkspaceColumn.IsActive),
                        Value = true
                    }
                }
            };
        }

        public Query UpdateWorkspaceCustomDataQuery(int workspaceId, string customData, Guid oldTicket, Guid newTicket)
        {
            return new Query
            {
                Sql = m_UpdateWorkspaceCustomDataSql,

                Parameters =
                {
                    new QueryParameter
                    {
                        Name = GetColumnName(WorkspaceColumn.WorkspaceId),
                        Value = workspaceId
                    },

                    new QueryParameter
                    {
                        Name = GetColumnName(WorkspaceColumn.CustomData),
                        Value = customData
                    },
                    new QueryParameter
                    {
                        Name = GetColumnName(WorkspaceColumn.CustomDataTicket),
                        Value = oldTicket
                    },
                    new QueryParameter
                    {
                        Name = GetColumnName(WorkspaceColumn.CustomDataTicket) + "New",
                        Value = newTicket
                    }
                }
            };
        }

        /// <summary>
        /// The query's single result is the number of rows holding the given ticket.
        /// </summary>
        public Query SelectNumberOfCustomdataChangeTicketsQuery(Guid customdataChangeTicket)
        {
            return new Query
            {
                Sql = m_SelectCustomdataTicketSql,

                Parameters =
                {
                    new QueryParameter
                    {
                        Name = GetColumnName(WorkspaceColumn.CustomDataTicket),
                        Value = customdataChangeTicket
                    }
                }
            };
        }

        /// <summary>
        /// Only the new revision is passed; the previous one is copied from the row by the SQL
        /// itself.
        /// </summary>
        public Query UpdateRevisionNumberQuery(int workspaceId, int revisionNumber)
        {
            return new Query
            {
                Sql = m_UpdateRevisionNumberSql,

                Parameters =
                {
                    new QueryParameter
                    {
                        Name = GetColumnName(WorkspaceColumn.WorkspaceId),
                        Value = workspaceId
                    },

                    new QueryParameter
                    {
                        Name = GetColumnName(WorkspaceColumn.Revision),
                        Value = revisionNumber
                    }
                }
            };
        }

        /// <summary>
        /// The arguments come as localPath then computerName, while the parameters bind
        /// computerName to MachineName and localPath to LocalPath.
        /// </summary>
        public Query UpdatePathQuery(int workspaceId, string localPath, string computerName)
        {
            return new Query
            {
                Sql = m_UpdatePathSql,

                Parameters =
                {
                    new QueryParameter
                    {
                        Name = GetColumnName(WorkspaceColumn.WorkspaceId),
                        Value = workspaceId
                    },

                    new QueryParameter
                    {
                        Name = GetColumnName(WorkspaceColumn.MachineName),
                        Value = computerName
                    },


                    new QueryParameter
                    {
                        Name = GetColumnName(WorkspaceColumn.LocalPath),
                        Value = localPath
                    }
                }
            };
        }

        /// <summary>
        /// Looks the column up in the metadata map; an enum value missing from the map throws
        /// KeyNotFoundException, which would surface in the constructor if that value were used
        /// there.
        /// </summary>
        public string GetColumnName(WorkspaceColumn column)
        {
            return m_Metadata.Columns[column];
        }

        /// <summary>
        /// Holds the table name and the enum-to-name map used by every statement. The upgrade steps
        /// write the same names, such as Workspace, CustomDataTicket and IsLockOwner, as literal
        /// text, so a name changed here must still match the actual schema.
        /// </summary>
        private class WorkspaceTableMetadata
        {
            internal string TableName
            {
                get { return "Workspace"; }
            }

            internal Dictionary<WorkspaceColumn, string> Columns { get; private set; }

            public WorkspaceTableMetadata()
            {
                // Each enum value maps to text equal to its own name; these strings serve both as
                // column names in the SQL and as parameter names, so changing an entry changes
                // both.
                Columns = new Dictionary<WorkspaceColumn, string>
                {
                    { WorkspaceColumn.WorkspaceId, "WorkspaceId" },
                    { WorkspaceColumn.MachineName, "MachineName" },
                    { WorkspaceColumn.LocalPath, "LocalPath" },
                    { WorkspaceColumn.CustomData, "CustomData" },
                    { WorkspaceColumn.CustomDataTicket, "CustomDataTicket" },
                    { WorkspaceColumn.Revision, "Revision" },
                    { WorkspaceColumn.IsActive, "IsActive" },
                    { WorkspaceColumn.PreviousRevision, "PreviousRevision" },
                    { WorkspaceColumn.IsLockOwner, "IsLockOwner" }
                };
            }
        }
    }
}

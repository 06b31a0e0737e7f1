using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;

namespace Siemens.Automation.Multiuser.Server.DataAccess
{
    /// <summary>
    /// Runs each call on its own connection to one database file, opened for the call and closed
    /// after it; BeginTransaction hands out an executor that keeps one connection and transaction
    /// until it is disposed.
    /// </summary>
    internal class QueryExecutor : QueryExecutorBase
    {
        private readonly string m_ConnectionString;

        private QueryExecutor(string connectionString)
        {
            m_ConnectionString = connectionString;
        }

        /// <summary>
        /// The path is put into the connection string as it is (DbStorage.GetDbPath prepares it);
        /// a missing file is created on first use. Connections keep their own transactions and
        /// never enlist in an ambient one.
        /// </summary>
        public static QueryExecutor ForDatabaseFile(string dbPath)
        {
            return new QueryExecutor("Data Source=" + dbPath + ";Version=3;Enlist=N;");
        }

        /// <summary>
        /// Opens a connection with foreign keys enforced (set here, since the native library
        /// leaves them off and the connection string key is not applied by the provider).
        /// </summary>
        internal static SQLiteConnection OpenConnection(string connectionString)
        {
            var connection = new SQLiteConnection(connectionString);
            connection.Open();
            DoExecuteNonQuery(connection, "PRAGMA foreign_keys = ON;");
            return connection;
        }

        public TransactionalQueryExecutor BeginTransaction()
        {
            return new TransactionalQueryExecutor(m_ConnectionString);
        }

        public override int ExecuteNonQuery(string sql, params QueryParameter[] parameters)
        {
            using (var connection = OpenConnection(m_ConnectionString))
            {
                return DoExecuteNonQuery(connection, sql, parameters);
            }
        }

        public override void ExecuteReader(string sql, Action<IDataReader> onRead, int limit, params QueryParameter[] parameters)
        {
            using (var connection = OpenConnection(m_ConnectionString))
            {
                DoExecuteReader(connection, sql, onRead, limit, parameters);
            }
        }

        public override void ExecuteReader(string sql, Action<IDataReader> onRead, params QueryParameter[] parameters)
        {
            using (var connection = OpenConnection(m_ConnectionString))
            {
                DoExecuteReader(connection, sql, onRead, null, parameters);
            }
        }

        public override IEnumerable<IDictionary<string, object>> ExecuteReader(string sql, int limit, params QueryParameter[] parameters)
        {
            return ReadRecords(sql, limit, parameters);
        }

        public override IEnumerable<IDictionary<string, object>> ExecuteReader(string sql, params QueryParameter[] parameters)
        {
            return ReadRecords(sql, null, parameters);
        }

        public override T ExecuteScalar<T>(string sql, params QueryParameter[] parameters)
        {
            using (var connection = OpenConnection(m_ConnectionString))
            {
                return DoExecuteScalar<T>(connection, sql, parameters);
            }
        }

        public override T ExecuteScalar<T>(Query query)
        {
            using (var connection = OpenConnection(m_ConnectionString))
            {
                return DoExecuteScalar<T>(connection, query);
            }
        }

        /// <summary>
        /// All queries run at once, in order, on one connection inside one transaction: either all
        /// of them take effect or, when one fails, none.
        /// </summary>
        public override IEnumerable<T> ExecuteScalar<T>(IEnumerable<Query> queries)
        {
            var results = new List<T>();
            using (var connection = OpenConnection(m_ConnectionString))
            using (var transaction = connection.BeginTransaction())
            {
                foreach (var query in queries)
                {
                    results.Add(DoExecuteScalar<T>(connection, query));
                }

                transaction.Commit();
            }

            return results;
        }

        /// <summary>
        /// Lazy like the base reader: the connection is opened when enumeration starts and closed
        /// when it ends or is disposed.
        /// </summary>
        private IEnumerable<IDictionary<string, object>> ReadRecords(string sql, int? limit, QueryParameter[] parameters)
        {
            using (var connection = OpenConnection(m_ConnectionString))
            {
                foreach (var record in DoExecuteReader(connection, sql, limit, parameters))
                {
                    yield return record;
                }
            }
        }
    }
}

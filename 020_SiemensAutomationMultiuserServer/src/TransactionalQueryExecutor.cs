/*
 * Runs each query on one SQLite connection that is opened, with a transaction begun on it, in the
 * constructor. Callers issue queries, call Commit when all succeed, and dispose the executor,
 * which releases the transaction and closes the connection; disposal without Commit leaves the
 * work uncommitted.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Data.SQLite;

namespace Siemens.Automation.Multiuser.Server.DataAccess
{
    internal class TransactionalQueryExecutor : QueryExecutorBase, IDisposable
    {
        private readonly SQLiteConnection m_Connection;
        private readonly SQLiteTransaction m_Transaction;

        public TransactionalQueryExecutor(string connectionString)
        {
            m_Connection = QueryExecutor.OpenConnection(connectionString);
            // Commands issued on this connection afterwards run inside this transaction, since
            // SQLite transactions belong to the connection.
            m_Transaction = m_Connection.BeginTransaction();
        }

        public override int ExecuteNonQuery(string sql, params QueryParameter[] parameters)
        {
            return DoExecuteNonQuery(m_Connection, sql, parameters);
        }

        public override void ExecuteReader(string sql, Action<IDataReader> onRead, int limit, params QueryParameter[] parameters)
        {
            DoExecuteReader(m_Connection, sql, onRead, limit, parameters);
        }

        public override void ExecuteReader(string sql, Action<IDataReader> onRead, params QueryParameter[] parameters)
        {
            DoExecuteReader(m_Connection, sql, onRead, null, parameters);
        }

        public override IEnumerable<IDictionary<string, object>> ExecuteReader(string sql, int limit, params QueryParameter[] parameters)
        {
            // The returned sequence runs its query only when enumerated, which must happen before
            // Dispose closes the connection.
            return DoExecuteReader(m_Connection, sql, limit, parameters);
        }

        public override IEnumerable<IDictionary<string, object>> ExecuteReader(string sql, params QueryParameter[] parameters)
        {
            return DoExecuteReader(m_Connection, sql, null, parameters);
        }

        public override T ExecuteScalar<T>(string sql, params QueryParameter[] parameters)
        {
            return DoExecuteScalar<T>(m_Connection, sql, parameters);
        }

        public override T ExecuteScalar<T>(Query query)
        {
            return DoExecuteScalar<T>(m_Connection, query);
        }

        /// <summary>
        /// Lazy: each query runs only when its result is enumerated, so the sequence must be
        /// consumed before Dispose.
        /// </summary>
        public override IEnumerable<T> ExecuteScalar<T>(IEnumerable<Query> queries)
        {
            foreach(var query in queries)
            {
                yield return DoExecuteScalar<T>(m_Connection, query);
            }
        }

        public void Commit()
        {
            m_Transaction.Commit();
        }

        public void Rollback()
        {
            m_Transaction.Rollback();
        }

        public void Dispose()
        {
            // The transaction is released before its connection is closed.
            m_Transaction.Dispose();

            m_Connection.Close();
            m_Connection.Dispose();
        }
    }
}

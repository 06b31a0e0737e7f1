/*
 * Shared base for SQLite query executors. Subclasses implement the string-and-parameters
 * overloads, typically by passing their own connection to the static Do helpers here, and the
 * Query overloads unpack Sql and Parameters and forward to them. Each helper creates and disposes
 * its own command, binds parameters through SetCommandSettings, and leaves opening, closing and
 * transactions of the connection to the caller.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Diagnostics.CodeAnalysis;

namespace Siemens.Automation.Multiuser.Server.DataAccess
{
    internal abstract class QueryExecutorBase : IQueryExecutor
    {
        public abstract int ExecuteNonQuery(string sql, params QueryParameter[] parameters);

        public abstract void ExecuteReader(string sql, Action<IDataReader> onRead, int limit, params QueryParameter[] parameters);

        public abstract void ExecuteReader(string sql, Action<IDataReader> onRead, params QueryParameter[] parameters);

        public abstract IEnumerable<IDictionary<string, object>> ExecuteReader(string sql, int limit, params QueryParameter[] parameters);

        public abstract IEnumerable<IDictionary<string, object>> ExecuteReader(string sql, params QueryParameter[] parameters);

        public abstract T ExecuteScalar<T>(string sql, params QueryParameter[] parameters) where T : struct;

        public abstract T ExecuteScalar<T>(Query query) where T : struct;

        public abstract IEnumerable<T> ExecuteScalar<T>(IEnumerable<Query> queries) where T : struct;

        public virtual int ExecuteNonQuery(Query query)
        {
            // Parameters is turned into an array to match the params argument of the overload it
            // forwards to.
            return ExecuteNonQuery(query.Sql, query.Parameters.ToArray());
        }

        public void ExecuteReader(Query query, Action<IDataReader> onRead)
        {
            ExecuteReader(query.Sql, onRead, query.Parameters.ToArray());
        }

        public void ExecuteReader(Query query, Action<IDataReader> onRead, int limit)
        {
            ExecuteReader(query.Sql, onRead, limit, query.Parameters.ToArray());
        }

        public IEnumerable<IDictionary<string, object>> ExecuteReader(Query query)
        {
            return ExecuteReader(query.Sql, query.Parameters.ToArray());
        }

        [SuppressMessage("Microsoft.Security", "CA2100:Review SQL queries for security vulnerabilities")]
        protected static void SetCommandSettings(IDbCommand command, string sql, params QueryParameter[] parameters)
        {
            command.CommandText = sql;

            foreach (var parameter in parameters)
            {
                var dbParameter = command.CreateParameter();
                dbParameter.ParameterName = parameter.Name;
                dbParameter.Value = parameter.Value;
                command.Parameters.Add(dbParameter);
            }
        }

        protected static int DoExecuteNonQuery(SQLiteConnection connection, string sql, params QueryParameter[] parameters)
        {
            using (var command = connection.CreateCommand())
            {
                SetCommandSettings(command, sql, parameters);
                return command.ExecuteNonQuery();
            }
        }

        protected static void DoExecuteReader(SQLiteConnection connection, string sql, Action<IDataReader> onRead, int? limit, params QueryParameter[] parameters)
        {
            using (var command = connection.CreateCommand())
            {
                SetCommandSettings(command, sql, parameters);

                using (SQLiteDataReader reader = command.ExecuteReader())
                {
                    var rowCount = 0;
                    // The limit is tested after Read, so with limit 2 the callback runs for two
                    // rows and a third row is read but not passed on; limit 0 passes no rows.
                    while (reader.HasRows && reader.Read() && (!limit.HasValue || rowCount < limit))
                    {
                        // The callback gets the live reader, which is disposed when this method
                        // returns, so it must read what it needs during the call.
                        onRead(reader);
                        rowCount++;
                    }
                }
            }
        }

        /// <summary>
        /// An iterator: the command does not run until enumeration starts, and the connection must
        /// stay open until enumeration ends, because command and reader are disposed only then.
        /// </summary>
        protected static IEnumerable<IDictionary<string, object>> DoExecuteReader(SQLiteConnection connection, string sql, int? limit, params QueryParameter[] parameters)
        {
            using (var command = connection.CreateCommand())
            {
                SetCommandSettings(command, sql, parameters);

                using (var reader = command.ExecuteReader())
                {
                    var rowCount = 0;
                    while (reader.Read() && (!limit.HasValue || rowCount < limit))
                    {
                        // Each row is copied into a new dictionary keyed by column name, so
                        // records stay usable after the reader moves on.
                        var record = new Dictionary<string, object>();
                        for (var i = 0; i < reader.FieldCount; i++)
                        {
                            record[reader.GetName(i)] = reader.GetValue(i);
                        }

                        rowCount++;

                        yield return record;
                    }
                }
            }
        }

        protected static T DoExecuteScalar<T>(SQLiteConnection connection, string sql, params QueryParameter[] parameters) where T : struct
        {
            using (var command = connection.CreateCommand())
            {
                SetCommandSettings(command, sql, parameters);

                var value = command.ExecuteScalar();
                // No row (null) and SQL NULL both become default(T), so an empty MAX query read as
                // int gives 0; other values go through Convert.ChangeType, where a long too big
                // for int throws OverflowException.
                return (value == null || value is DBNull) ? default(T) : (T)Convert.ChangeType(value, typeof(T));
            }
        }

        protected static T DoExecuteScalar<T>(SQLiteConnection connection, Query query) where T : struct
        {
            return DoExecuteScalar<T>(connection, query.Sql, query.Parameters.ToArray());
        }
    }
}

/*
 * Runs SQL given either as a Query or as raw text with QueryParameter values. Results come back
 * through a callback on an IDataReader, as rows of string-keyed dictionaries, or as scalars. Some
 * overloads also take a row limit.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace Siemens.Automation.Multiuser.Server.DataAccess
{
    internal interface IQueryExecutor
    {
        int ExecuteNonQuery(Query query);

        int ExecuteNonQuery(string sql, params QueryParameter[] parameters);

        void ExecuteReader(Query query, Action<IDataReader> onRead);

        void ExecuteReader(Query query, Action<IDataReader> onRead, int limit);

        void ExecuteReader(string sql, Action<IDataReader> onRead, int limit, params QueryParameter[] parameters);

        void ExecuteReader(string sql, Action<IDataReader> onRead, params QueryParameter[] parameters);

        /// <summary>
        /// Each row comes back as a dictionary keyed by string, with object values.
        /// </summary>
        IEnumerable<IDictionary<string, object>> ExecuteReader(Query query);

        IEnumerable<IDictionary<string, object>> ExecuteReader(string sql, int limit, params QueryParameter[] parameters);

        IEnumerable<IDictionary<string, object>> ExecuteReader(string sql, params QueryParameter[] parameters);

        /// <summary>
        /// Restricted to value types, so only struct results can be read as scalars.
        /// </summary>
        T ExecuteScalar<T>(string sql, params QueryParameter[] parameters) where T : struct;

        T ExecuteScalar<T>(Query query) where T : struct;

        /// <summary>
        /// Takes several queries and returns their scalar results as a sequence.
        /// </summary>
        IEnumerable<T> ExecuteScalar<T>(IEnumerable<Query> queries) where T : struct;
    }
}

using System.Collections.Generic;

namespace Siemens.Automation.Multiuser.Server.DataAccess
{
    /// <summary>
    /// SQL text with its named parameters; a parameter named "X" binds to "@X" in the text.
    /// </summary>
    internal class Query
    {
        public Query()
        {
        }

        public Query(string sql, params QueryParameter[] parameters)
        {
            Sql = sql;
            Parameters.AddRange(parameters);
        }

        public string Sql { get; set; }

        public List<QueryParameter> Parameters { get; } = new List<QueryParameter>();
    }
}

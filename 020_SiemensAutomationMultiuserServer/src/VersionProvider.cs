using System.Data.SQLite;

namespace Siemens.Automation.Multiuser.Server.DataAccess
{
    /// <summary>
    /// Reads and writes the schema version of one database file, kept in the one-row table
    /// DatabaseVersion, through the given executor (so inside its transaction, if it has one).
    /// </summary>
    internal class VersionProvider
    {
        private readonly IQueryExecutor m_QueryExecutor;

        public VersionProvider(IQueryExecutor queryExecutor)
        {
            m_QueryExecutor = queryExecutor;
        }

        /// <summary>
        /// Throws VersionNotFoundException when the file holds no version.
        /// </summary>
        public int GetDatabaseVersion()
        {
            int? version = null;
            try
            {
                m_QueryExecutor.ExecuteReader("SELECT Version FROM DatabaseVersion;", reader => version = System.Convert.ToInt32(reader["Version"]));
            }
            catch (SQLiteException e) when (e.ResultCode == SQLiteErrorCode.Error)
            {
                throw new VersionNotFoundException("The database has no version table", e);
            }

            if (!version.HasValue)
            {
                throw new VersionNotFoundException("The database has no version");
            }

            return version.Value;
        }

        public void SetDatabaseVersion(int version)
        {
            m_QueryExecutor.ExecuteNonQuery(
                "CREATE TABLE IF NOT EXISTS DatabaseVersion (Version INTEGER NOT NULL); " +
                "DELETE FROM DatabaseVersion; " +
                "INSERT INTO DatabaseVersion (Version) VALUES (@Version);",
                new QueryParameter("Version", version));
        }
    }
}

using System.IO;
using Ninject;

namespace Siemens.Automation.Multiuser.Server.DataAccess
{
    /// <summary>
    /// Base of the classes that own one database file. On activation (Ninject calls Initialize
    /// once the subclass is fully built) a missing file is created with the subclass's tables and
    /// stamped with DefaultDatabaseVersion; an existing file is brought to the latest version by
    /// the upgrader.
    /// </summary>
    internal abstract class DataAccessBase : IInitializable
    {
        private readonly string m_DbPath;
        private readonly IDatabaseUpgrader m_DbUpgrader;

        protected DataAccessBase(string dbPath, IDatabaseUpgrader dbUpgrader)
        {
            m_DbPath = dbPath;
            m_DbUpgrader = dbUpgrader;
            QueryExecuter = QueryExecutor.ForDatabaseFile(dbPath);
        }

        protected QueryExecutor QueryExecuter { get; }

        /// <summary>
        /// The version a newly created file is stamped with.
        /// </summary>
        protected abstract int DefaultDatabaseVersion { get; }

        /// <summary>
        /// Creates the tables of a new, empty database file.
        /// </summary>
        protected abstract void CreateTable();

        public void Initialize()
        {
            if (File.Exists(m_DbPath))
            {
                m_DbUpgrader.Upgrade(m_DbPath);
                return;
            }

            var folder = Path.GetDirectoryName(m_DbPath);
            if (!string.IsNullOrEmpty(folder))
            {
                Directory.CreateDirectory(folder);
            }

            CreateTable();
            new VersionProvider(QueryExecuter).SetDatabaseVersion(DefaultDatabaseVersion);
        }
    }
}

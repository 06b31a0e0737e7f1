using System.IO;

namespace Siemens.Automation.Multiuser.Server.DataAccess
{
    public class DbStorage
    {
        private readonly string m_StorageFolder;

        public DbStorage(string storageFolder)
        {
            m_StorageFolder = storageFolder;
        }

        /// <summary>
        /// Combines the storage folder with the file name for use as a connection data source.
        /// </summary>
        internal virtual string GetDbPath(string dbFileName)
        {
            var dbPath = Path.Combine(m_StorageFolder, dbFileName);

            // NOTE: A backslash directly before a semicolon is doubled so that it is not taken as an escape prefix in the data source property.
            return dbPath.Replace(@"\;", @"\\;");
        }
    }
}

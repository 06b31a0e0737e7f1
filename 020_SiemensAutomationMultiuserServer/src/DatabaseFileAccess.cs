/*
 * Unpacks an archived directory from the given stream into the database folder. The folder path
 * comes from DbStorage and is fixed when the object is constructed.
 */
using System.IO;
using static Siemens.Automation.Archiving.ArchivingServiceFacade;

namespace Siemens.Automation.Multiuser.Server.DataAccess
{
    sealed class DatabaseFileAccess : IDatabaseFileAccess
    {
        private readonly string m_DbPath;

        public DatabaseFileAccess(DbStorage dbStorage)
        {
            m_DbPath = dbStorage.GetDbPath(string.Empty);
        }

        public void PutDatabaseFiles(Stream stream)
        {
            DirectoryArchivingHelper.ExtractDirectory(stream, m_DbPath);
        }
    }
}

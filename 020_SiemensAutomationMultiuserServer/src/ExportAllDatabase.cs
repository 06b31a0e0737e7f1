using System.IO;
using System.Linq;
using Siemens.Automation.Portal.Project.Server.UploadDownload.Exceptions;
using static Siemens.Automation.Archiving.ArchivingServiceFacade;

namespace Siemens.Automation.Multiuser.Server.DataAccess
{
    /// <summary>
    /// Packs the project's database folder into one archive, in the form DatabaseFileAccess
    /// unpacks, and returns its bytes. The archive is written to "&lt;temp&gt;/&lt;project&gt;.zip",
    /// which the export server deletes when the export ends.
    /// </summary>
    internal sealed class ExportAllDatabase : IExportAllDatabase
    {
        private readonly string m_DbPath;

        public ExportAllDatabase(DbStorage dbStorage)
        {
            m_DbPath = dbStorage.GetDbPath(string.Empty);
        }

        public byte[] GetCompressedBytesOfAllDatabese(string projectName)
        {
            if (!Directory.Exists(m_DbPath) || !Directory.EnumerateFiles(m_DbPath, "*.db").Any())
            {
                throw new DatabaseFileNotFoundException("No database files found in " + m_DbPath);
            }

            var archiveFilePath = Path.Combine(Path.GetTempPath(), projectName + ".zip");
            if (File.Exists(archiveFilePath))
            {
                File.Delete(archiveFilePath);
            }

            DirectoryArchivingHelper.ArchiveDirectory(m_DbPath, archiveFilePath);
            return File.ReadAllBytes(archiveFilePath);
        }
    }
}

/*
 * Runs a database import as a session named by the project: start registers an ImportJob, chunks
 * go to that job, and end or cancel finishes it and removes the session. The calls for one name
 * must follow this order, since every later call looks up the session that start added.
 */
using System;
using Siemens.Automation.Multiuser.Server.DataAccess;
using Siemens.Automation.Portal.Project.Server.Configuration;
using Siemens.Automation.Portal.Project.Server.ExportImport;
using Siemens.Automation.Portal.Project.Server.UploadDownload.Jobs;

namespace Siemens.Automation.Portal.Project.Server.Workspace
{
    internal sealed class ImportDatabaseServer : IImportDatabaseServer
    {
        private readonly int m_MaxImportCount;
        private readonly ExportDbDeltaJobs m_Sessions;
        private readonly IDatabaseFileAccess m_DatabaseFileAccess;

        public ImportDatabaseServer(IDatabaseFileAccess databaseFileAccess, ExportDbDeltaJobs exportDeltaJob, ResourceLimits resourceLimits)
        {
            if (exportDeltaJob == null)
            {
                throw new ArgumentNullException(nameof(exportDeltaJob));
            }
            if (resourceLimits == null)
            {
                throw new ArgumentNullException(nameof(resourceLimits));
            }

            m_DatabaseFileAccess = databaseFileAccess;
            m_Sessions = exportDeltaJob;
            // The concurrent download limit is the limit passed to AddSession for imports.
            m_MaxImportCount = resourceLimits.NumberOfAllowedConcurrentDownloads;
        }

        public void StartImportProjectDatabase(string projectName)
        {
            ImportJob job = new ImportJob(Multiuser.Communication.Common.Compression.CompressionStrategy.NoCompression, m_DatabaseFileAccess);
            // The session is registered before the job starts, so if AddSession throws, no stream
            // is created.
            m_Sessions.AddSession(projectName, new DatabaseDelataJob(projectName, job), m_MaxImportCount);
            job.Start();
        }

        public void PutImportProjectDatabaseChunk(string projectName, byte[] fileBytes)
        {
            // The cast throws InvalidCastException if the session holds another job type.
            ImportJob job = (ImportJob)m_Sessions.GetSession(projectName).Job;
            job.PutChunk(fileBytes);
        }

        public void EndImportProjectDatabase(string projectName)
        {
            // RemoveSession runs only after End, which writes the collected data to the database
            // files, returns.
            m_Sessions.GetSession(projectName).Job.End();
            m_Sessions.RemoveSession(projectName);
        }

        public void CancelImportProjectDatabase(string projectName)
        {
            // Cancel stops the job, and the session is then removed from this name.
            m_Sessions.GetSession(projectName).Job.Cancel();
            m_Sessions.RemoveSession(projectName);
        }
    }
}

/*
 * Serves one project's database to a client as a series of byte chunks, keyed by project name. A
 * start call registers an ExportJob session in the shared session store, reads the compressed
 * bytes of the whole database and hands them to the job. Chunk calls read from that job, an end
 * call finishes it, deletes a temp zip and drops the session, and a cancel call cancels the
 * session and deletes the zip. Chunk and end look up the session that start created, so start must
 * come first.
 */
namespace Siemens.Automation.Portal.Project.Server
{
    using System;
    using System.IO;
    using System.ServiceModel;
    using log4net;
    using Multiuser.Communication.Common.Timeout;
    using Multiuser.Server.Common.Configuration;
    using Multiuser.Server.DataAccess;
    using Ninject;
    using Project.Server.ExportImport;

    internal class ExportDataBaseServer : IExportDatabaseServer
    {
        /// <summary>
        /// 8 * 1024 * 1024 = 8,388,608 bytes; the constructor assigns it as the chunk size of every
        /// job.
        /// </summary>
        public const int DefaultChunkSize = 8 * /*MiB*/ 1024 * /*KiB*/ 1024;
        private readonly int m_TimeOut;
        /// <summary>
        /// Session store shared by all operations; the project name is the key, so each project has
        /// one export at a time.
        /// </summary>
        private readonly ExportDbDeltaJobs m_Sessions;
        private readonly int m_ExportChunkSize;
        private readonly int m_MaxExportCount;
        private readonly IExportAllDatabase m_ExportAllDatabase;

        private ILog m_Log;
        [Inject]
        public ILog Log
        {
            get
            {
                // Falls back to a null logger when injection has not set one, so callers never
                // check Log for null.
                return m_Log ?? Multiuser.Server.Common.Logging.NullLog.Instance;
            }
            set
            {
                m_Log = value;
            }
        }

        /// <summary>
        /// The timeout and the concurrency cap are read once here and reused for every export job
        /// this instance starts.
        /// </summary>
        public ExportDataBaseServer(IExportAllDatabase expoAllDatabase, ExportDbDeltaJobs exportDeltaJob, TimeOutConfig timeOutConfig, Portal.Project.Server.Configuration.ResourceLimits resourceLimits)
        {
            if (expoAllDatabase == null)
            {
                throw new ArgumentNullException("expoAllDatabase");
            }
            if (exportDeltaJob == null)
            {
                throw new ArgumentNullException("exportDeltaJob");
            }
            if (timeOutConfig == null)
            {
                throw new ArgumentNullException("timeOutConfig");
            }

            m_ExportAllDatabase = expoAllDatabase;
            m_Sessions = exportDeltaJob;
            m_ExportChunkSize = DefaultChunkSize;
            m_TimeOut = timeOutConfig.ProjectDownloadTimeOut;
            m_MaxExportCount = resourceLimits.NumberOfAllowedConcurrentDownloads;
        }

        public void StartExportProjectDatabase(string projectName)
        {
            StartExportCore(projectName);
        }

        public byte[] GetExportProjectDatabaseChunk(string projectName)
        {
            // The cast relies on StartExportCore having stored an ExportJob as the session's job.
            var result = (ExportJob) m_Sessions.GetSession(projectName).Job;
            return result.GetChunk();
        }

        public void EndExportProjectDatabase(string projectName)
        {
            var session = m_Sessions.GetSession(projectName);
            try
            {
                // Job failures arrive wrapped in AggregateException; the handler logs the
                // innermost exception's message at error level and its full detail at debug level,
                // then rethrows it, skipping the cleanup below.
                session.Job.End();
            }
            catch (AggregateException ex)
            {
                var baseEx = ex.GetBaseException();
                Log.ErrorFormat("Export failed with message: {0}", baseEx.Message);
                Log.DebugFormat("Export failed. Details: {0}", baseEx);
                throw baseEx;
            }
            // Cleanup runs only after End has returned without an exception.
            DeleteTempFile(projectName);
            m_Sessions.RemoveSession(projectName);
        }
        
        public void CancelExportProjectDatabase(string projectName)
        {
            // Cancelling is left to the session store; the temp zip is removed afterwards in any
            // case.
            m_Sessions.CancelSession(projectName);
            DeleteTempFile(projectName);
        }
        
        private void StartExportCore(string projectName)
        {
            var exp = new ExportJob(m_ExportChunkSize, m_TimeOut, Log);
            // The session is added, together with the concurrency cap, before the database is
            // read, so a failed read has to remove it again.
            m_Sessions.AddSession(projectName, new DatabaseDelataJob(projectName, exp), m_MaxExportCount);
            byte[] zippedDb;
            try
            {
                zippedDb = m_ExportAllDatabase.GetCompressedBytesOfAllDatabese(projectName);
            }
            catch
            {
                // Drops the session that was just added, so a failed start leaves no entry under
                // this project name; the bare throw keeps the original exception.
                m_Sessions.RemoveSession(projectName);
                throw;
            }
            // The job gets the whole compressed database in memory, and later chunk calls are
            // served from it.
            exp.Start(zippedDb);
        }

        private void DeleteTempFile(string projectName)
        {
            // For project "Line1" this gives "Line1.zip" in the system temp folder; if no such
            // file exists, nothing is deleted.
            var tempDbFile = Path.Combine(Path.GetTempPath(), projectName + ".zip");
            if (File.Exists(tempDbFile))
            {
                File.Delete(tempDbFile);
            }
        }
    }
}

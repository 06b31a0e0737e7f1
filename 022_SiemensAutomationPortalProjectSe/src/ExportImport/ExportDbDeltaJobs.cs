/*
 * Keeps one DatabaseDelataJob per project name in a concurrent dictionary and caps how many may be
 * registered at once. AddSession registers a job, and GetSession looks one up and throws when it
 * is absent. RemoveSession and CancelSession unregister an entry and dispose its job, with
 * CancelSession cancelling it first.
 */
using System.Collections.Concurrent;
using Siemens.Automation.Portal.Project.Server.ErrorHandling;
using Siemens.Automation.Portal.Project.Server.UploadDownload;
using Siemens.Automation.Portal.Project.Server.UploadDownload.Exceptions;

namespace Siemens.Automation.Portal.Project.Server.ExportImport
{
    internal class ExportDbDeltaJobs
    {
        private readonly ConcurrentDictionary<string, DatabaseDelataJob> m_Jobs;
        /// <summary>
        /// Guards AddSession so the count check and the insertion happen as one step; without it,
        /// two callers could both pass the limit check.
        /// </summary>
        private readonly object m_SyncObject = new object();

        public ExportDbDeltaJobs()
        {
            m_Jobs = new ConcurrentDictionary<string, DatabaseDelataJob>();
        }

        public void AddSession(string projectName, DatabaseDelataJob session, int numberOfMaxConcurrentJob)
        {
            lock (m_SyncObject)
            {
                // The limit is passed on each call; for example, with 3 sessions registered and a
                // limit of 3, the call throws OperationLimitReachedException.
                if (m_Jobs.Count == numberOfMaxConcurrentJob)
                {
                    throw new OperationLimitReachedException(numberOfMaxConcurrentJob);
                }

                // TryAdd fails when the project already has an entry, which is reported as
                // DuplicateSessionException; the existing session is left as it is.
                if (!m_Jobs.TryAdd(projectName, session))
                {
                    throw new DuplicateSessionException(string.Format("The Project{0} already has a active session.", projectName));
                }
            }
        }

        public DatabaseDelataJob GetSession(string projectName)
        {
            DatabaseDelataJob exportJob;
            if (!m_Jobs.TryGetValue(projectName, out exportJob))
            {
                throw new SessionNotFoundException(string.Format("Upload or Download Database files of project [{0}] was not found. Session have expired due to timeout.", projectName));
            }

            return exportJob;
        }

        public void RemoveSession(string projectName)
        {
            DatabaseDelataJob exportJob;
            // Only the caller whose TryRemove succeeds disposes the job, so two removals of the
            // same project dispose it once; an unknown name is ignored.
            if (m_Jobs.TryRemove(projectName, out exportJob))
            {
                exportJob.Job.Dispose();
            }
        }

        public void CancelSession(string projectName)
        {
            DatabaseDelataJob exportJob;
            if (!m_Jobs.TryRemove(projectName, out exportJob))
            {
                return;
            }

            // Cancel comes before Dispose, so the job's cancellation token is signalled before its
            // resources are released.
            exportJob.Job.Cancel();
            exportJob.Job.Dispose();
        }
    }
}

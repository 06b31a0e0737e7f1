/*
 * Publishes project-server metrics through seven writable Windows performance counters in one
 * category. Each counter uses an instance named after the escaped project name, so several project
 * servers on one machine report separately. Each IProjectPerfmon call writes to one counter: some
 * calls set the raw value, others add to it. Dispose removes the instances and then releases the
 * counters.
 */
using System;
using System.Diagnostics;
using log4net;
using Siemens.Automation.Portal.Project.Server.Configuration;

namespace Siemens.Automation.Portal.Project.Server.PerformanceMonitoring
{
    class ProjectPerfmon : IDisposable, IProjectPerfmon
    {
        readonly PerformanceCounter m_NrOfWorkspacesCounter;

        readonly PerformanceCounter m_IsLockedCounter;
        readonly PerformanceCounter m_JournalSizeCounter;
        readonly PerformanceCounter m_UploadRateCounter;
        readonly PerformanceCounter m_UploadSizeCounter;
        readonly PerformanceCounter m_ProjectSizeCounter;
        readonly PerformanceCounter m_NrOfCallsCounter;

        /// <summary>
        /// Any counter constructor can throw, for example when the category or counter name is
        /// missing or access is denied; ExceptionSafeProjectPerfmon catches those failures when it
        /// wraps this constructor.
        /// </summary>
        public ProjectPerfmon(Options options, ILog log)
        {
            string instanceName = PerfmonInstanceName.Escape(options.ProjectName);

            // readOnly: false opens the counter for writing; without it, setting RawValue or
            // calling Increment would fail.
            m_NrOfWorkspacesCounter = new PerformanceCounter("TIA-Portal Project Server", "# of local sessions", instanceName, readOnly: false);

            m_IsLockedCounter = new PerformanceCounter("TIA-Portal Project Server", "Is project locked", instanceName, readOnly: false);

            m_JournalSizeCounter = new PerformanceCounter("TIA-Portal Project Server", "Journal # of records", instanceName, readOnly: false);

            m_UploadRateCounter = new PerformanceCounter("TIA-Portal Project Server", "# of bytes uploaded per second", instanceName, readOnly: false);

            m_UploadSizeCounter = new PerformanceCounter("TIA-Portal Project Server", "# of bytes transferred", instanceName, readOnly: false);

            m_ProjectSizeCounter = new PerformanceCounter("TIA-Portal Project Server", "project size in bytes", instanceName, readOnly: false);

            m_NrOfCallsCounter = new PerformanceCounter("TIA-Portal Project Server", "# of calls per second", instanceName, readOnly: false);

            log.InfoFormat("Performance monitoring is enabled for project server [{0}].", instanceName);
        }

        /// <summary>
        /// The instances are removed before the counters are disposed, so the project's rows
        /// disappear from the shared category instead of staying behind with their last values.
        /// </summary>
        public void Dispose()
        {
            m_IsLockedCounter.RemoveInstance();
            m_NrOfWorkspacesCounter.RemoveInstance();
            m_ProjectSizeCounter.RemoveInstance();
            m_NrOfCallsCounter.RemoveInstance();

            m_UploadSizeCounter.RemoveInstance();
            m_UploadRateCounter.RemoveInstance();
            m_JournalSizeCounter.RemoveInstance();

            m_IsLockedCounter.Dispose();
            m_NrOfWorkspacesCounter.Dispose();
            m_JournalSizeCounter.Dispose();
            m_UploadRateCounter.Dispose();
            m_UploadSizeCounter.Dispose();
            m_NrOfCallsCounter.Dispose();
            m_ProjectSizeCounter.Dispose();
        }

        public void SetNrOfWorkspaces(long nrOfWorkspaces)
        {
            // Assigning RawValue overwrites the count, while IncNrOfWorkspaces and
            // DecNrOfWorkspaces adjust it by one from whatever value is currently stored.
            m_NrOfWorkspacesCounter.RawValue = nrOfWorkspaces;
        }

        public void IncNrOfWorkspaces()
        {
            m_NrOfWorkspacesCounter.Increment();
        }

        public void DecNrOfWorkspaces()
        {
            m_NrOfWorkspacesCounter.Decrement();
        }

        public void SetBytesUploaded(long nrOfBytes)
        {
            // The value given is written as the raw sample; this method does not compute any
            // per-second figure.
            m_UploadRateCounter.RawValue = nrOfBytes;
        }

        public void SetUploadSizeBytes(long nrOfBytes)
        {
            // Despite the method name, this adds to the counter, so the value builds up: two calls
            // with 1000 bytes each leave 2000.
            m_UploadSizeCounter.IncrementBy(nrOfBytes);
        }

        public void SetProjectSizeBytes(long nrOfBytes)
        {
            m_ProjectSizeCounter.RawValue = nrOfBytes;
        }

        public void IncNrOfCalls()
        {
            m_NrOfCallsCounter.Increment();
        }

        public void SetIsProjectLocked(bool isLocked)
        {
            // The counter holds 1 when the project is locked and 0 when it is not.
            m_IsLockedCounter.RawValue = isLocked ? 1L : 0L;
        }

        public void SetJournalSize(long nrOfRecords)
        {
            m_JournalSizeCounter.RawValue = nrOfRecords;
        }

        public void IncJournalSize(long nrOfRecords)
        {
            // Adds to the record count set by SetJournalSize: a journal set to 500 and then
            // increased by 20 reads 520.
            m_JournalSizeCounter.IncrementBy(nrOfRecords);
        }
    }
}

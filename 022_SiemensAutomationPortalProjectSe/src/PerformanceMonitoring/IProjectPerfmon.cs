/*
 * Counters a project server updates: workspace count, lock state, journal size, upload and project
 * sizes, and calls.
 */
namespace Siemens.Automation.Portal.Project.Server.PerformanceMonitoring
{
    /// <summary>
    /// The performance counters of one project server.
    /// </summary>
    internal interface IProjectPerfmon
    {
        void SetNrOfWorkspaces(long nrOfWorkspaces);

        void IncNrOfWorkspaces();

        void DecNrOfWorkspaces();

        void SetIsProjectLocked(bool isLocked);

        /// <summary>
        /// Set replaces the journal count, while Inc adds records to it.
        /// </summary>
        void SetJournalSize(long nrOfRecords);

        void IncJournalSize(long nrOfRecords);

        void SetBytesUploaded(long nrOfBytes);

        void SetUploadSizeBytes(long nrOfBytes);

        void SetProjectSizeBytes(long nrOfBytes);

        void IncNrOfCalls();
    }
}

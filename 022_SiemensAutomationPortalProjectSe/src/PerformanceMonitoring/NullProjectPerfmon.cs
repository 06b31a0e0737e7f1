/*
 * Implements IProjectPerfmon with methods that do nothing, for use when performance counters are
 * disabled, missing or failing. It can be built in two ways: the shared instance logs nothing, and
 * the public constructor logs one message naming the project.
 */
using log4net;
using Siemens.Automation.Portal.Project.Server.Configuration;

namespace Siemens.Automation.Portal.Project.Server.PerformanceMonitoring
{
    class NullProjectPerfmon : IProjectPerfmon
    {
        /// <summary>
        /// This shared instance comes from the private constructor, so creating it needs no options
        /// or log and writes no message.
        /// </summary>
        public static readonly IProjectPerfmon Instance = new NullProjectPerfmon();

        NullProjectPerfmon()
        {
        }

        /// <summary>
        /// Reads only ProjectName from the options, so a null options argument or log throws here.
        /// </summary>
        public NullProjectPerfmon(Options options, ILog log)
        {
            string instanceName = options.ProjectName;

            log.InfoFormat("Performance monitoring is enabled for project server [{0}].", instanceName);
        }

        public void SetNrOfWorkspaces(long nrOfWorkspaces)
        {
        }

        public void IncNrOfWorkspaces()
        {
        }

        public void DecNrOfWorkspaces()
        {
        }

        public void SetIsProjectLocked(bool isLocked)
        {
        }

        public void SetJournalSize(long nrOfRecords)
        {
        }

        public void IncJournalSize(long nrOfRecords)
        {
        }

        public void SetBytesUploaded(long nrOfBytes)
        {
        }

        public void SetUploadSizeBytes(long nrOfBytes)
        {
        }

        public void SetProjectSizeBytes(long nrOfBytes)
        {
        }

        public void IncNrOfCalls()
        {
        }
    }
}

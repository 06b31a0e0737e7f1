/*
 * No-op IPerfmon implementation whose methods ignore their arguments. The shared Instance is built
 * through the silent private constructor, while the public constructor logs that monitoring is
 * disabled; ExceptionSafePerfmon uses the latter as its fallback.
 */
namespace Siemens.Automation.Portal.Server.Host.PerformanceMonitoring
{
    using log4net;

    internal class NullPerfmon : IPerfmon
    {
        private NullPerfmon()
        {
        }

        public NullPerfmon(ILog log)
        {
            log.Info("Performance monitoring is disabled.");
        }

        /// <summary>
        /// Used as the default for ProjectRepositoryService.Perfmon, so counter calls work when no
        /// monitor is injected.
        /// </summary>
        public static readonly IPerfmon Instance = new NullPerfmon();

        public void SetNrOfProjects(long nrOfProjects)
        {
        }

        public void IncNrOfProjects()
        {
        }

        public void DecNrOfProjects()
        {
        }

        public void SetNrOfActiveProjects(long nrOfActiveProjects)
        {
        }
        
        public void IncNrOfActiveProjects()
        {
        }

        public void DecNrOfActiveProjects()
        {
        }

        public void RemoveProjectCounters(string projectName)
        {
        }
    }
}

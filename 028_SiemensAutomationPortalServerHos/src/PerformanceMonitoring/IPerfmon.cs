namespace Siemens.Automation.Portal.Server.Host.PerformanceMonitoring
{
    /// <summary>
    /// The repository server's performance counters: the number of stored projects, the number of
    /// running project servers, and the removal of a project's own counter instances.
    /// </summary>
    internal interface IPerfmon
    {
        void SetNrOfProjects(long nrOfProjects);

        void IncNrOfProjects();

        void DecNrOfProjects();

        void SetNrOfActiveProjects(long nrOfActiveProjects);

        void IncNrOfActiveProjects();

        void DecNrOfActiveProjects();

        void RemoveProjectCounters(string projectName);
    }
}

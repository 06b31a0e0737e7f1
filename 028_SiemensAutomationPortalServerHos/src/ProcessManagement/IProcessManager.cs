namespace Siemens.Automation.Portal.Server.Host.ProcessManagement
{
    /// <summary>
    /// Runs at most one project server per project name.
    /// </summary>
    internal interface IProcessManager
    {
        /// <summary>
        /// Starts the project server of the project unless it runs already; returns its port.
        /// </summary>
        int StartProcessByName(string processName);

        void StopProcessByName(string processName);

        void StopAllProcesses();
    }
}

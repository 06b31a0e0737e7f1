namespace Siemens.Automation.Portal.Server.Host.ProcessManagement
{
    /// <summary>
    /// Runs the one access-control server of the repository server.
    /// </summary>
    internal interface IAccessControlProcessManager
    {
        /// <summary>
        /// Starts the access-control server unless it runs already; returns its port.
        /// </summary>
        int StartProcess();

        void StopProcess();
    }
}

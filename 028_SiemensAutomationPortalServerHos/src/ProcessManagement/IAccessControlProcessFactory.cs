namespace Siemens.Automation.Portal.Server.Host.ProcessManagement
{
    /// <summary>
    /// Starts the access-control server and returns once it has acknowledged its start.
    /// </summary>
    internal interface IAccessControlProcessFactory
    {
        IAccessControlProcess CreateAndWait();
    }
}

namespace Siemens.Automation.Portal.Server.Host.ProcessManagement
{
    /// <summary>
    /// Hands out the ports of project servers; disposing an allocation gives its port back.
    /// </summary>
    internal interface IPortPool
    {
        PortAllocation Allocate();
    }
}

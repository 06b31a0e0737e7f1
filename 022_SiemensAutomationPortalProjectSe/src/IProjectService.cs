using Siemens.Automation.Project.Server.ServiceContract;

namespace Siemens.Automation.Portal.Project.Server
{
    /// <summary>
    /// The one service object of a project server: every contract version and the security
    /// contract, served by the same instance.
    /// </summary>
    internal interface IProjectService : IProjectContractV14, IProjectContractV15, IProjectContractV30, IProjectSecurityContract
    {
    }
}

using Siemens.Automation.Multiuser.Server.Common.ErrorHandling;
using Siemens.Automation.Project.Server.ServiceContract;

namespace Siemens.Automation.Portal.Project.Server.ErrorHandling
{
    /// <summary>
    /// Maps faults for operations of the project contracts through the supplied fault provider.
    /// </summary>
    internal class ProjectServerErrorHandler : ErrorHandler
    {
        public ProjectServerErrorHandler(IFaultProvider faultProvider)
            : base(typeof(IProjectContractV30), faultProvider)
        {
        }
    }
}

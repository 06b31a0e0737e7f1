/*
 * Binds the shared ErrorHandler to the project repository contract type and leaves building the
 * fault messages to the injected fault provider.
 */
using System.ServiceModel.Channels;
using Siemens.Automation.Multiuser.Server.Common.ErrorHandling;
using Siemens.Automation.Portal.Server.ServiceContract;

namespace Siemens.Automation.Portal.Server.Host.ErrorHandling
{
    internal class PortalServerErrorHandler : ErrorHandler
    {
        public PortalServerErrorHandler(IFaultProvider faultProvider)
            : base(typeof(IProjectRepositoryContract), faultProvider)
        {
            
        }
    }
}

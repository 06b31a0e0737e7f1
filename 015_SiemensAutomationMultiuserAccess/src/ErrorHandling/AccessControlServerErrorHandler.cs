using Siemens.Automation.Multiuser.AccessControl.ServiceContract.DataAccess;
using Siemens.Automation.Multiuser.Server.Common.ErrorHandling;

namespace Siemens.Automation.Multiuser.AccessControl.ErrorHandling
{
    /// <summary>
    /// Maps faults for operations of IAccessControlContract through the supplied fault provider.
    /// </summary>
    internal class AccessControlServerErrorHandler : ErrorHandler
    {
        public AccessControlServerErrorHandler(IFaultProvider faultProvider)
            : base(typeof(IAccessControlContract), faultProvider)
        {
        }
    }
}

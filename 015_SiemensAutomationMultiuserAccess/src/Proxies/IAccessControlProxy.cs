using Siemens.Automation.Multiuser.AccessControl.ServiceContract.DataAccess;
using Siemens.Automation.Multiuser.Communication.Common.Proxies;

namespace Siemens.Automation.Multiuser.AccessControl.Proxies
{
    /// <summary>
    /// A client channel to the access-control service that tells whether it may still be used.
    /// </summary>
    internal interface IAccessControlProxy : IAccessControlContract, IDisposableProxy
    {
    }
}

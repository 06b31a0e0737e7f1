// ProjectRepositoryService imports this namespace of the access-control contract; no folder
// declares it yet and none of its types is used. This placeholder keeps the import compiling until
// the contract (016) declares the namespace; then this file goes.
namespace Siemens.Automation.Multiuser.AccessControl.ServiceContract.Common.Security
{
    internal static class PendingNamespace
    {
    }
}

using System.Security.Principal;
using Siemens.Automation.Multiuser.AccessControl.ServiceContract;

namespace Siemens.Automation.Multiuser.AccessControl.Security
{
    /// <summary>
    /// Resolves the role of a caller's identity through the access-control server at the given
    /// address: its own role, else the highest role of its groups.
    /// </summary>
    public interface IRoleResolverWorkFlow
    {
        /// <summary>
        /// The server-wide role of the identity.
        /// </summary>
        bool TryGetRoleForEntity(AccessControlAddress accessControlAddress, WindowsIdentity identity, out string role);

        /// <summary>
        /// The higher of the identity's role in the project and its server-wide role.
        /// </summary>
        bool TryGetProjectRoleForEntity(AccessControlAddress accessControlAddress, WindowsIdentity identity, string projectId, out string role);
    }
}

using System.Security.Principal;

namespace Siemens.Automation.Multiuser.Server.Common.Security
{
    /// <summary>
    /// Answers whether the calling identity holds a role (or a higher one).
    /// </summary>
    public interface IRoleResolver
    {
        bool IsUserInRole(WindowsIdentity identity, string roleName);
    }
}

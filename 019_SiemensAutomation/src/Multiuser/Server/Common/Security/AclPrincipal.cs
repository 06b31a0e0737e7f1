/*
 * Exposes a Windows identity as an IPrincipal. Every role check is handed to the injected resolver
 * together with that identity.
 */
using System.Security.Principal;

namespace Siemens.Automation.Multiuser.Server.Common.Security
{
   public sealed class AclPrincipal : IPrincipal
   {
      public AclPrincipal(WindowsIdentity identity, IRoleResolver roleResolver)
      {
         m_Identity = identity;
         m_RoleResolver = roleResolver;
      }
      public IIdentity Identity => m_Identity;

      public bool IsInRole(string role)
      {
         return m_RoleResolver.IsUserInRole(m_Identity, role);
      }

      private readonly WindowsIdentity m_Identity;
      private readonly IRoleResolver m_RoleResolver;
   }
}

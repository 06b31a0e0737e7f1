/*
 * Pairs a security identifier with a display name. The identifier is null when name resolution
 * failed.
 */
using System.Security.Principal;

namespace Siemens.Automation.Multiuser.Server.Common.Security
{
   public struct Account
   {
      public Account(SecurityIdentifier sid, string name)
      {
         Sid = sid;
         Name = name;
      }

      public SecurityIdentifier Sid { get; }
      public string Name { get; }
   }
}

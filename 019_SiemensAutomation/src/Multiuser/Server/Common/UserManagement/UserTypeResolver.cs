/*
 * Resolves the name's type in a fixed order: local user, domain user, local group, domain group.
 * The first match wins. The name is first rewritten through AccountManager, and when nothing
 * matches the method throws UnknownUserException.
 */
using Siemens.Automation.Multiuser.Server.Common.Security;
using Siemens.Automation.Multiuser.Server.Common.Security.Exceptions;

namespace Siemens.Automation.Multiuser.Server.Common.UserManagement
{
   /// <summary>
   /// Determines the user type.
   /// </summary>
   public static class UserTypeResolver
   {
      public static UserType ResolveUserType(string userName)
      {
         string accountName = GetUserAccountName(userName);
         if (EntityTypeChecker.IsLocalUser(accountName))
         {
            return UserType.LocalUser;
         }
         if (EntityTypeChecker.IsDomainUser(accountName))
         {
            return UserType.DomainUser;
         }
         if (EntityTypeChecker.IsLocalUserGroup(accountName))
         {
            return UserType.LocalUserGroup;
         }
         if (EntityTypeChecker.IsDomainUserGroup(accountName))
         {
            return UserType.DomainUserGroup;
         }
         // The message quotes the caller's original name, not the resolved account name.
         throw new UnknownUserException("Cannot add user \"" + userName + "\" because the user type is unknown.");
      }

      public static string GetUserAccountName(string userName)
      {
         Account account;
         // The success flag is ignored. On failure, Name is still the NTAccount form of the input,
         // so classification goes on with that raw name.
         new AccountManager().TryGetAccountFromName(userName, out account);
         return account.Name;
      }
   }
}

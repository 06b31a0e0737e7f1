/*
 * Classifies an account name as a local or domain user or group. It looks the name up with
 * Principal.FindByIdentity in the machine or domain context and tests the runtime type of the
 * result. A failed lookup gives null, so every check then returns false.
 */
using System;
using System.DirectoryServices.AccountManagement;
using System.Linq;

namespace Siemens.Automation.Multiuser.Server.Common.UserManagement
{
   /// <summary>
   /// Checks if a given entity corresponds to Local User/Group or Domain User/Group. 
   /// </summary>
   public static class EntityTypeChecker
   {
      public static bool IsLocalUser(string entityName)
      {
         ThrowExceptionIfEntityNameNullOrEmpty(entityName);

         return (GetPrincipalObject(entityName, ContextType.Machine) is UserPrincipal);
      }

      public static bool IsLocalUserGroup(string entityName)
      {
         ThrowExceptionIfEntityNameNullOrEmpty(entityName);

         return (GetPrincipalObject(entityName, ContextType.Machine) is GroupPrincipal);
      }

      public static bool IsDomainUser(string entityName)
      {
         ThrowExceptionIfEntityNameNullOrEmpty(entityName);

         // The domain context is named by the text before the first backslash: "DOM\\bob" uses
         // "DOM". A name without a backslash passes the whole name as the domain.
         return (GetPrincipalObject(entityName, ContextType.Domain, GetDomainName(entityName)) is UserPrincipal);
      }

      public static bool IsDomainUserGroup(string entityName)
      {
         ThrowExceptionIfEntityNameNullOrEmpty(entityName);

         return (GetPrincipalObject(entityName, ContextType.Domain, GetDomainName(entityName)) is GroupPrincipal);
      }

      public static Principal GetPrincipalObject(string entityName, ContextType contextType = ContextType.Machine, string domainName = null)
      {
         try
         {
            // A SystemException from building the context or from the search returns null instead
            // of propagating.
            return Principal.FindByIdentity(new PrincipalContext(contextType, domainName), entityName);
         }
         catch (SystemException)
         {
            return null;
         }
      }

      public static string GetDomainName(string entityName)
      {
         // Split never returns an empty array, so FirstOrDefault yields the first segment. Only
         // null input gives an empty string.
         return entityName?.Split('\\').FirstOrDefault() ?? string.Empty;
      }

      private static void ThrowExceptionIfEntityNameNullOrEmpty(string entityName)
      {
         if (string.IsNullOrEmpty(entityName))
         {
            // An empty name also throws ArgumentNullException, not ArgumentException.
            throw new ArgumentNullException(nameof(entityName));
         }
      }
   }
}

/*
 * Maps Windows account names to security identifiers and back, and asks LocalAccounts for a
 * Windows identity's user and group SIDs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;
using Siemens.Automation.Portal.Common.Os.Windows;

namespace Siemens.Automation.Multiuser.Server.Common.Security
{
   public class AccountManager : IAccountManager
   {
      public bool TryGetAccountFromName(string accountName, out Account account)
      {
         NTAccount ntAccount = new NTAccount(accountName);

         SecurityIdentifier sid;
         try
         {
            // Unknown names make Translate throw an exception derived from SystemException. The
            // catch turns this into a false result with a null Sid and the name as given.
            sid = ntAccount.Translate<SecurityIdentifier>();
         }
         catch (SystemException)
         {
            account = new Account(sid: null, name: ntAccount.Value);
            return false;
         }

         // Reads the name back from the SID, so the returned Name is the form the system reports,
         // not the caller's spelling.
         account = new Account(sid, AccountFromSid(sid).Name);
         return true;
      }

      private const string s_AccountUnknown = "Account Unknown";

      public Account AccountFromSid(SecurityIdentifier sid)
      {
         try
         {
            NTAccount name = sid.Translate<NTAccount>();
            return new Account(sid, name.Value);
         }
         catch (IdentityNotMappedException)
         {
            // An unmapped SID yields a placeholder such as "Account Unknown (S-1-...)" instead of
            // an exception.
            return new Account(sid, $"{s_AccountUnknown} ({sid})");
         }
      }

      public IEnumerable<string> GetSidOfGroupsWhereUserBelongsTo(WindowsIdentity userIdentity)
      {
         if (userIdentity == null)
         {
            throw new ArgumentNullException(nameof(userIdentity));
         }

         IdentityReferenceCollection groups = LocalAccounts.GetGroups(userIdentity);
         // A null collection becomes an empty sequence, so callers can enumerate without a check.
         return groups?.Select(x => x.Value) ?? Enumerable.Empty<string>();
      }

      public bool TryGetUser(WindowsIdentity userIdentity, out SecurityIdentifier sid)
      {
         if (userIdentity == null)
         {
            throw new ArgumentNullException(nameof(userIdentity));
         }

         sid = LocalAccounts.GetUser(userIdentity);

         return sid != null;
      }
   }
}

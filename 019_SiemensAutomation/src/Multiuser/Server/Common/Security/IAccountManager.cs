/*
 * Contract for account lookups: a name to an Account, a SID to an Account, a user's group SIDs as
 * strings, and a user's own SID. The Try methods report a miss through their bool result.
 */
using System.Collections.Generic;
using System.Security.Principal;

namespace Siemens.Automation.Multiuser.Server.Common.Security
{
    /// <summary>
    /// Maps account names to security identifiers and back.
    /// </summary>
    public interface IAccountManager
    {
        bool TryGetAccountFromName(string accountName, out Account account);

        Account AccountFromSid(SecurityIdentifier sid);

        IEnumerable<string> GetSidOfGroupsWhereUserBelongsTo(WindowsIdentity userIdentity);

        bool TryGetUser(WindowsIdentity userIdentity, out SecurityIdentifier sid);
    }
}

/*
 * Computes the rights from the access rules of one folder, reading them afresh on every request;
 * EvictCache and Dispose do nothing here. Both lookups gather the account SID and its group SIDs
 * and hand them to TryCompute. TryCompute adds Everyone and reads the rules through
 * DirectoryAccessRules. It skips inherit-only rules and rules for SIDs outside the set, collects
 * allowed and denied bits separately, and then removes the denied bits from the allowed ones.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;
using log4net;

namespace Siemens.Automation.Multiuser.Server.Common.Security.WinAPI
{
    /// <summary>
    /// Computes an account's effective rights on a folder from the folder's access rules
    /// (DirectoryAccessRules): the rights the rules allow the account, its groups and Everyone,
    /// less those they deny. Rules that only pass on to children (InheritOnly) do not count for
    /// the folder itself. The groups of an identity come from its token (Windows) or from the
    /// local accounts (LocalAccounts); for a bare SID only the local accounts know them.
    /// </summary>
    public class EffectiveRights : IEffectiveRights
    {
        private static readonly SecurityIdentifier s_Everyone = new SecurityIdentifier(WellKnownSidType.WorldSid, null);

        private readonly ILog m_Log;
        private readonly string m_Directory;

        public EffectiveRights(ILog log, string directory)
        {
            m_Log = log ?? throw new ArgumentNullException(nameof(log));
            m_Directory = directory ?? throw new ArgumentNullException(nameof(directory));
        }

        public DirectoryInfo GetDirectoryInfo()
        {
            return new DirectoryInfo(m_Directory);
        }

        public void EvictCache()
        {
        }

        public bool TryGetByIdentity(WindowsIdentity identity, out FileSystemRights rights)
        {
            if (identity == null) { throw new ArgumentNullException(nameof(identity)); }
            // On Windows this is WindowsIdentity.User, elsewhere a lookup by name. Null means the
            // account is unknown, so no rights are reported.
            var sid = LocalAccounts.GetUser(identity);
            if (sid == null)
            {
                m_Log.DebugFormat("No account found for identity [{0}].", identity.Name);
                rights = 0;
                return false;
            }
            // OfType keeps only SID references, and a null group collection counts as no groups.
            var groups = LocalAccounts.GetGroups(identity)?.OfType<SecurityIdentifier>() ?? Enumerable.Empty<SecurityIdentifier>();
            return TryCompute(new[] { sid }.Concat(groups), out rights);
        }

        public bool TryGetBySid(SecurityIdentifier sid, out FileSystemRights rights)
        {
            if (sid == null) { throw new ArgumentNullException(nameof(sid)); }
            var sids = new List<SecurityIdentifier> { sid };
            // On Windows a bare SID is used alone (plus Everyone), because its groups are not
            // looked up here.
            if (LocalAccounts.IsActive && LocalAccounts.TryGetName(sid, out var name))
            {
                sids.AddRange(LocalAccounts.GetGroupSids(name));
            }
            return TryCompute(sids, out rights);
        }

        public void Dispose()
        {
        }

        private bool TryCompute(IEnumerable<SecurityIdentifier> sids, out FileSystemRights rights)
        {
            // Everyone is always in the set, so its rules apply to every account; the HashSet also
            // drops duplicate SIDs.
            var set = new HashSet<SecurityIdentifier>(sids) { s_Everyone };
            IEnumerable<FileSystemAccessRule> rules;
            try
            {
                // Both explicit and inherited rules are read, with identities given as SIDs so
                // they compare directly with the set.
                rules = DirectoryAccessRules.Read(GetDirectoryInfo()).GetAccessRules(true, true, typeof(SecurityIdentifier));
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is InvalidOperationException)
            {
                // A folder whose rules cannot be read gives false with no rights instead of
                // throwing.
                m_Log.WarnFormat("Access rules of [{0}] could not be read: {1}", m_Directory, e.Message);
                rights = 0;
                return false;
            }

            FileSystemRights allowed = 0;
            FileSystemRights denied = 0;
            foreach (var rule in rules)
            {
                // An InheritOnly rule applies only to children, not to the folder itself.
                if ((rule.PropagationFlags & PropagationFlags.InheritOnly) != 0 || !set.Contains((SecurityIdentifier)rule.IdentityReference))
                {
                    continue;
                }
                if (rule.AccessControlType == AccessControlType.Allow)
                {
                    allowed |= rule.FileSystemRights;
                }
                else
                {
                    denied |= rule.FileSystemRights;
                }
            }
            // A deny overrides an allow whatever the rule order: allowed Read|Write with denied
            // Write gives Read.
            rights = allowed & ~denied;
            return true;
        }
    }
}

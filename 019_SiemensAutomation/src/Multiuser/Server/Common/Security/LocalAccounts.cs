using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Principal;

namespace Siemens.Automation.Multiuser.Server.Common.Security
{
    /// <summary>
    /// Stands in for Windows account lookups (NTAccount/SecurityIdentifier translation and the
    /// SID and groups of a WindowsIdentity) where they do not exist (Mono on Linux: Translate
    /// throws, WindowsIdentity.User and Groups are not implemented). The accounts are those of
    /// this machine, read from /etc/passwd and /etc/group, with the SIDs Samba gives them:
    /// S-1-22-1-&lt;uid&gt; for a user, S-1-22-2-&lt;gid&gt; for a group. "Administrators"
    /// (BUILTIN\Administrators, S-1-5-32-544) holds root and the members of the sudo, wheel and
    /// admin groups. A name may carry this machine's name as its domain ("host\user"). On Windows
    /// every call goes to the Windows API as before.
    /// </summary>
    public static class LocalAccounts
    {
        private const string s_UserSidPrefix = "S-1-22-1-";
        private const string s_GroupSidPrefix = "S-1-22-2-";
        private const string s_AdministratorsName = "BUILTIN\\Administrators";
        private static readonly string[] s_AdministratorGroups = { "sudo", "wheel", "admin" };

        internal static string PasswdFile = "/etc/passwd";
        internal static string GroupFile = "/etc/group";

        public static bool IsActive => Environment.OSVersion.Platform != PlatformID.Win32NT;

        private static SecurityIdentifier AdministratorsSid => new SecurityIdentifier(WellKnownSidType.BuiltinAdministratorsSid, null);

        /// <summary>
        /// IdentityReference.Translate, answered from the local accounts where Windows is absent.
        /// Throws IdentityNotMappedException for an unknown account, as Windows does.
        /// </summary>
        public static IdentityReference Translate(IdentityReference source, Type targetType)
        {
            if (!IsActive || source.GetType() == targetType)
            {
                return source.Translate(targetType);
            }

            if (source is NTAccount account && targetType == typeof(SecurityIdentifier))
            {
                if (TryGetSid(account.Value, out var sid, out _))
                {
                    return sid;
                }
            }
            else if (source is SecurityIdentifier sid && targetType == typeof(NTAccount))
            {
                if (TryGetName(sid, out var name))
                {
                    return new NTAccount(name);
                }
            }
            throw new IdentityNotMappedException($"Account [{source.Value}] cannot be mapped.");
        }

        /// <summary>
        /// WindowsIdentity.User (null for an unknown name).
        /// </summary>
        public static SecurityIdentifier GetUser(WindowsIdentity identity)
        {
            if (!IsActive)
            {
                return identity.User;
            }
            return TryGetSid(identity.Name, out var sid, out _) ? sid : null;
        }

        /// <summary>
        /// WindowsIdentity.Groups: the SIDs of the groups the user belongs to.
        /// </summary>
        public static IdentityReferenceCollection GetGroups(WindowsIdentity identity)
        {
            if (!IsActive)
            {
                return identity.Groups;
            }
            var groups = new EnumerableIdentityReferenceCollection();
            foreach (var sid in GetGroupSids(identity.Name))
            {
                groups.Add(sid);
            }
            return groups;
        }

        /// <summary>
        /// The groups of a user name: its primary group, the groups listing it, and
        /// Administrators for an administrator.
        /// </summary>
        public static IEnumerable<SecurityIdentifier> GetGroupSids(string userName)
        {
            var user = FindUser(StripMachine(userName));
            if (user == null)
            {
                return Enumerable.Empty<SecurityIdentifier>();
            }

            var groups = ReadEntries(GroupFile)
                .Where(g => g.Id == user.GroupId || g.Members.Contains(user.Name))
                .ToList();
            var sids = groups.Select(g => new SecurityIdentifier(s_GroupSidPrefix + g.Id)).ToList();
            if (user.Id == 0 || groups.Any(g => s_AdministratorGroups.Contains(g.Name)))
            {
                sids.Add(AdministratorsSid);
            }
            return sids;
        }

        /// <summary>
        /// The SID and canonical name of a user or group name; users win over groups of the same
        /// name.
        /// </summary>
        public static bool TryGetSid(string accountName, out SecurityIdentifier sid, out string canonicalName)
        {
            sid = null;
            canonicalName = null;
            if (string.IsNullOrEmpty(accountName))
            {
                return false;
            }

            if (string.Equals(accountName, s_AdministratorsName, StringComparison.OrdinalIgnoreCase) ||
                string.Equals(accountName, "Administrators", StringComparison.OrdinalIgnoreCase))
            {
                sid = AdministratorsSid;
                canonicalName = s_AdministratorsName;
                return true;
            }

            var name = StripMachine(accountName);
            if (name == null)
            {
                return false;
            }

            var user = FindUser(name);
            if (user != null)
            {
                sid = new SecurityIdentifier(s_UserSidPrefix + user.Id);
                canonicalName = user.Name;
                return true;
            }

            var group = ReadEntries(GroupFile).FirstOrDefault(g => g.Name == name);
            if (group != null)
            {
                sid = new SecurityIdentifier(s_GroupSidPrefix + group.Id);
                canonicalName = group.Name;
                return true;
            }
            return false;
        }

        public static bool TryGetName(SecurityIdentifier sid, out string name)
        {
            name = null;
            var value = sid.Value;
            if (sid == AdministratorsSid)
            {
                name = s_AdministratorsName;
            }
            else if (value.StartsWith(s_UserSidPrefix, StringComparison.Ordinal))
            {
                name = ReadEntries(PasswdFile).FirstOrDefault(u => s_UserSidPrefix + u.Id == value)?.Name;
            }
            else if (value.StartsWith(s_GroupSidPrefix, StringComparison.Ordinal))
            {
                name = ReadEntries(GroupFile).FirstOrDefault(g => s_GroupSidPrefix + g.Id == value)?.Name;
            }
            return name != null;
        }

        private static Entry FindUser(string name)
        {
            return name == null ? null : ReadEntries(PasswdFile).FirstOrDefault(u => u.Name == name);
        }

        /// <summary>
        /// "host\name" and "name" mean the same local account; another domain means no local
        /// account (null).
        /// </summary>
        private static string StripMachine(string accountName)
        {
            int separator = accountName.IndexOf('\\');
            if (separator < 0)
            {
                return accountName;
            }
            var domain = accountName.Substring(0, separator);
            return string.Equals(domain, Environment.MachineName, StringComparison.OrdinalIgnoreCase) || domain == "."
                ? accountName.Substring(separator + 1)
                : null;
        }

        /// <summary>
        /// Lines "name:x:id:..." of passwd (the 4th field is the primary group) or group (the 4th
        /// field lists the members).
        /// </summary>
        private static IEnumerable<Entry> ReadEntries(string file)
        {
            if (!File.Exists(file))
            {
                yield break;
            }
            bool isPasswd = file == PasswdFile;
            foreach (var line in File.ReadAllLines(file))
            {
                var fields = line.Split(':');
                if (fields.Length < 4 || !long.TryParse(fields[2], out long id))
                {
                    continue;
                }
                long.TryParse(fields[3], out long groupId);
                yield return new Entry
                {
                    Name = fields[0],
                    Id = id,
                    GroupId = isPasswd ? groupId : id,
                    Members = isPasswd ? new string[0] : fields[3].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries),
                };
            }
        }

        /// <summary>
        /// Mono's IdentityReferenceCollection has no enumerator (it throws
        /// NotImplementedException); this one enumerates through the indexer, which works.
        /// </summary>
        private sealed class EnumerableIdentityReferenceCollection : IdentityReferenceCollection, IEnumerable<IdentityReference>
        {
            IEnumerator<IdentityReference> IEnumerable<IdentityReference>.GetEnumerator()
            {
                for (int i = 0; i < Count; i++)
                {
                    yield return this[i];
                }
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return ((IEnumerable<IdentityReference>)this).GetEnumerator();
            }
        }

        private sealed class Entry
        {
            public string Name;
            public long Id;
            public long GroupId;
            public string[] Members;
        }
    }
}

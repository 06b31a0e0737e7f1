// Stand-in for System.DirectoryServices.AccountManagement, which Mono does not ship: the members
// this code base calls (019 EntityTypeChecker, 015 EntityManager/ContextTypeProvider), answered
// from the local accounts of this machine (/etc/passwd and /etc/group). A machine context finds
// local users and groups; there is no domain here, so a domain context cannot be opened
// (PrincipalServerDownException, as when no domain controller answers). Users carry the SID
// S-1-22-1-<uid>, groups S-1-22-2-<gid> (the SIDs Samba gives Unix accounts).
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Principal;

namespace System.DirectoryServices.AccountManagement
{
    /// <summary>
    /// Resolves names, bare or prefixed by this machine's name or ".", first among local users and
    /// then among local groups, and takes a user's group membership from both the primary group id
    /// in the passwd line and the member lists in group lines. The files are read again on every
    /// lookup.
    /// </summary>
    public enum ContextType
    {
        Machine = 0,
        Domain = 1,
        ApplicationDirectory = 2,
    }

    public class PrincipalException : SystemException
    {
        public PrincipalException(string message) : base(message)
        {
        }
    }

    public class PrincipalServerDownException : PrincipalException
    {
        public PrincipalServerDownException(string message) : base(message)
        {
        }
    }

    public class PrincipalContext : IDisposable
    {
        public PrincipalContext(ContextType contextType)
            : this(contextType, null)
        {
        }

        public PrincipalContext(ContextType contextType, string name)
        {
            if (contextType != ContextType.Machine)
            {
                throw new PrincipalServerDownException($"The {contextType} context \"{name}\" cannot be reached: this machine belongs to no domain.");
            }
            ContextType = contextType;
            Name = name ?? Environment.MachineName;
        }

        public ContextType ContextType { get; }

        public string Name { get; }

        /// <summary>
        /// Does nothing in this stub, unlike the library's PrincipalContext, whose Dispose releases
        /// the connection it holds to its store.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public abstract class Principal : IDisposable
    {
        internal Principal(PrincipalContext context, string name, SecurityIdentifier sid)
        {
            Context = context;
            Name = name;
            SamAccountName = name;
            Sid = sid;
        }

        public PrincipalContext Context { get; }

        public string Name { get; }

        public string SamAccountName { get; }

        public SecurityIdentifier Sid { get; }

        /// <summary>
        /// Finds a local user or group by name ("name" or "machine\name"); null if there is none.
        /// </summary>
        public static Principal FindByIdentity(PrincipalContext context, string identityValue)
        {
            return (Principal)UserPrincipal.FindByIdentity(context, identityValue) ?? GroupPrincipal.FindByIdentity(context, identityValue);
        }

        public bool IsMemberOf(GroupPrincipal group)
        {
            if (group == null)
            {
                throw new ArgumentNullException(nameof(group));
            }
            return LocalAccountFiles.GetGroupIds(Name).Contains(group.Id);
        }

        public override string ToString() => Name;

        public void Dispose()
        {
        }
    }

    public class UserPrincipal : Principal
    {
        private UserPrincipal(PrincipalContext context, string name, long uid)
            : base(context, name, new SecurityIdentifier("S-1-22-1-" + uid))
        {
        }

        public static new UserPrincipal FindByIdentity(PrincipalContext context, string identityValue)
        {
            var name = LocalAccountFiles.StripMachine(context, identityValue);
            var entry = name == null ? null : LocalAccountFiles.Users().FirstOrDefault(x => x.Name == name);
            return entry == null ? null : new UserPrincipal(context, entry.Name, entry.Id);
        }
    }

    public class GroupPrincipal : Principal
    {
        private GroupPrincipal(PrincipalContext context, string name, long gid)
            : base(context, name, new SecurityIdentifier("S-1-22-2-" + gid))
        {
            Id = gid;
        }

        internal long Id { get; }

        public static new GroupPrincipal FindByIdentity(PrincipalContext context, string identityValue)
        {
            var name = LocalAccountFiles.StripMachine(context, identityValue);
            var entry = name == null ? null : LocalAccountFiles.Groups().FirstOrDefault(x => x.Name == name);
            return entry == null ? null : new GroupPrincipal(context, entry.Name, entry.Id);
        }
    }

    internal static class LocalAccountFiles
    {
        internal sealed class Entry
        {
            public string Name;
            public long Id;
            public long GroupId;
            public string[] Members;
        }

        internal static IEnumerable<Entry> Users() => Read("/etc/passwd", isPasswd: true);

        internal static IEnumerable<Entry> Groups() => Read("/etc/group", isPasswd: false);

        internal static IEnumerable<long> GetGroupIds(string userName)
        {
            var user = Users().FirstOrDefault(x => x.Name == userName);
            if (user == null)
            {
                return Enumerable.Empty<long>();
            }
            return Groups().Where(g => g.Id == user.GroupId || g.Members.Contains(userName)).Select(g => g.Id).ToList();
        }

        internal static string StripMachine(PrincipalContext context, string identityValue)
        {
            if (context == null) { throw new ArgumentNullException(nameof(context)); }
            if (string.IsNullOrEmpty(identityValue)) { throw new ArgumentException("The identity value is empty.", nameof(identityValue)); }
            int separator = identityValue.IndexOf('\\');
            if (separator < 0)
            {
                return identityValue;
            }
            var domain = identityValue.Substring(0, separator);
            return string.Equals(domain, context.Name, StringComparison.OrdinalIgnoreCase) || domain == "."
                ? identityValue.Substring(separator + 1)
                : null;
        }

        private static IEnumerable<Entry> Read(string file, bool isPasswd)
        {
            if (!File.Exists(file))
            {
                yield break;
            }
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
    }
}

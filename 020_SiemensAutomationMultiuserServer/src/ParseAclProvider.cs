/*
 * Turns the ACL backup of the repository folder into ServerUser rows. ParseAndInsertAclInformation
 * reads the first SDDL line with ReadRepositorySddl, folds its entries into one rights mask per
 * SID with GetRights, and maps each mask to a role with TryGetRole. It then looks up the account
 * and its user type, and writes one row per account. A broken or unreadable backup throws
 * ParseAclProviderException before any row is written. After that, each row is written by its own
 * executor call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text;
using Siemens.Automation.Multiuser.Server.Common.Security;
using Siemens.Automation.Multiuser.Server.Common.Security.Exceptions;
using Siemens.Automation.Multiuser.Server.Common.UserManagement;

namespace Siemens.Automation.Multiuser.Server.DataAccess
{
    /// <summary>
    /// Reads the ACL backup of the repository folder ("icacls /save" output: UTF-16 text, one line
    /// with an object name followed by one line with its SDDL) and writes the server users it
    /// gives into the ServerUser table. The first entry is the repository folder itself. Each
    /// account's rights on it (its allow entries that apply to the folder, less its deny entries)
    /// give its role by the same masks the ACL-based role provider uses: full control is
    /// Manager, read and write data is Contributor, read is Member; accounts with less get no
    /// row, and accounts whose user type cannot be told are left out.
    /// </summary>
    internal class ParseAclProvider
    {
        /// <summary>
        /// FileSystemRights.Read and FileSystemRights.Write together cover exactly these bits, so
        /// an account with Modify, or with Read plus Write, counts as Contributor.
        /// </summary>
        private const FileSystemRights s_ContributorMask = FileSystemRights.ReadData | FileSystemRights.WriteData |
                                                            FileSystemRights.AppendData | FileSystemRights.ReadExtendedAttributes |
                                                            FileSystemRights.WriteExtendedAttributes | FileSystemRights.ReadAttributes |
                                                            FileSystemRights.WriteAttributes | FileSystemRights.ReadPermissions;

        private readonly IQueryExecutor m_QueryExecutor;

        public ParseAclProvider(IQueryExecutor queryExecutor)
        {
            m_QueryExecutor = queryExecutor;
        }

        public void ParseAndInsertAclInformation(string aclBackupFilePath, IAccountManager accountManager)
        {
            // GetRights has read the whole ACL before the first insert, so a parse error cannot
            // leave half the users written.
            foreach (var entry in GetRights(ReadRepositorySddl(aclBackupFilePath)))
            {
                Role role;
                // Accounts below Read are skipped here, before any account lookup is done.
                if (!TryGetRole(entry.Value, out role))
                {
                    continue;
                }

                var account = accountManager.AccountFromSid(entry.Key);
                UserType userType;
                try
                {
                    userType = UserTypeResolver.ResolveUserType(account.Name);
                }
                catch (UnknownUserException)
                {
                    // An account whose user type cannot be resolved gets no row and does not stop
                    // the loop.
                    continue;
                }

                // INSERT OR REPLACE replaces a row that conflicts on a unique key, so running the
                // import again updates rows instead of failing. The SID string is stored as
                // UniqueId, and the role and user type are stored as their enum numbers.
                m_QueryExecutor.ExecuteNonQuery(
                    "INSERT OR REPLACE INTO ServerUser (UniqueId, UserName, UserTypeId, RoleId) VALUES (@UniqueId, @UserName, @UserTypeId, @RoleId)",
                    new QueryParameter("UniqueId", entry.Key.Value),
                    new QueryParameter("UserName", account.Name),
                    new QueryParameter("UserTypeId", (int)userType),
                    new QueryParameter("RoleId", (int)role));
            }
        }

        private static string ReadRepositorySddl(string aclBackupFilePath)
        {
            string[] lines;
            try
            {
                lines = File.ReadAllLines(aclBackupFilePath, Encoding.Unicode);
            }
            catch (IOException e)
            {
                throw new ParseAclProviderException("The ACL backup file cannot be read: " + aclBackupFilePath, e);
            }
            catch (UnauthorizedAccessException e)
            {
                throw new ParseAclProviderException("The ACL backup file cannot be read: " + aclBackupFilePath, e);
            }

            // Blank lines are dropped, so index 0 is the first object name and index 1 is its
            // SDDL. For example, ["repo", "", "D:PAI(...)"] becomes ["repo", "D:PAI(...)"]. Any
            // entries after the first are ignored.
            lines = lines.Where(line => line.Trim().Length != 0).ToArray();
            if (lines.Length < 2)
            {
                throw new ParseAclProviderException("The ACL backup file holds no entry: " + aclBackupFilePath);
            }

            return lines[1].Trim();
        }

        private static Dictionary<SecurityIdentifier, FileSystemRights> GetRights(string sddl)
        {
            RawSecurityDescriptor descriptor;
            try
            {
                descriptor = new RawSecurityDescriptor(sddl);
            }
            catch (ArgumentException e)
            {
                // RawSecurityDescriptor rejects malformed SDDL with an ArgumentException, which is
                // reported as a parse error of the backup.
                throw new ParseAclProviderException("The ACL backup file holds no valid security descriptor: " + sddl, e);
            }

            var allowed = new Dictionary<SecurityIdentifier, FileSystemRights>();
            var denied = new Dictionary<SecurityIdentifier, FileSystemRights>();
            // A descriptor with no DACL yields no entries, so no users are written.
            var aces = descriptor.DiscretionaryAcl?.OfType<CommonAce>() ?? Enumerable.Empty<CommonAce>();
            // Inherit-only entries apply only to children, not to the folder itself, so they do
            // not count toward its rights.
            foreach (var ace in aces.Where(a => (a.AceFlags & AceFlags.InheritOnly) == 0))
            {
                // Only allow and deny entries are used; audit and other qualifiers are skipped.
                var rights = ace.AceQualifier == AceQualifier.AccessAllowed ? allowed : ace.AceQualifier == AceQualifier.AccessDenied ? denied : null;
                if (rights == null)
                {
                    continue;
                }

                FileSystemRights mask;
                rights.TryGetValue(ace.SecurityIdentifier, out mask);
                // Several entries for one SID are ORed into a single mask.
                rights[ace.SecurityIdentifier] = mask | (FileSystemRights)ace.AccessMask;
            }

            // Deny bits are removed from the allow mask. For example, allow FullControl with deny
            // WriteData fails the Manager and Contributor checks, passes Read, and gives Member. A
            // SID that has only deny entries gets no entry at all.
            return allowed.ToDictionary(
                entry => entry.Key,
                entry => denied.ContainsKey(entry.Key) ? entry.Value & ~denied[entry.Key] : entry.Value);
        }

        private static bool TryGetRole(FileSystemRights rights, out Role role)
        {
            // The checks run from widest to narrowest, because FullControl also contains the
            // Contributor and Read bits.
            if ((rights & FileSystemRights.FullControl) == FileSystemRights.FullControl)
            {
                role = Role.Manager;
                return true;
            }
            if ((rights & s_ContributorMask) == s_ContributorMask)
            {
                role = Role.Contributor;
                return true;
            }
            if ((rights & FileSystemRights.Read) == FileSystemRights.Read)
            {
                role = Role.Member;
                return true;
            }
            // The out value is only a placeholder; the false result tells the caller to skip the
            // account.
            role = Role.Observer;
            return false;
        }
    }
}

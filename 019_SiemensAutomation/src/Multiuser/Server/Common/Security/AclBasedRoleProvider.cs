/*
 * Maps Windows accounts to three ranked roles, Member, Contributor and Manager, using the allow
 * rules on one directory's access control list. Lookups turn an account's effective rights on that
 * directory into the highest role those rights satisfy. Role changes edit the list, write it back
 * and evict the rights cache so later lookups see the new rules. Every public operation runs under
 * one reader/writer lock: queries share it, while adding and removing take it exclusively.
 * Removing a role steps known users down to the next lower one by calling the add path afterwards.
 */
using log4net;
using Siemens.Automation.Multiuser.Server.Common.Security.Exceptions;
using Siemens.Automation.Multiuser.Server.Common.Security.WinAPI;
using Siemens.Automation.Multiuser.Server.Common.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;

namespace Siemens.Automation.Multiuser.Server.Common.Security
{
    public class AclBasedRoleProvider : IRoleProvider, IDisposable, IRoleResolver
    {
        #region Types

        /// <summary>
        /// Values rise with privilege, so a check with &gt;= treats a higher role as also holding
        /// every lower one.
        /// </summary>
        private enum Role
        {
            Member = 1,
            Contributor = 2,
            Manager = 3,
        }

        #endregion Types

        /// <summary>
        /// BUILTIN\Administrators group; removal refuses this SID.
        /// </summary>
        private static readonly SecurityIdentifier s_AdminsGroupSid = new SecurityIdentifier(WellKnownSidType.BuiltinAdministratorsSid, null);

        private readonly IAccountManager m_AccountManager;

        private const FileSystemRights s_ManagerMask = FileSystemRights.FullControl;
        /// <summary>
        /// Contains every bit of FileSystemRights.Read plus write bits, so an account with this
        /// mask is also detected as Member, and FullControl covers both lower masks.
        /// </summary>
        private const FileSystemRights s_ContributorMask = FileSystemRights.ReadData | FileSystemRights.WriteData |
                                                            FileSystemRights.AppendData | FileSystemRights.ReadExtendedAttributes |
                                                            FileSystemRights.WriteExtendedAttributes | FileSystemRights.ReadAttributes |
                                                            FileSystemRights.WriteAttributes | FileSystemRights.ReadPermissions;
        private const FileSystemRights s_MemberMask = FileSystemRights.Read;

        private readonly IEffectiveRights m_EffectiveRights;

        private readonly ReaderWriterLockSlim m_Lock = new ReaderWriterLockSlim();

        public AclBasedRoleProvider(string directory, ILog log)
        {
            if (directory == null) { throw new ArgumentNullException("directory"); }
            // Rights are read through a cache, so every method that writes the list must call
            // EvictCache before releasing the lock.
            m_EffectiveRights = new CachedEffectiveRights(new EffectiveRights(log, directory));
            m_AccountManager = new AccountManager();
        }

        public bool IsUserInRole(WindowsIdentity identity, string roleName)
        {
            if (identity == null) { throw new ArgumentNullException("identity"); }
            if (roleName == null) { throw new ArgumentNullException("roleName"); }
            using (m_Lock.Read())
            {
                Role role = RoleFromName(roleName);
                // Answers true for the named role or any higher one; an unknown role name makes
                // RoleFromName throw.
                return TryGetRole(identity, out Role effectiveRole) && effectiveRole >= role;
            }
        }

        public bool IsUserInRole(string userName, string roleName)
        {
            if (userName == null) { throw new ArgumentNullException("userName"); }
            if (roleName == null) { throw new ArgumentNullException("roleName"); }
            using (m_Lock.Read())
            {
                // A name the account manager cannot resolve is simply not in any role, rather than
                // an error.
                if (!m_AccountManager.TryGetAccountFromName(userName, out Account account)) { return false; }
                Role role = RoleFromName(roleName);
                return TryGetRole(account, out Role effectiveRole) && effectiveRole >= role;
            }
        }

        public string[] GetRolesForUser(string userName)
        {
            if (userName == null) { throw new ArgumentNullException("userName"); }
            using (m_Lock.Read())
            {
                if (!m_AccountManager.TryGetAccountFromName(userName, out Account account)) { return new string[0]; }
                // Returns at most one name, the highest role held, or an empty array.
                return TryGetRole(account, out Role role) ? new[] { RoleNameFromRole(role) } : new string[0];
            }
        }

        public virtual void AddUsersToRoles(string[] userNames, string[] roleNames)
        {
            if (userNames == null) { throw new ArgumentNullException("userNames"); }
            if (roleNames == null) { throw new ArgumentNullException("roleNames"); }
            // Each name must still resolve to an account not already at this role or higher,
            // otherwise the whole call throws.
            if (roleNames.Length != 1) { throw new ArgumentException("Only one role is allowed.", "roleNames"); }
            using (m_Lock.Write())
            {
                Role moreLimitingRole = RoleFromName(roleNames[0]);
                FileSystemRights addedRights = MaskFromRole(moreLimitingRole);
                System.IO.DirectoryInfo directoryInfo = m_EffectiveRights.GetDirectoryInfo();
                DirectoryAccessRules acl = DirectoryAccessRules.Read(directoryInfo);
                // Rules only build up in memory here; a throw for any name skips the Write below,
                // so nothing is changed for any user in the batch.
                foreach (string userName in userNames)
                {
                    if (!m_AccountManager.TryGetAccountFromName(userName, out Account account))
                    {
                        throw new UnknownUserException($"Cannot add user \"{userName}\" to role \"{roleNames[0]}\" because the user name is unknown.");
                    }
                    if (TryGetRole(account, out Role lessLimitingRole) && lessLimitingRole >= moreLimitingRole)
                    {
                        throw new UserRoleException($"User \"{userName}\" is already assigned to the role \"{roleNames[0]}\".");
                    }
                    // Three allow rules per user: inherited by files, inherited by subfolders, and
                    // one on the directory itself. RemoveUsersFromRoles removes the same three
                    // shapes.
                    acl.AddAccessRule(new FileSystemAccessRule(account.Sid, addedRights, InheritanceFlags.ObjectInherit, PropagationFlags.InheritOnly, AccessControlType.Allow));
                    acl.AddAccessRule(new FileSystemAccessRule(account.Sid, addedRights, InheritanceFlags.ContainerInherit, PropagationFlags.InheritOnly, AccessControlType.Allow));
                    acl.AddAccessRule(new FileSystemAccessRule(account.Sid, addedRights, AccessControlType.Allow));
                }
                acl.Write(directoryInfo);
                m_EffectiveRights.EvictCache();
            }
        }

        public virtual void RemoveUsersFromRoles(string[] userNames, string[] roleNames)
        {
            if (userNames == null) { throw new ArgumentNullException("userNames"); }
            if (roleNames == null) { throw new ArgumentNullException("roleNames"); }
            if (roleNames.Length != 1) { throw new ArgumentException("Only one role is allowed.", "roleNames"); }

            List<string> steppedDownUserNames = new List<string>();
            using (m_Lock.Write())
            {
                System.IO.DirectoryInfo directoryInfo = m_EffectiveRights.GetDirectoryInfo();
                DirectoryAccessRules acl = DirectoryAccessRules.Read(directoryInfo);
                foreach (string userName in userNames)
                {
                    bool isKnownAccount = m_AccountManager.TryGetAccountFromName(userName, out Account user);
                    if (!isKnownAccount)
                    {
                        // Falls back to accounts that already hold rules on the directory,
                        // matching the name case-sensitively, so an account the manager cannot
                        // resolve by name can still lose its rules.
                        List<Account> adacAccounts = GetAccountsWithAccessRules().Where(x => x.Name.Equals(userName)).ToList();
                        if (!adacAccounts.Any())
                        {
                            throw new UnknownUserException($"Cannot remove user \"{userName}\" from role \"{roleNames[0]}\" because the user name is unknown.");
                        }

                        user = adacAccounts[0];
                    }

                    if (String.Equals(user.Name, ProductInfo.ServiceAccountName, StringComparison.InvariantCultureIgnoreCase))
                    {
                        throw new RemoveAccessRuleException();
                    }

                    if (user.Sid == s_AdminsGroupSid)
                    {
                        throw new RemoveAccessRuleException($"Cannot remove user \"{userName}\" from role because the user is admin.");
                    }

                    // A user without the named role (holding a lower one or none) keeps what they
                    // have.
                    if (!TryGetRole(user, out Role heldRole) || heldRole < RoleFromName(roleNames[0]))
                    {
                        continue;
                    }

                    // An account found only through its rules cannot be given a role by name, so it
                    // loses its rules and is not stepped down.
                    if (isKnownAccount)
                    {
                        steppedDownUserNames.Add(userName);
                    }

                    // Effective rights still reflect the list as it was before this call, so every
                    // role up to the held one matches and all its rule sets are removed; for a
                    // Manager that means the Member, Contributor and Manager masks.
                    foreach (string roleName in Roles.GetAll())
                    {
                        Role role = RoleFromName(roleName);
                        if (TryGetRole(user, out Role effectiveRole) && effectiveRole >= role)
                        {
                            acl.RemoveAccessRule(new FileSystemAccessRule(user.Sid, MaskFromRole(role), AccessControlType.Allow));
                            acl.RemoveAccessRule(new FileSystemAccessRule(user.Sid, MaskFromRole(role), InheritanceFlags.ObjectInherit, PropagationFlags.InheritOnly, AccessControlType.Allow));
                            acl.RemoveAccessRule(new FileSystemAccessRule(user.Sid, MaskFromRole(role), InheritanceFlags.ContainerInherit, PropagationFlags.InheritOnly, AccessControlType.Allow));
                        }
                    }
                }
                // Written once for the whole batch; a throw for any name above leaves the
                // directory unchanged.
                acl.Write(directoryInfo);
                m_EffectiveRights.EvictCache();
            }

            // Step-down happens after the write lock is released because AddUsersToRoles takes
            // that lock itself. For example, removing Manager re-adds each known user as
            // Contributor, since (Role)(3 - 1) formats as "Contributor"; removing Member leaves no
            // role. If a user still reaches the lower role through other rules, that call throws
            // after the removal is already written.
            Role roleToAdd = RoleFromName(roleNames[0]);
            if (roleToAdd != Role.Member)
            {
                AddUsersToRoles(steppedDownUserNames.ToArray(), new[] { (Role)(roleToAdd - 1) + "" });
            }
        }

        public string[] GetUsersInRole(string roleName)
        {
            if (roleName == null) { throw new ArgumentNullException("roleName"); }
            using (m_Lock.Read())
            {
                HashSet<string> userNames = new HashSet<string>();
                foreach (Account account in GetAccountsWithAccessRules())
                {
                    // Matches the held role exactly, unlike IsUserInRole: a Manager is not listed
                    // under Contributor. The set drops duplicate names.
                    if (TryGetRole(account, out Role effectiveRole) && roleName.Equals(RoleNameFromRole(effectiveRole), StringComparison.OrdinalIgnoreCase))
                    {
                        userNames.Add(account.Name);
                    }
                }
                return userNames.ToArray();
            }
        }

        public string[] GetAllRoles()
        {
            using (m_Lock.Read())
            {
                return Roles.GetAll();
            }
        }

        #region IDispose

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Also disposes the rights source, so the provider must not be used after Dispose.
                m_Lock.Dispose();
                m_EffectiveRights.Dispose();
            }
        }


        #endregion IDispose

        private IEnumerable<Account> GetAccountsWithAccessRules()
        {
            // Reads the list from disk rather than the cache. Distinct collapses several rules for
            // one SID, and ToArray runs the lookups once while the caller holds the lock.
            return DirectoryAccessRules.Read(m_EffectiveRights.GetDirectoryInfo()).GetAccessRules(true, true, typeof(SecurityIdentifier)).Cast<FileSystemAccessRule>()
                .Select(x => x.IdentityReference.Translate<SecurityIdentifier>()).Distinct().Select(m_AccountManager.AccountFromSid).ToArray();
        }

        private bool TryGetRole(WindowsIdentity identity, out Role role)
        {
            if (!m_EffectiveRights.TryGetByIdentity(identity, out FileSystemRights effectiveRights))
            {
                role = default(Role);
                return false;
            }
            return TryConvertEffectiveRightsToRole(out role, effectiveRights);
        }

        private bool TryGetRole(Account account, out Role role)
        {
            if (!m_EffectiveRights.TryGetBySid(account.Sid, out FileSystemRights effectiveRights))
            {
                role = default(Role);
                return false;
            }
            return TryConvertEffectiveRightsToRole(out role, effectiveRights);
        }

        /// <summary>
        /// Tested from the highest mask down, so the first match is the highest role; rights
        /// missing any Read bit yield no role.
        /// </summary>
        private static bool TryConvertEffectiveRightsToRole(out Role role, FileSystemRights effectiveRights)
        {
            if ((effectiveRights & FileSystemRights.FullControl) == FileSystemRights.FullControl)
            {
                role = Role.Manager;
                return true;
            }
            if ((effectiveRights & s_ContributorMask) == s_ContributorMask)
            {
                role = Role.Contributor;
                return true;
            }
            if ((effectiveRights & FileSystemRights.Read) == FileSystemRights.Read)
            {
                role = Role.Member;
                return true;
            }
            role = default(Role);
            return false;
        }

        private static string RoleNameFromRole(Role role) => Enum.GetName(typeof(Role), role);
        /// <summary>
        /// Case-insensitive; a name that is not a role makes Enum.Parse throw ArgumentException,
        /// and a numeric string such as "2" parses as Contributor.
        /// </summary>
        private static Role RoleFromName(string roleName) => (Role)Enum.Parse(typeof(Role), roleName, true);

        private static FileSystemRights MaskFromRole(Role role)
        {
            switch (role)
            {
                case Role.Member: return s_MemberMask;
                case Role.Contributor: return s_ContributorMask;
                case Role.Manager: return s_ManagerMask;
                default: throw new ArgumentOutOfRangeException("role", $"Unknown role '{role}'");
            }
        }
    }
}

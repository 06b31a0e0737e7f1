/*
 * Base for a named role whose members are stored on a server. Subclasses supply four operations:
 * add, remove, list members and build a user object. The role keeps a local map from name to user.
 * Load rebuilds the map without events, while each add or remove sends the change and then
 * reconciles the map with the server's list, raising UserAdded or UserRemoved for each difference.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Siemens.Automation.Multiuser.Administration.UserManagement
{
    internal abstract class AbstractRole : IRole
    {
        protected AbstractRole(string name)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }
            Name = name;
        }

        protected abstract void AddUsersToRoles(string[] userNames, string roleName);
        protected abstract void RemoveUsers(string[] userNames);
        protected abstract string[] GetUsersInRole(string roleName);
        protected abstract IUser GetUserInstance(string userName);

        public event EventHandler<UserEventArgs> UserAdded;

        public event EventHandler<UserEventArgs> UserRemoved;

        public IEnumerable<IUser> Users
        {
            get { return m_Users.Values; }
        }

        public string Name
        {
            get;
            private set;
        }

        public void AddUsers(params string[] userNames)
        {
            // The array is not checked here; it goes to the subclass as given.
            AddUsersToRoles(userNames, Name);
            ReloadUsers();
        }

        public void AddUser(IUser user)
        {
            if (user == null)
            {
                throw new ArgumentNullException("user");
            }
            AddUsersToRoles(new[] {user.Name}, Name);
            ReloadUsers();
        }

        public void RemoveUser(IUser user)
        {
            if (user == null)
            {
                throw new ArgumentNullException("user");
            }
            // Removal is by user name only; this role's name is not passed to the subclass.
            RemoveUsers(new[] {user.Name});
            ReloadUsers();
        }

        public bool ContainsUser(IUser user)
        {
            if (user == null)
            {
                throw new ArgumentNullException("user");
            }
            // Answers from the local map, so the result reflects the last Load or reload, not a
            // fresh server query.
            return m_Users.ContainsKey(user.Name);
        }

        /// <summary>
        /// Starts empty, so Users and ContainsUser report no members until Load runs.
        /// </summary>
        private IDictionary<string, IUser> m_Users = new Dictionary<string, IUser>();

        internal void Load()
        {
            var users = GetUsersInRole(Name);
            // Replaces the whole map without raising UserAdded or UserRemoved.
            m_Users = users.ToDictionary(name => name, GetUserInstance);
        }

        private void ReloadUsers()
        {
            // The HashSet drops repeated names from the server list before comparing.
            var userNames = new HashSet<string>(GetUsersInRole(Name));
            foreach (var userName in userNames)
            {
                if (!m_Users.ContainsKey(userName))
                {
                    var user = GetUserInstance(userName);
                    m_Users[userName] = user;
                    UserAdded?.Invoke(this, new UserEventArgs(user));
                }
            }
            // ToList copies the names first, because DoRemoveUser changes m_Users, which the loop
            // would otherwise still be enumerating.
            foreach (var userName in m_Users.Keys.Where(name => !userNames.Contains(name)).ToList())
            {
                DoRemoveUser(userName);
            }
        }

        private void DoRemoveUser(string name)
        {
            if (m_Users.ContainsKey(name))
            {
                var user = m_Users[name];
                m_Users.Remove(name);
                UserRemoved?.Invoke(this, new UserEventArgs(user));
            }
        }

        public bool Matches(IRole role)
        {
            return role != null && IsRoleNameEqual(Name, role.Name);
        }

        protected bool IsRoleNameEqual(string roleName1, string roleName2)
        {
            // Comparison ignores case under the invariant culture, so Admin matches ADMIN.
            return StringComparer.InvariantCultureIgnoreCase.Equals(roleName1, roleName2);
        }
    }
}

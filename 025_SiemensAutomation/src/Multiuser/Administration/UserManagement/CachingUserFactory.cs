using System.Collections.Generic;
using Siemens.Automation.Multiuser.Communication;

namespace Siemens.Automation.Multiuser.Administration.UserManagement
{
    /// <summary>
    /// Users are cached by name only, whatever the server, so one name on two servers gives the
    /// same instance.
    /// </summary>
    internal class CachingUserFactory : IUserFactory
    {
        public IUser GetUser(ServerAddress server, string userName)
        {
            // The lock makes the check and the insert atomic, so concurrent callers get a single
            // instance per name.
            lock (this)
            {
                if (!m_Users.ContainsKey(userName))
                {
                    m_Users[userName] = new User(userName);
                }
                return m_Users[userName];
            }
        }

        public IUser GetUser(ProjectAddress project, string userName)
        {
            // Delegates to the server overload, which ignores the address and uses only the name.
            return GetUser(project.ServerAddress, userName);
        }

        private readonly Dictionary<string, IUser> m_Users = new Dictionary<string, IUser>();
    }
}

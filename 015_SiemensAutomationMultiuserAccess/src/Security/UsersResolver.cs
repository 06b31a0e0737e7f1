/*
 * Abstract base that turns plain user names into User entities and hands them to a subclass's
 * Resolve for enrichment. It holds the facade and address used by the group-fetching helpers.
 * GetUserEntityWithGroupsDataAsync fills one user's groups on a thread-pool task by matching it
 * against a group list the caller supplies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Siemens.Automation.Multiuser.AccessControl.ServiceContract;
using Siemens.Automation.Multiuser.AccessControl.ServiceContract.DataAccess;
using Siemens.Automation.Multiuser.AccessControl.ServiceContract.Facade;
using Siemens.Automation.Multiuser.Server.Common.UserManagement;

namespace Siemens.Automation.Multiuser.AccessControl.Security
{
    public abstract class UsersResolver : IUsersResolver
    {
        private readonly IAccessControlCommunicationFacade m_AccessControlCommunicationFacade;
        private readonly AccessControlAddress m_AccessControlAddress;

        IEnumerable<User> IUsersResolver.Resolve(IEnumerable<string> userNames)
        {
            // Each name becomes a User whose type comes from UserTypeResolver and whose group list
            // is empty but not null. ToList builds these objects once, so the subclass works on
            // stable instances.
            var userEntities =
                userNames.Select(
                    userName =>
                        new User
                        {
                            UserName = userName,
                            UserType = UserTypeResolver.ResolveUserType(userName),
                            UserGroups = new List<UserGroup>()
                        }).ToList();

            return Resolve(userEntities);
        }

        protected UsersResolver(IAccessControlCommunicationFacade accessControlCommunicationFacade, AccessControlAddress accessControlAddress)
        {
            m_AccessControlCommunicationFacade = accessControlCommunicationFacade;
            m_AccessControlAddress = accessControlAddress;
        }

        protected IEnumerable<UserGroup> GetGroupsAtServer()
        {
            return m_AccessControlCommunicationFacade.GetGroupsAtServer(m_AccessControlAddress);
        }

        protected IEnumerable<UserGroup> GetGroupsAtProject()
        {
            return m_AccessControlCommunicationFacade.GetGroupsAtProject(m_AccessControlAddress);
        }

        protected abstract IEnumerable<User> Resolve(IEnumerable<User> userEntities);

        /// <summary>
        /// Changes and returns the same User instance. Its groups are replaced only when
        /// EntityManager.TryGetUserGroups succeeds; otherwise the existing list is kept.
        /// </summary>
        protected async Task<User> GetUserEntityWithGroupsDataAsync(User userEntity, IEnumerable<UserGroup> groupsAtServerDb)
        {
            // Task.Run moves the synchronous matching off the caller's thread, and it is awaited
            // before the user is returned.
            await Task.Run(() =>
            {
                List<UserGroup> userGroups;

                if (EntityManager.TryGetUserGroups(userEntity, groupsAtServerDb, out userGroups))
                {
                    userEntity.UserGroups = userGroups;
                }
            });

            return userEntity;
        }
    }
}

/*
 * Server-scoped role. It offers the same four membership operations as the project role, addressed
 * with a ServerAddress set at construction. No already-assigned check runs when users are added.
 * Every communication fault from the facade or the user factory is rethrown as an administration
 * exception.
 */
using System;
using Siemens.Automation.Multiuser.Communication;

namespace Siemens.Automation.Multiuser.Administration.UserManagement
{
    internal class ServerRole : AbstractRole, IServerRole
    {
        private readonly ICommunicationFacade m_CommunicationFacade;
        private readonly IUserFactory m_UserFactory;

        public ServerRole(ICommunicationFacade communicationFacade, IUserFactory userFactory, ServerAddress serverAddress, string name)
            : base(name)
        {
            if (communicationFacade == null)
            {
                throw new ArgumentNullException("communicationFacade");
            }
            if (userFactory == null)
            {
                throw new ArgumentNullException("userFactory");
            }
            // Unlike ProjectRole, the address is checked here, so every later call has a target.
            if (serverAddress == null)
            {
                throw new ArgumentNullException("serverAddress");
            }
            m_CommunicationFacade = communicationFacade;
            m_UserFactory = userFactory;
            ServerAddress = serverAddress;
        }

        protected override void AddUsersToRoles(string[] userNames, string roleName)
        {
            try
            {
                // Unlike ProjectRole, UserInvalidRoleException is not caught here.
                m_CommunicationFacade.AddUsersToRoles(userNames, roleName, ServerAddress);
            }
            catch (CommunicationFaultException ex)
            {
                throw ExceptionConverter.ToAdministrationException(ex);
            }
        }

        protected override void RemoveUsers(string[] userNames)
        {
            try
            {
                // Only the names and the server address are sent; this role's name is not part of
                // the request.
                m_CommunicationFacade.RemoveUsers(userNames, ServerAddress);
            }
            catch (CommunicationFaultException ex)
            {
                throw ExceptionConverter.ToAdministrationException(ex);
            }
        }

        protected override string[] GetUsersInRole(string roleName)
        {
            try
            {
                // AbstractRole compares the array returned here with its cached members.
                return m_CommunicationFacade.GetUsersInRole(roleName, ServerAddress);
            }
            catch (CommunicationFaultException ex)
            {
                throw ExceptionConverter.ToAdministrationException(ex);
            }
        }

        protected override IUser GetUserInstance(string userName)
        {
            try
            {
                // The factory is given the server address rather than a project address.
                return m_UserFactory.GetUser(ServerAddress, userName);
            }
            catch (CommunicationFaultException ex)
            {
                throw ExceptionConverter.ToAdministrationException(ex);
            }
        }

        public ServerAddress ServerAddress
        {
            get;
            private set;
        }
    }
}

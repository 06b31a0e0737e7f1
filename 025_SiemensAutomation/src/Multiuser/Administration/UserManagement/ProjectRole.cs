/*
 * Project-scoped role. Membership changes and queries go through the communication facade with the
 * project's address, and user objects come from the user factory. If the server raises
 * UserInvalidRoleException when users are added, the add still passes when each user's current
 * role already has this role's name. Communication faults become administration exceptions.
 */
using System;
using Siemens.Automation.Multiuser.Communication;

namespace Siemens.Automation.Multiuser.Administration.UserManagement
{
    internal class ProjectRole : AbstractRole, IProjectRole
    {
        private readonly ICommunicationFacade m_CommunicationFacade;
        private readonly IUserFactory m_UserFactory;

        public ProjectRole(ICommunicationFacade communicationFacade, IUserFactory userFactory, IProject project, string name)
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

            if (name == null)
            {
                throw new ArgumentNullException("name");
            }
            m_CommunicationFacade = communicationFacade;
            m_UserFactory = userFactory;
            Project = project;
        }

        protected override void AddUsersToRoles(string[] userNames, string roleName)
        {
            try
            {
                m_CommunicationFacade.AddUsersToRoles(userNames, roleName, Project.Address);
            }
            catch (UserInvalidRoleException ex)
            {
                try
                {
                    // Ignore exception if the user is already assigned to the role
                    foreach (var userName in userNames)
                    {
                        // Each role is looked up with the project's server address. For example,
                        // adding two users to Editor passes silently only if both already report
                        // Editor; the first mismatch throws.
                        var assignedRoleName = m_CommunicationFacade.GetRoleForUser(userName, Project.Address.ServerAddress);
                        if (!IsRoleNameEqual(roleName, assignedRoleName))
                        {
                            // The original UserInvalidRoleException is converted and rethrown, not
                            // a result of the lookup.
                            throw ExceptionConverter.ToAdministrationException(ex);
                        }
                    }
                }
                catch(CommunicationFaultException communicationFaultException)
                {
                    // A communication fault during the lookup replaces the original error.
                    throw ExceptionConverter.ToAdministrationException(communicationFaultException);
                }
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
                // The request carries only the names and the project address, not this role's
                // name.
                m_CommunicationFacade.RemoveUsers(userNames, Project.Address);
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
                // AbstractRole passes its own Name here and treats the returned array as the
                // server's current member list.
                return m_CommunicationFacade.GetUsersInRole(roleName, Project.Address);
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
                // Creating a user object can also raise a communication fault, which is converted
                // like the facade calls.
                return m_UserFactory.GetUser(Project.Address, userName);
            }
            catch (CommunicationFaultException ex)
            {
                throw ExceptionConverter.ToAdministrationException(ex);
            }
        }

        public IProject Project
        {
            get;
            private set;
        }
    }
}

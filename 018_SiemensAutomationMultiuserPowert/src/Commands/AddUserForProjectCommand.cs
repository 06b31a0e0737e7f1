using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Resources;
using Siemens.Automation.Multiuser.Communication;
using Siemens.Automation.Multiuser.Powertools.Commands.Arguments;
using Siemens.Automation.Multiuser.Powertools.Exceptions;
using Siemens.Automation.Multiuser.Powertools.Resources;
using Siemens.Automation.Multiuser.Powertools.Utilities;

namespace Siemens.Automation.Multiuser.Powertools.Commands
{
    /// <summary>
    /// Command for adding users to a project.
    /// </summary>
    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [DebuggerNonUserCode]
    internal class AddUserForProjectCommand : TemplateCommand
    {
        private readonly IProjectArgument m_ProjectArgument;
        private readonly bool m_IsForced;
        private readonly IList<string> m_Users;
        private readonly IRoleArgument m_RoleArgument;
        private readonly IUserInteraction m_UserInteraction;
        private static ResourceManager resourceMan;
        private static CultureInfo resourceCulture;

        /// <summary>
        /// Creates an instance of <see cref="AddUserForProjectCommand"/>.
        /// </summary>
        /// <param name="communicationFacade">Reference to a <see cref="CommunicationFacade"/> object.</param>
        /// <param name="logger">Reference to a <see cref="ILogger"/> object.</param>
        /// <param name="userInteraction">Reference to a <see cref="IUserInteraction"/> object.</param>
        /// <param name="serverArgument">Server name argument.</param>
        /// <param name="projectArgument">Project name argument.</param>
        /// <param name="roleArgument">Role name argument.</param>
        /// <param name="users">Username arguments.</param>
        /// <param name="isForced">Flag indicating if the operation should be forced (no need for user confirmation).</param>
        public AddUserForProjectCommand(ICommunicationFacade communicationFacade, ILogger logger, IUserInteraction userInteraction, IServerArgument serverArgument,
            IProjectArgument projectArgument, IRoleArgument roleArgument, IList<string> users, bool isForced)
            : base(communicationFacade, logger, serverArgument)
        {
            m_ProjectArgument = projectArgument;
            m_IsForced = isForced;
            m_Users = users;
            m_RoleArgument = roleArgument;
            m_UserInteraction = userInteraction;
        }

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal AddUserForProjectCommand()
        {
        }

        internal override void Validate()
        {
            ServerArgument.Validate();
            m_ProjectArgument.Validate();
            m_RoleArgument.Validate();
        }

        internal override void Operate()
        {
            var serverAddress = new ServerAddress(new Uri(ServerArgument.ServerUri), null);
            var projectAddress = new ProjectAddress(m_ProjectArgument.ProjectName, serverAddress);
            ModifyAccessRights(projectAddress, m_Users.ToArray(), m_RoleArgument.RoleName);
        }

        /// <summary>
        /// Modifies access rights of the given user with the specified role.
        /// </summary>
        /// <param name="projectAddress">Address of the project by name.</param>
        /// <param name="users">Username to modify.</param>
        /// <param name="role">Role for user to modify.</param>
        private void ModifyAccessRights(ProjectAddress projectAddress, string[] users, string role)
        {
            try
            {
                if (TryModifyAccessRights(projectAddress, users, role))
                {
                    Logger.Info(string.Format(ModificationCompleted, string.Join(", ", users.ToArray()), role));
                    return;
                }

                foreach (var user in users.ToList())
                {
                    string usersRole = CommunicationFacade.GetRoleForUser(user, projectAddress);
                    if (!string.Equals(usersRole, role, StringComparison.CurrentCultureIgnoreCase))
                    {
                        if (!m_IsForced)
                        {
                            m_UserInteraction.EnsureUserConfirmation(string.Format(ModifyConfirm, usersRole, role));
                        }
                        RemoveAndAddAccessRights(projectAddress, new[] { user }, role);
                        Logger.Info(string.Format(ModificationCompleted, user, role));
                    }
                    else
                    {
                        Logger.Info(string.Format(NoNeedToModification, usersRole));
                    }
                }
            }
            catch (ServerUnreachableException e)
            {
                throw new ServerNotReachableException(e);
            }
            catch (ServerFaultException e)
            {
                throw new ServerProblemException(e);
            }
            catch (ProjectNotFoundException e)
            {
                throw new NotFoundItemException(string.Format(InformMessages.ProjectNotDefined, projectAddress.Name), e,
                    ErrorCode.ProjectNotFound);
            }
            catch (AccessDeniedException e)
            {
                throw new ServerAccessDeniedException(e);
            }
            catch (SecurityNegotiationFailedException e)
            {
                throw new MultiuserServerException(InformMessages.SecurityNegotiationFailed, e,
                    ErrorCode.SecurityNegotiationFailed);
            }
            catch (UnknownUserException e)
            {
                throw new MultiuserServerException(UnkonwnUser, e, ErrorCode.UnknownUser);
            }
        }

        /// <summary>
        /// Method tries to add users access right to the project.
        /// </summary>
        /// <param name="projectAddress">Project to which access rights are to be modified.</param>
        /// <param name="users">Users to which access rights define.</param>
        /// <param name="role">Specific role to set to the user.</param>
        /// <returns>True if request is successful, otherwise false.</returns>
        private bool TryModifyAccessRights(ProjectAddress projectAddress, string[] users, string role)
        {
            try
            {
                CommunicationFacade.AddUsersToRoles(users, role, projectAddress);
                return true;
            }
            catch (UserInvalidRoleException)
            {
                return false;
            }
        }

        /// <summary>
        /// Method tries to remove and add users access right to the project.
        /// </summary>
        /// <param name="projectAddress">Project to which access rights are to be modified.</param>
        /// <param name="user">User to which access rights define.</param>
        /// <param name="role">Specific role to set to the user.</param>
        private void RemoveAndAddAccessRights(ProjectAddress projectAddress, string[] user, string role)
        {
            try
            {
                CommunicationFacade.RemoveUsers(user, projectAddress);
                CommunicationFacade.AddUsersToRoles(user, role, projectAddress);
            }
            catch (ServerUnreachableException e)
            {
                throw new ServerNotReachableException(e);
            }
            catch (ServerFaultException e)
            {
                throw new ServerProblemException(e);
            }
            catch (ProjectNotFoundException e)
            {
                throw new NotFoundItemException(string.Format(InformMessages.ProjectNotDefined, projectAddress.Name), e,
                    ErrorCode.ProjectNotFound);
            }
            catch (AccessDeniedException e)
            {
                throw new ServerAccessDeniedException(e);
            }
            catch (SecurityNegotiationFailedException e)
            {
                throw new MultiuserServerException(InformMessages.SecurityNegotiationFailed, e,
                    ErrorCode.SecurityNegotiationFailed);
            }
            catch (UserInvalidRoleException e)
            {
                throw new MultiuserServerException(UserInvalidRole, e, ErrorCode.UserRoleProblem);
            }
            catch (UnknownUserException e)
            {
                throw new MultiuserServerException(UnkonwnUser, e, ErrorCode.UnknownUser);
            }
            catch (InvalidUserException e)
            {
                throw new MultiuserServerException(InvalidUserGroupName, e, ErrorCode.InvalidArgument);
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new ResourceManager("Siemens.Automation.Multiuser.Powertools.Commands.AddUserForProjectCommand", typeof(AddUserForProjectCommand).Assembly);
                }
                return resourceMan;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string InvalidRole
        {
            get { return ResourceManager.GetString("InvalidRole", resourceCulture); }
        }

        internal static string InvalidUserGroupName
        {
            get { return ResourceManager.GetString("InvalidUserGroupName", resourceCulture); }
        }

        internal static string MissingRole
        {
            get { return ResourceManager.GetString("MissingRole", resourceCulture); }
        }

        internal static string MissingUser
        {
            get { return ResourceManager.GetString("MissingUser", resourceCulture); }
        }

        internal static string ModificationCompleted
        {
            get { return ResourceManager.GetString("ModificationCompleted", resourceCulture); }
        }

        internal static string ModifyConfirm
        {
            get { return ResourceManager.GetString("ModifyConfirm", resourceCulture); }
        }

        internal static string NoNeedToModification
        {
            get { return ResourceManager.GetString("NoNeedToModification", resourceCulture); }
        }

        internal static string UnkonwnUser
        {
            get { return ResourceManager.GetString("UnkonwnUser", resourceCulture); }
        }

        internal static string UserInvalidRole
        {
            get { return ResourceManager.GetString("UserInvalidRole", resourceCulture); }
        }
    }
}

/*
 * Moves or adds users in a server-level role in two stages. It first tries to add all users in one
 * call. If the server refuses with UserInvalidRoleException, it goes user by user: it reads the
 * user's current role, leaves users who already have the wanted role alone, and otherwise removes
 * the user and adds them again. That step is confirmed by the console user unless -f was given.
 * The communication-layer exceptions are turned into Powertools exceptions with error codes, and
 * the messages come from the AddUserForProjectCommand resources.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Siemens.Automation.Multiuser.Communication;
using Siemens.Automation.Multiuser.Powertools.Commands.Arguments;
using Siemens.Automation.Multiuser.Powertools.Exceptions;
using Siemens.Automation.Multiuser.Powertools.Resources;
using Siemens.Automation.Multiuser.Powertools.Utilities;

namespace Siemens.Automation.Multiuser.Powertools.Commands
{
    /// <summary>
    /// "user add" without a project: gives the users the role on the server. A user who already
    /// has another role there is moved to the new one after the user confirms (or with -f).
    /// </summary>
    internal class AddUserForServerCommand : TemplateCommand
    {
        /// <summary>
        /// When true, the per-user confirmation is skipped.
        /// </summary>
        private readonly bool m_IsForced;
        private readonly IList<string> m_Users;
        private readonly IRoleArgument m_RoleArgument;
        private readonly IUserInteraction m_UserInteraction;

        public AddUserForServerCommand(ICommunicationFacade communicationFacade, ILogger logger, IUserInteraction userInteraction, IServerArgument serverArgument,
            IRoleArgument roleArgument, IList<string> users, bool isForced)
            : base(communicationFacade, logger, serverArgument)
        {
            m_IsForced = isForced;
            m_Users = users;
            m_RoleArgument = roleArgument;
            m_UserInteraction = userInteraction;
        }

        /// <summary>
        /// The server URL is checked first, because RoleArgument.Validate contacts the server at
        /// that URL and replaces RoleName with the server's spelling.
        /// </summary>
        internal override void Validate()
        {
            ServerArgument.Validate();
            m_RoleArgument.Validate();
        }

        internal override void Operate()
        {
            var serverAddress = new ServerAddress(new Uri(ServerArgument.ServerUri), null);
            ModifyAccessRights(serverAddress, m_Users.ToArray(), m_RoleArgument.RoleName);
        }

        private void ModifyAccessRights(ServerAddress serverAddress, string[] users, string role)
        {
            try
            {
                // This is the bulk attempt. A false result means some user already holds a role,
                // and nothing else has failed.
                if (TryModifyAccessRights(serverAddress, users, role))
                {
                    Logger.Info(string.Format(AddUserForProjectCommand.ModificationCompleted, string.Join(", ", users), role));
                    return;
                }

                // Users are handled one at a time. If a later user is cancelled or fails, the
                // earlier users keep the role they were already moved to.
                foreach (var user in users)
                {
                    string usersRole = CommunicationFacade.GetRoleForUser(user, serverAddress);
                    // The comparison ignores case in the current culture. For example, a current
                    // role of "Admin" with a wanted role of "admin" counts as equal, so only
                    // NoNeedToModification is logged.
                    if (!string.Equals(usersRole, role, StringComparison.CurrentCultureIgnoreCase))
                    {
                        if (!m_IsForced)
                        {
                            // Asked before any change to this user, and only for users whose role
                            // really differs.
                            m_UserInteraction.EnsureUserConfirmation(string.Format(AddUserForProjectCommand.ModifyConfirm, usersRole, role));
                        }
                        // The user is removed before being added, because an add on top of an
                        // existing role is what the server refused.
                        RemoveAndAddAccessRights(serverAddress, new[] { user }, role);
                        Logger.Info(string.Format(AddUserForProjectCommand.ModificationCompleted, user, role));
                    }
                    else
                    {
                        Logger.Info(string.Format(AddUserForProjectCommand.NoNeedToModification, usersRole));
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
            catch (AccessDeniedException e)
            {
                throw new ServerAccessDeniedException(e);
            }
            catch (SecurityNegotiationFailedException e)
            {
                throw new MultiuserServerException(InformMessages.SecurityNegotiationFailed, e, ErrorCode.SecurityNegotiationFailed);
            }
            catch (UnknownUserException e)
            {
                throw new MultiuserServerException(AddUserForProjectCommand.UnkonwnUser, e, ErrorCode.UnknownUser);
            }
            catch (InvalidUserException e)
            {
                throw new MultiuserServerException(AddUserForProjectCommand.InvalidUserGroupName, e, ErrorCode.InvalidArgument);
            }
        }

        /// <summary>
        /// Returns false only for UserInvalidRoleException. Every other exception goes on to the
        /// handlers in ModifyAccessRights.
        /// </summary>
        private bool TryModifyAccessRights(ServerAddress serverAddress, string[] users, string role)
        {
            try
            {
                CommunicationFacade.AddUsersToRoles(users, role, serverAddress);
                return true;
            }
            catch (UserInvalidRoleException)
            {
                return false;
            }
        }

        /// <summary>
        /// Takes a one-element array, so that the facade's list-based calls can be reused for a
        /// single user.
        /// </summary>
        private void RemoveAndAddAccessRights(ServerAddress serverAddress, string[] user, string role)
        {
            try
            {
                CommunicationFacade.RemoveUsers(user, serverAddress);
                CommunicationFacade.AddUsersToRoles(user, role, serverAddress);
            }
            catch (UserInvalidRoleException e)
            {
                throw new MultiuserServerException(AddUserForProjectCommand.UserInvalidRole, e, ErrorCode.UserRoleProblem);
            }
        }
    }
}

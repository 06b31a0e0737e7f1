/*
 * Removes users' roles either server-wide or from one project. The two command classes differ only
 * in scope. Each validates its arguments, then passes the shared RemoveUsers helper the user list,
 * the force flag, a description of the target, and a callback that calls the facade's RemoveUsers
 * with a server or project address. The helper cleans the names, asks for confirmation unless
 * forced, invokes the callback once, maps communication-layer exceptions to the tool's own, and
 * logs the result.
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
    /// "user remove" without a project: takes the users' role on the server away, after the Y key
    /// (or with -f).
    /// </summary>
    internal class RemoveUserForServerCommand : TemplateCommand
    {
        /// <summary>
        /// Raw list from the command line; blank entries are allowed here and dropped in
        /// RemoveUsers.Run.
        /// </summary>
        private readonly IList<string> m_Users;
        private readonly bool m_IsForced;

        public RemoveUserForServerCommand(ICommunicationFacade communicationFacade, ILogger logger, IServerArgument serverArgument, IList<string> users, bool isForced)
            : base(communicationFacade, logger, serverArgument)
        {
            m_Users = users;
            m_IsForced = isForced;
        }

        internal override void Validate()
        {
            ServerArgument.Validate();
            RemoveUsers.ValidateUsers(m_Users);
        }

        internal override void Operate()
        {
            var serverAddress = new ServerAddress(new Uri(ServerArgument.ServerUri), null);
            // No project name is given here, so a ProjectNotFoundException would be formatted with
            // an empty name.
            RemoveUsers.Run(m_Users, m_IsForced, Logger, "the server " + ServerArgument.ServerUri, null,
                users => CommunicationFacade.RemoveUsers(users, serverAddress));
        }
    }

    /// <summary>
    /// "user remove -p": takes the users' role on the project away, after the Y key (or with -f).
    /// </summary>
    internal class RemoveUserForProjectCommand : TemplateCommand
    {
        private readonly IProjectArgument m_ProjectArgument;
        private readonly IList<string> m_Users;
        private readonly bool m_IsForced;

        public RemoveUserForProjectCommand(ICommunicationFacade communicationFacade, ILogger logger, IServerArgument serverArgument, IProjectArgument projectArgument, IList<string> users, bool isForced)
            : base(communicationFacade, logger, serverArgument)
        {
            m_ProjectArgument = projectArgument;
            m_Users = users;
            m_IsForced = isForced;
        }

        internal override void Validate()
        {
            ServerArgument.Validate();
            m_ProjectArgument.Validate();
            RemoveUsers.ValidateUsers(m_Users);
        }

        internal override void Operate()
        {
            var serverAddress = new ServerAddress(new Uri(ServerArgument.ServerUri), null);
            var projectAddress = new ProjectAddress(m_ProjectArgument.ProjectName, serverAddress);
            // The project name goes in twice: once inside the prompt and success text, and once
            // alone for the not-found message.
            RemoveUsers.Run(m_Users, m_IsForced, Logger, "the project " + m_ProjectArgument.ProjectName, m_ProjectArgument.ProjectName,
                users => CommunicationFacade.RemoveUsers(users, projectAddress));
        }
    }

    internal static class RemoveUsers
    {
        internal static void ValidateUsers(IList<string> users)
        {
            // Rejects null and lists with only blank entries, e.g. {"", " "}. A single usable name
            // such as {" u1 "} is enough.
            if (users == null || !users.Any(user => !string.IsNullOrWhiteSpace(user)))
            {
                throw new Exceptions.ArgumentException(AddUserForProjectCommand.MissingUser + " " + InformMessages.Help, ErrorCode.MissingArgument);
            }
        }

        internal static void Run(IList<string> users, bool isForced, ILogger logger, string where, string projectName, Action<string[]> remove)
        {
            // Drops blank entries and trims the rest, e.g. [" u1 ", " ", "u2"] becomes ["u1",
            // "u2"]. This cleaned array is what the prompt shows and what the callback receives.
            var names = users.Where(user => !string.IsNullOrWhiteSpace(user)).Select(user => user.Trim()).ToArray();
            if (!isForced)
            {
                Console.Out.WriteLine("The users " + string.Join(", ", names) + " lose their role on " + where + ". " + InformMessages.PressYKeyToContinue);
                // Any key other than Y cancels before the server is contacted.
                if (Console.ReadKey(true).Key != ConsoleKey.Y)
                {
                    throw new OperationException(InformMessages.OperationCancelled, ErrorCode.NotConfirmed);
                }
            }

            try
            {
                // One call removes all the names together rather than one call per user.
                remove(names);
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
                throw new NotFoundItemException(string.Format(InformMessages.ProjectNotDefined, projectName), e, ErrorCode.ProjectNotFound);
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
                // These messages are shared with the add-user command, so both verbs report
                // unknown or invalid names the same way.
                throw new MultiuserServerException(AddUserForProjectCommand.UnkonwnUser, e, ErrorCode.UnknownUser);
            }
            catch (InvalidUserException e)
            {
                throw new MultiuserServerException(AddUserForProjectCommand.InvalidUserGroupName, e, ErrorCode.InvalidArgument);
            }

            // Reached only when the callback returned without throwing. Exceptions other than the
            // ones caught above propagate unchanged.
            logger.Info("The users " + string.Join(", ", names) + " have been removed from " + where + ".");
        }
    }
}

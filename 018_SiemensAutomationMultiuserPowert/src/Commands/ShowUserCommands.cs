/*
 * Lists who holds which role, either on the whole server or on one project. Each command validates
 * its arguments and builds the address. It then gives UserRows.Get two lambdas: one fetches the
 * roles, the other fetches the users in a role through the communication facade. UserRows.Get
 * flattens the results into one record per user and role, with UserName and Role keys, and turns
 * communication exceptions into the tool's own exceptions with their exit codes. UserRows.Print
 * then either reports that nobody holds a role or hands the records to the chosen display style.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Siemens.Automation.Multiuser.Communication;
using Siemens.Automation.Multiuser.Powertools.Commands.Arguments;
using Siemens.Automation.Multiuser.Powertools.Exceptions;
using Siemens.Automation.Multiuser.Powertools.Resources;
using Siemens.Automation.Multiuser.Powertools.Utilities;
using Siemens.Automation.Multiuser.Powertools.Utilities.Printing.Style;

namespace Siemens.Automation.Multiuser.Powertools.Commands
{
    /// <summary>
    /// "user show" without a project: one record per user of the server with the user's role.
    /// </summary>
    internal class ShowUserForServerCommand : TemplateCommand
    {
        private readonly Style m_Style;

        public ShowUserForServerCommand(ICommunicationFacade communicationFacade, ILogger logger, IServerArgument serverArgument, Style style)
            : base(communicationFacade, logger, serverArgument)
        {
            m_Style = style;
        }

        internal override void Validate()
        {
            ServerArgument.Validate();
        }

        internal override void Operate()
        {
            var serverAddress = new ServerAddress(new Uri(ServerArgument.ServerUri), null);
            // The project name passed here is null. Get reads it only to build the
            // project-not-found message, so the server-wide listing needs no project.
            var users = UserRows.Get(() => CommunicationFacade.GetRoles(serverAddress), role => CommunicationFacade.GetUsersInRole(role, serverAddress), null);
            UserRows.Print(users, m_Style, Logger, "the server " + ServerArgument.ServerUri);
        }
    }

    /// <summary>
    /// "user show -p": one record per user of the project with the user's project role.
    /// </summary>
    internal class ShowUserForProjectCommand : TemplateCommand
    {
        private readonly IProjectArgument m_ProjectArgument;
        private readonly Style m_Style;

        public ShowUserForProjectCommand(ICommunicationFacade communicationFacade, ILogger logger, IServerArgument serverArgument, IProjectArgument projectArgument, Style style)
            : base(communicationFacade, logger, serverArgument)
        {
            m_ProjectArgument = projectArgument;
            m_Style = style;
        }

        internal override void Validate()
        {
            ServerArgument.Validate();
            m_ProjectArgument.Validate();
        }

        internal override void Operate()
        {
            var serverAddress = new ServerAddress(new Uri(ServerArgument.ServerUri), null);
            var projectAddress = new ProjectAddress(m_ProjectArgument.ProjectName, serverAddress);
            var users = UserRows.Get(() => CommunicationFacade.GetRoles(projectAddress), role => CommunicationFacade.GetUsersInRole(role, projectAddress), m_ProjectArgument.ProjectName);
            UserRows.Print(users, m_Style, Logger, "the project " + m_ProjectArgument.ProjectName);
        }
    }

    internal static class UserRows
    {
        /// <summary>
        /// Roles are fetched once and getUsersInRole is called once per role, so a user with two
        /// roles yields two records. For example, roles Admin with [a] and Editor with [a, b] give
        /// three records: a/Admin, a/Editor and b/Editor. ToList forces the lazy SelectMany inside
        /// the try, so exceptions from either lambda are raised and translated here instead of
        /// later during printing.
        /// </summary>
        internal static List<Dictionary<string, string>> Get(Func<string[]> getRoles, Func<string, string[]> getUsersInRole, string projectName)
        {
            try
            {
                return getRoles()
                    .SelectMany(role => getUsersInRole(role).Select(user => new Dictionary<string, string>
                                                                            {
                                                                                { "UserName", user },
                                                                                { "Role", role }
                                                                            }))
                    .ToList();
            }
            catch (ServerUnreachableException e)
            {
                // Each catch wraps a communication exception so that the command ends with its own
                // ErrorCode. Any exception type not listed passes through unchanged.
                throw new ServerNotReachableException(e);
            }
            catch (ServerFaultException e)
            {
                throw new ServerProblemException(e);
            }
            catch (ProjectNotFoundException e)
            {
                // For the server-wide command projectName is null, so a project-not-found error
                // there gets a message formatted with a null name.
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
        }

        /// <summary>
        /// Expects a non-null list; Get never returns null. An empty list prints nothing and only
        /// logs a line such as "No user has a role on the project X."
        /// </summary>
        internal static void Print(List<Dictionary<string, string>> users, Style style, ILogger logger, string where)
        {
            if (!users.Any())
            {
                logger.Info("No user has a role on " + where + ".");
                return;
            }

            style.Print(users);
        }
    }
}

/*
 * Holds the -r role name and, in Validate, checks it against the roles that the server or the
 * project reports. The check is done in order: a blank name gives MissingArgument, an unknown name
 * gives InvalidArgument, and a known name replaces RoleName with the server's spelling. GetRoles
 * builds the server address from the server argument, so that argument must already be valid.
 * Failures of the server query are turned into Powertools exceptions.
 */
using System;
using System.Linq;
using Siemens.Automation.Multiuser.Communication;
using Siemens.Automation.Multiuser.Powertools.Exceptions;
using Siemens.Automation.Multiuser.Powertools.Resources;
using ArgumentException = Siemens.Automation.Multiuser.Powertools.Exceptions.ArgumentException;

namespace Siemens.Automation.Multiuser.Powertools.Commands.Arguments
{
    /// <summary>
    /// A role of the server (no project argument) or of the project. Validate asks the server for
    /// its roles; the name matches without regard to case.
    /// </summary>
    internal class RoleArgument : IRoleArgument
    {
        private readonly IServerArgument m_ServerArgument;
        private readonly IProjectArgument m_ProjectArgument;
        private readonly ICommunicationFacade m_CommunicationFacade;

        /// <summary>
        /// Passing a null project argument makes GetRoles ask for the server's roles rather than a
        /// project's.
        /// </summary>
        public RoleArgument(string roleName, IServerArgument serverArgument, ICommunicationFacade communicationFacade)
            : this(roleName, serverArgument, null, communicationFacade)
        {
        }

        public RoleArgument(string roleName, IServerArgument serverArgument, IProjectArgument projectArgument, ICommunicationFacade communicationFacade)
        {
            RoleName = roleName;
            m_ServerArgument = serverArgument;
            m_ProjectArgument = projectArgument;
            m_CommunicationFacade = communicationFacade;
        }

        public string RoleName { get; private set; }

        public void Validate()
        {
            if (string.IsNullOrWhiteSpace(RoleName))
            {
                throw new ArgumentException(AddUserForProjectCommand.MissingRole + " " + InformMessages.Help, ErrorCode.MissingArgument);
            }

            // The given name is trimmed before a case-insensitive match. For example, " admin "
            // matches a server role "Admin". The error message still shows the untrimmed text.
            var knownRole = GetRoles().FirstOrDefault(role => string.Equals(role, RoleName.Trim(), StringComparison.OrdinalIgnoreCase));
            if (knownRole == null)
            {
                throw new ArgumentException(string.Format(AddUserForProjectCommand.InvalidRole, RoleName), ErrorCode.InvalidArgument);
            }

            // RoleName changes only on success, so a later call repeats the server query with the
            // server's spelling.
            RoleName = knownRole;
        }

        private string[] GetRoles()
        {
            // new Uri throws on a missing, relative or malformed string, so
            // ServerArgument.Validate has to have passed before this runs.
            var serverAddress = new ServerAddress(new Uri(m_ServerArgument.ServerUri), null);
            try
            {
                return m_ProjectArgument == null
                    ? m_CommunicationFacade.GetRoles(serverAddress)
                    : m_CommunicationFacade.GetRoles(new ProjectAddress(m_ProjectArgument.ProjectName, serverAddress));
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
                throw new NotFoundItemException(string.Format(InformMessages.ProjectNotDefined, m_ProjectArgument.ProjectName), e, ErrorCode.ProjectNotFound);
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
    }
}

/*
 * Exports sessions of one project from the server into a folder. Validate checks the server and
 * project arguments and that a target path was given. Operate relies on those checks: it builds a
 * project address from the server URI and project name, hands the export to the communication
 * facade, and turns each communication-layer exception into the tool's own exception with a
 * matching error code. A null session id is passed on unchanged and selects the project-wide
 * completion message; a set id selects the per-session message.
 */
using System;
using Siemens.Automation.Multiuser.Communication;
using Siemens.Automation.Multiuser.Communication.Utilities;
using Siemens.Automation.Multiuser.Powertools.Commands.Arguments;
using Siemens.Automation.Multiuser.Powertools.Exceptions;
using Siemens.Automation.Multiuser.Powertools.Resources;
using Siemens.Automation.Multiuser.Powertools.Utilities;
using ArgumentException = Siemens.Automation.Multiuser.Powertools.Exceptions.ArgumentException;

namespace Siemens.Automation.Multiuser.Powertools.Commands
{
    /// <summary>
    /// "session export": writes the sessions of the project (or the one given with -i) as session
    /// files into the folder.
    /// </summary>
    internal class ExportSessionsCommand : TemplateCommand
    {
        private readonly IProjectArgument m_ProjectArgument;
        private readonly string m_Path;
        private readonly int? m_SessionId;

        public ExportSessionsCommand(ICommunicationFacade communicationFacade, ILogger logger, IServerArgument serverArgument,
            IProjectArgument projectArgument, string path, int? sessionId)
            : base(communicationFacade, logger, serverArgument)
        {
            m_ProjectArgument = projectArgument;
            m_Path = path;
            m_SessionId = sessionId;
        }

        internal override void Validate()
        {
            ServerArgument.Validate();
            m_ProjectArgument.Validate();
            // Only emptiness is checked. Whether the folder exists or is writable is left to the
            // export call, whose FileAccessException is mapped below.
            if (string.IsNullOrEmpty(m_Path))
            {
                throw new ArgumentException(InformMessages.MissingPath + " " + InformMessages.Help, ErrorCode.MissingArgument);
            }
        }

        internal override void Operate()
        {
            // new Uri throws for a string that is not an absolute URI. This happens before the
            // try, so such an error is not translated by the handlers below.
            var serverAddress = new ServerAddress(new Uri(ServerArgument.ServerUri), null);
            var projectAddress = new ProjectAddress(m_ProjectArgument.ProjectName, serverAddress);
            try
            {
                CommunicationFacade.ExportSessions(projectAddress, m_Path, m_SessionId);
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
            catch (WorkspaceNotFoundException e)
            {
                // With no session id, the null argument formats as an empty string in this
                // message.
                throw new NotFoundItemException(string.Format(InformMessages.SessionNotDefined, m_SessionId), e, ErrorCode.WorkspaceNotFound);
            }
            catch (AccessDeniedException e)
            {
                throw new ServerAccessDeniedException(e);
            }
            catch (SecurityNegotiationFailedException e)
            {
                throw new MultiuserServerException(InformMessages.SecurityNegotiationFailed, e, ErrorCode.SecurityNegotiationFailed);
            }
            catch (FileAccessException e)
            {
                // Unwraps the underlying I/O error when there is one, so the reported cause is the
                // actual file problem; falls back to the facade exception itself when there is no
                // inner exception.
                throw new FileOperationException(e.InnerException ?? e);
            }

            Logger.Info(m_SessionId == null
                ? string.Format(InformMessages.ExportSessionsCompleted, m_ProjectArgument.ProjectName, m_Path)
                : string.Format(InformMessages.ExportSpecificSessionCompleted, m_SessionId, m_Path));
        }
    }
}

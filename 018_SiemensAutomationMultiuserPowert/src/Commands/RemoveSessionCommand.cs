/*
 * Deletes one session (a workspace) of a project on a multiuser server. Validate checks the server
 * argument and that a session id is present and lies between 1 and 63. Operate relies on that
 * check, since it reads m_SessionId.Value. Unless the command is forced, Operate asks for
 * confirmation, then builds the workspace address, calls the facade to delete it and logs whether
 * the session was removed or was not defined. Communication errors are rethrown as the tool's own
 * exception types.
 */
using System;
using System.Globalization;
using Siemens.Automation.Multiuser.Communication;
using Siemens.Automation.Multiuser.Powertools.Commands.Arguments;
using Siemens.Automation.Multiuser.Powertools.Exceptions;
using Siemens.Automation.Multiuser.Powertools.Resources;
using Siemens.Automation.Multiuser.Powertools.Utilities;

namespace Siemens.Automation.Multiuser.Powertools.Commands
{
    internal partial class RemoveSessionCommand : TemplateCommand
    {
        private readonly IProjectArgument m_ProjectArgument;
        private readonly int? m_SessionId;
        /// <summary>
        /// When true, the confirmation prompt is skipped.
        /// </summary>
        private readonly bool m_IsForced;

        public RemoveSessionCommand(ICommunicationFacade communicationFacade,
                                ILogger logger,
                                IServerArgument serverArgument,
                                IProjectArgument projectArgument,
                                int? sessionId,
                                bool isForced)
            : base(communicationFacade, logger, serverArgument)
        {
            m_ProjectArgument = projectArgument;
            m_SessionId = sessionId;
            m_IsForced = isForced;
        }

        internal override void Validate()
        {
            ServerArgument.Validate();
            ValidateSessionId();
        }

        internal override void Operate()
        {
            // Only the Y key confirms. ReadKey(true) does not echo the key, and any other key
            // cancels with ErrorCode.NotConfirmed before the server is contacted.
            if (!m_IsForced)
            {
                Console.Out.WriteLine($" {PermanentlyDeleteConfirm} {InformMessages.PressYKeyToContinue}");
                var key = Console.ReadKey(true);

                if (key.Key != ConsoleKey.Y)
                    throw new OperationException(InformMessages.OperationCancelled, ErrorCode.NotConfirmed);
            }

            var workspaceAddress = CreateWorkspaceAddress();
            var deleteCompleted = DeleteWorkspace(workspaceAddress);
            // A false result from the facade is only logged as an undefined session; it is not
            // raised as an error.
            Logger.Info(deleteCompleted
                ? string.Format(CultureInfo.InvariantCulture, DeleteCompleted, m_SessionId, m_ProjectArgument.ProjectName)
                : string.Format(CultureInfo.InvariantCulture, SessionNotDefined, m_SessionId, m_ProjectArgument.ProjectName));
        }

        private WorkspaceAddress CreateWorkspaceAddress()
        {
            var serverAddress = new ServerAddress(new Uri(ServerArgument.ServerUri));
            var projectAddress = new ProjectAddress(m_ProjectArgument.ProjectName, serverAddress);
            // .Value throws InvalidOperationException when the id is null, so ValidateSessionId
            // must have run before this.
            return new WorkspaceAddress(m_SessionId.Value, projectAddress);
        }

        /// <summary>
        /// Each listed communication exception is rethrown as a tool exception wrapping the
        /// original, and ProjectNotFoundException gets a message naming the project. Any other
        /// exception passes through unchanged.
        /// </summary>
        private bool DeleteWorkspace(WorkspaceAddress workspace)
        {
            try
            {
                return CommunicationFacade.DeleteWorkspace(workspace);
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
                throw new NotFoundItemException(string.Format(CultureInfo.InvariantCulture, InformMessages.ProjectNotDefined, workspace.Project.Name), e,
                    ErrorCode.ProjectNotFound);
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
        /// A missing session id raises the command's own argument exception, as an out-of-range id does.
        /// </summary>
        private void ValidateSessionId()
        {
            if (!m_SessionId.HasValue)
            {
                throw new Exceptions.ArgumentException(MissingSessionID + " " + InformMessages.Help, ErrorCode.MissingArgument);
            }
            if (!IsSessionIdValid(m_SessionId.Value))
            {
                throw new Exceptions.ArgumentException(InvalidSessionID, ErrorCode.InvalidArgument);
            }
        }

        /// <summary>
        /// Accepts 1 through 63 inclusive: 0 and 64 fail, 63 passes.
        /// </summary>
        private static bool IsSessionIdValid(int sessionId)
        {
            return (sessionId <= 63) && (sessionId > 0);
        }
    }
}

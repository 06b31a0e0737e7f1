/*
 * Moves one session (workspace) of a project on the server to a given machine and local path. A
 * console confirmation is asked first when the project folder already exists locally and the
 * command is not forced. Validate must run before Operate: it fills in the machine name and
 * rejects a missing or out-of-range session id, which MoveProject relies on when it casts the id.
 * Server exceptions are rethrown as the tool's own exception types.
 */
using System;
using System.IO;
using Siemens.Automation.Multiuser.Communication;
using Siemens.Automation.Multiuser.Powertools.Commands.Arguments;
using Siemens.Automation.Multiuser.Powertools.Exceptions;
using Siemens.Automation.Multiuser.Powertools.Resources;
using Siemens.Automation.Multiuser.Powertools.Utilities;
using ArgumentException = Siemens.Automation.Multiuser.Powertools.Exceptions.ArgumentException;

namespace Siemens.Automation.Multiuser.Powertools.Commands
{
    partial class MoveSessionCommand : TemplateCommand
    {
        #region Constructors

        /// <summary>
        /// The arguments are only stored here; the machine name may be replaced later in Validate.
        /// </summary>
        internal MoveSessionCommand(
            ICommunicationFacade communicationFacade,
            ILogger logger,
            IServerArgument serverArgument,
            IProjectArgument projectArgument,
            int? sessionId,
            string localPath,
            string machineName,
            bool isForced)
            : base(communicationFacade, logger, serverArgument)
        {
            m_ProjectArgument = projectArgument;
            m_IsForced = isForced;
            m_LocalPath = localPath;
            m_MachineName = machineName;
            m_SessionId = sessionId;
        }

        #endregion

        #region Operations

        internal override void Validate()
        {
            ServerArgument.Validate();
            ValidateMachineName();
            ValidateSessionId();
        }

        internal override void Operate()
        {
            // The prompt appears only when a folder named after the project already exists under
            // the local path; otherwise the move goes ahead without asking.
            if (Directory.Exists(Path.Combine(m_LocalPath, m_ProjectArgument.ProjectName)))
            {
                if (!m_IsForced)
                {
                    Console.Out.WriteLine(
                        " " + MoveSessionCommand.MoveSessionConfirm + " " +
                        InformMessages.PressYKeyToContinue);

                    // Any key other than Y cancels before the server is contacted.
                    if (Console.ReadKey(true).Key != ConsoleKey.Y)
                    {
                        throw new OperationException(
                            InformMessages.OperationCancelled);
                    }
                }
            }

            MoveProject(m_ProjectArgument.ProjectName,
                m_MachineName,
                m_LocalPath);

           Logger.Info(string.Format(
                MoveCompleted,
                m_SessionId,
                m_ProjectArgument.ProjectName));
        }

        void MoveProject(string projectName, string machineName, string localPath)
        {
            try
            {
                var workspaceInitData = new WorkspaceInitData(machineName, localPath);
                var serverAddress = new ServerAddress(new Uri(ServerArgument.ServerUri), null);
                var projectAddress = new ProjectAddress(projectName, serverAddress);
                // The cast relies on ValidateSessionId having rejected a null id. Called without
                // Validate and with a null id, it throws InvalidOperationException, which none of
                // the handlers below catch.
                var workspaceAddress = new WorkspaceAddress((int)m_SessionId, projectAddress);
                CommunicationFacade.MoveWorkspace(workspaceAddress, workspaceInitData);
            }
            catch (WorkspaceNotFoundException exception)
            {
                throw 
                    new 
                    NotFoundItemException(
                    string.Format(Siemens.Automation.Multiuser.Powertools.Resources.InformMessages.SessionNotDefined, m_SessionId),
                    exception,
                    ErrorCode.WorkspaceNotFound);
            }
            catch (ProjectNotFoundException exception)
            {
                throw
                    new
                    NotFoundItemException(
                    string.Format(Siemens.Automation.Multiuser.Powertools.Resources.InformMessages.ProjectNotDefined, projectName),
                    exception,
                    ErrorCode.ProjectNotFound);
            }
            catch (ServerUnreachableException exception)
            {
                throw 
                    new 
                    ServerNotReachableException(
                    exception);
            }
            catch (ServerFaultException exception)
            {
                throw 
                    new 
                    ServerProblemException(
                    exception);
            }
            catch (ArgumentOutOfRangeException exception)
            {
                // Any ArgumentOutOfRangeException from the block above is reported with the
                // invalid-session-id message and the invalid-argument code.
                throw
                    new
                    ArgumentException(
                    InvalidSessionID,
                    exception,
                    ErrorCode.InvalidArgument);
            }
        }

        /// <summary>
        /// A null or empty name falls back to the local machine's name, which is why m_MachineName
        /// is not readonly.
        /// </summary>
        void ValidateMachineName()
        {
            if (string.IsNullOrEmpty(m_MachineName))
            {
                m_MachineName = Environment.MachineName;
            }
        }

        /// <summary>
        /// A missing session id is reported with the invalid-id message.
        /// </summary>
        void ValidateSessionId()
        {
            if (!m_SessionId.HasValue || !IsSessionIdValid(m_SessionId.Value))
            {
                throw
                    new
                        ArgumentException(
                        InvalidSessionID,
                        ErrorCode.InvalidArgument);
            }
        }

        /// <summary>
        /// Accepts 1 to 63 inclusive: 1 and 63 pass, while 0 and 64 fail.
        /// </summary>
        static bool IsSessionIdValid(int sessionId)
        {
            return sessionId <= 63 && sessionId > 0;
        }
        #endregion

        #region Privates

        readonly IProjectArgument m_ProjectArgument;

        readonly bool m_IsForced;

        readonly string m_LocalPath;

        /// <summary>
        /// Set by the constructor and possibly replaced in ValidateMachineName.
        /// </summary>
        string m_MachineName;

        readonly int? m_SessionId;

        #endregion
    }
}

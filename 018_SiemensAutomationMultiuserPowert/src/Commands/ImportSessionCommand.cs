/*
 * Imports session files from a local folder into a project on the server. Validate requires the
 * server and project arguments and a non-empty path. Operate first checks that the folder exists,
 * then calls the communication facade's ImportSessions with the project address, folder and alias.
 * It maps each communication-layer failure to the tool's exception and error code, and reports how
 * many sessions were created. A session file that cannot be parsed as JSON gets its own exception,
 * distinct from other file errors.
 */
using System;
using System.IO;
using Newtonsoft.Json;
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
    /// "session import": creates a session of the project for each session file in the folder
    /// (as "session export" writes them).
    /// </summary>
    internal class ImportSessionCommand : TemplateCommand
    {
        private readonly IProjectArgument m_ProjectArgument;
        private readonly string m_Path;
        /// <summary>
        /// Passed unchanged to ImportSessions and not validated here.
        /// </summary>
        private readonly string m_Alias;

        public ImportSessionCommand(ICommunicationFacade communicationFacade, ILogger logger, IServerArgument serverArgument,
            IProjectArgument projectArgument, string path, string alias)
            : base(communicationFacade, logger, serverArgument)
        {
            m_ProjectArgument = projectArgument;
            m_Path = path;
            m_Alias = alias;
        }

        internal override void Validate()
        {
            ServerArgument.Validate();
            m_ProjectArgument.Validate();
            if (string.IsNullOrEmpty(m_Path))
            {
                throw new ArgumentException(InformMessages.MissingPath + " " + InformMessages.Help, ErrorCode.MissingArgument);
            }
        }

        internal override void Operate()
        {
            // Checked before any server contact, so a missing folder fails fast with
            // DirectoryNotFound and no network call. This check sits outside the try, so it is not
            // remapped.
            if (!Directory.Exists(m_Path))
            {
                throw new PowertoolsException(InformMessages.DirectoryNotFound, null, ErrorCode.DirectoryNotFound);
            }

            var serverAddress = new ServerAddress(new Uri(ServerArgument.ServerUri), null);
            var projectAddress = new ProjectAddress(m_ProjectArgument.ProjectName, serverAddress);
            int count;
            try
            {
                // The returned count is used only to choose the closing message.
                count = CommunicationFacade.ImportSessions(projectAddress, m_Path, m_Alias);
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
            catch (ResourceLimitReachedException e)
            {
                throw new MultiuserServerException(InformMessages.ResourceLimitReached, e, ErrorCode.ResourceLimitReached);
            }
            catch (FileAccessException e) when (e.InnerException is JsonException)
            {
                throw new SessionFileInvalidException(e.Message);
            }
            catch (FileAccessException e)
            {
                throw new FileOperationException(e.InnerException ?? e);
            }

            // Zero reports that the folder yielded nothing. A count of 3, for example, reports 3
            // sessions imported into the project.
            Logger.Info(count == 0
                ? string.Format(InformMessages.NoSessionsImported, m_Path)
                : string.Format(InformMessages.ImportSessionCompleted, count, m_ProjectArgument.ProjectName));
        }
    }
}

/*
 * Lists the sessions of one project on a server. Validate checks the server and project arguments.
 * Operate resolves the addresses, fetches the workspace data through the communication facade,
 * flattens each entry into a key/value row with Serializer, and hands the rows to the Style for
 * printing. Communication failures are rethrown as the tool's own exception types.
 */
using System.Collections.Generic;
using System.Linq;
using Siemens.Automation.Multiuser.Communication;
using Siemens.Automation.Multiuser.Powertools.Commands.Arguments;
using Siemens.Automation.Multiuser.Powertools.Commands.Beautifier;
using Siemens.Automation.Multiuser.Powertools.Exceptions;
using Siemens.Automation.Multiuser.Powertools.Utilities;
using Siemens.Automation.Multiuser.Powertools.Utilities.Printing.Style;

namespace Siemens.Automation.Multiuser.Powertools.Commands
{
    internal partial class ShowSessionCommand : TemplateCommand
    {
        private readonly IProjectArgument m_ProjectArgument;
        private readonly Style             m_Style;

        public ShowSessionCommand(ICommunicationFacade      communicationFacade, ILogger logger, IServerArgument serverArgument,
                                  IProjectArgument projectArgument, Style style) : base(communicationFacade, logger, serverArgument)
        {
            m_ProjectArgument = projectArgument;
            m_Style            = style;
        }

        internal override void Validate()
        {
            ServerArgument.Validate();
            m_ProjectArgument.Validate();
        }

        internal override void Operate()
        {
            // new System.Uri throws if ServerUri is not a valid absolute URI.
            var serverAddress = new ServerAddress(new System.Uri(ServerArgument.ServerUri));
            var projectAddress = new ProjectAddress(this.m_ProjectArgument.ProjectName, serverAddress);

            var sessions = GetSessions(projectAddress);

            // With no sessions nothing is printed; only the SessionNotAvailable resource text is
            // logged.
            if (!sessions.Any())
            {
                Logger.Info(SessionNotAvailable);
                return;
            }

            m_Style.Print(sessions);
        }

        private IEnumerable<Dictionary<string, string>> GetSessions(ProjectAddress projectAddress)
        {
            try
            {
                // Entries whose Address.WorkspaceId is 0 are dropped and never shown as sessions.
                var sessions = this.CommunicationFacade.GetProjectWorkspaceData(projectAddress).Where(item => item.Address.WorkspaceId != 0);

                var serializer = new global::Siemens.Automation.Multiuser.Powertools.Commands.Beautifier.Serializer();

                // ToList forces the enumeration and serialization to happen here, inside the try.
                // Any and Print then read one materialized list instead of re-running the query.
                return sessions.Select(serializer.FromDataAsValueKeyFormat).ToList();
            }
            catch (ServerUnreachableException sue)
            {
                throw new ServerNotReachableException(sue);
            }
            catch (ServerFaultException serverFaultException)
            {
                throw new ServerProblemException(serverFaultException);
            }
            catch (ProjectNotFoundException pnfe)
            {
                // The project name is placed into the message and the ProjectNotFound error code
                // is attached. Exception types not caught here propagate unchanged.
                throw new NotFoundItemException(string.Format(Resources.InformMessages.ProjectNotDefined, m_ProjectArgument.ProjectName), pnfe, ErrorCode.ProjectNotFound);
            }
            catch (AccessDeniedException ade)
            {
                throw new ServerAccessDeniedException(ade);
            }
            catch (SecurityNegotiationFailedException snf)
            {
                throw new MultiuserServerException(Resources.InformMessages.SecurityNegotiationFailed, snf, ErrorCode.SecurityNegotiationFailed);
            }
        }
    }
}

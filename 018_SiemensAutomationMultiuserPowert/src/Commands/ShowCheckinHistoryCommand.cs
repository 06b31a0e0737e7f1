/*
 * Prints a project's check-in history. Validate checks the server and project arguments. Operate
 * fetches the history through the communication facade and keeps either all entries or only those
 * of the session given with -i. It sorts them by revision and flattens each into a key/value
 * record of session id, revision and custom data. An empty result logs a message naming the
 * project or the session; otherwise the records go to the chosen print style.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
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
    /// "checkin show": the check-in history of the project, one record per revision (session,
    /// revision and the fields of its comment), only the check-ins of one session with -i.
    /// </summary>
    internal class ShowCheckinHistoryCommand : TemplateCommand
    {
        private readonly IProjectArgument m_ProjectArgument;
        private readonly Style m_Style;
        /// <summary>
        /// Null keeps every session's check-ins; otherwise it is compared against each entry's
        /// WorkspaceId.
        /// </summary>
        private readonly int? m_SessionId;

        public ShowCheckinHistoryCommand(ICommunicationFacade communicationFacade, ILogger logger, IServerArgument serverArgument,
            IProjectArgument projectArgument, Style style, int? sessionId)
            : base(communicationFacade, logger, serverArgument)
        {
            m_ProjectArgument = projectArgument;
            m_Style = style;
            m_SessionId = sessionId;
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
            // GetCheckins returns a finished list, so the emptiness test and the printing do not
            // query the server a second time.
            var checkins = GetCheckins(projectAddress);

            if (!checkins.Any())
            {
                Logger.Info(m_SessionId == null
                    ? "There are no check-ins in the project " + m_ProjectArgument.ProjectName + "."
                    : "There are no check-ins of the session " + m_SessionId + " in the project " + m_ProjectArgument.ProjectName + ".");
                return;
            }

            // The printed format is up to the Style passed in; this command only supplies the
            // records in revision order.
            m_Style.Print(checkins);
        }

        private List<Dictionary<string, string>> GetCheckins(ProjectAddress projectAddress)
        {
            try
            {
                var serializer = new Beautifier.Serializer();
                // ToList runs the whole query inside the try, so failures raised while the history
                // is enumerated are still translated below. Example: with session 3 and entries at
                // revisions 5 (session 3), 2 (session 1) and 4 (session 3), the result holds
                // revisions 4 then 5.
                return CommunicationFacade.GetHistory(projectAddress)
                                          .Where(entry => m_SessionId == null || entry.WorkspaceId == m_SessionId.Value)
                                          .OrderBy(entry => entry.Revision)
                                          .Select(entry => serializer.FromDataAsValueKeyFormat(new
                                                                                               {
                                                                                                   entry.WorkspaceId,
                                                                                                   entry.Revision,
                                                                                                   entry.CustomData
                                                                                               }))
                                          .ToList();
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
                // A missing project becomes an error, while an existing project with no matching
                // check-ins reaches the info message in Operate instead.
                throw new NotFoundItemException(string.Format(CultureInfo.InvariantCulture, InformMessages.ProjectNotDefined, m_ProjectArgument.ProjectName), e, ErrorCode.ProjectNotFound);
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

/*
 * Prints the sorted revision list of one project. Operate fetches the revisions through the
 * communication facade, packs them into a single row of string pairs and hands that row to the
 * configured Style for output. Communication failures during the fetch are rethrown as the tool's
 * own exception types, using the same mapping as RemoveSessionCommand.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Siemens.Automation.Multiuser.Communication;
using Siemens.Automation.Multiuser.Powertools.Commands.Arguments;
using Siemens.Automation.Multiuser.Powertools.Exceptions;
using Siemens.Automation.Multiuser.Powertools.Resources;
using Siemens.Automation.Multiuser.Powertools.Utilities;
using Siemens.Automation.Multiuser.Powertools.Utilities.Printing.Style;

namespace Siemens.Automation.Multiuser.Powertools.Commands
{
    internal class ShowProjectRevisionsCommand : TemplateCommand
    {
        private readonly Style m_Style;
        private readonly IProjectArgument m_ProjectArgument;

        public ShowProjectRevisionsCommand(ICommunicationFacade communicationFacade,
                                    ILogger logger,
                                    IServerArgument serverArgument,
                                    IProjectArgument projectArgument,
                                    Style style)
            : base(communicationFacade, logger, serverArgument)
        {
            m_Style = style;
            m_ProjectArgument = projectArgument;
        }

        internal override void Validate()
        {
            ServerArgument.Validate();
            m_ProjectArgument.Validate();
        }

        internal override void Operate()
        {
            var projectRevisions = GetProjectRevisions();

            m_Style.Print(projectRevisions);
        }

        /// <summary>
        /// Returns a one-element list. The keys "ProjectName" and "Revisions" are the names the
        /// Style receives for the row's values.
        /// </summary>
        private IEnumerable<Dictionary<string, string>> GetProjectRevisions()
        {
            // This is built outside the try, so a malformed server URI raises UriFormatException
            // rather than one of the mapped exceptions below.
            var serverAddress = new ServerAddress(new Uri(ServerArgument.ServerUri));

            try
            {
                var projectAddress = new ProjectAddress(m_ProjectArgument.ProjectName, serverAddress);
                var revisions = CommunicationFacade.GetRevisions(projectAddress);
                // Sorts in place by the element type's default ordering before joining. With
                // numeric revisions 3, 1, 2 the row holds "1,2,3", and an empty array gives an
                // empty string.
                Array.Sort(revisions);

                var projectRevisions = new List<Dictionary<string, string>>();
                var item = new Dictionary<string, string>
                                {
                                    {"ProjectName", m_ProjectArgument.ProjectName},
                                    {"Revisions", string.Join(",", revisions)}
                                };

                projectRevisions.Add(item);
                return projectRevisions;
            }
            catch (ServerUnreachableException e)
            {
                // Only these five communication exceptions are translated. Each wraps the
                // original, so its details stay available to the caller.
                throw new ServerNotReachableException(e);
            }
            catch (ServerFaultException e)
            {
                throw new ServerProblemException(e);
            }
            catch (ProjectNotFoundException e)
            {
                throw new NotFoundItemException(string.Format(CultureInfo.InvariantCulture, InformMessages.ProjectNotDefined, m_ProjectArgument.ProjectName), e,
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
    }
}

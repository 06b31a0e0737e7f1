/*
 * Lists all projects on a server. Validate checks only the server argument. Operate asks the
 * communication facade for each project's info as a JSON string, skips empty ones, deserializes
 * the rest and flattens them into key/value records. It then prints them through the style, or
 * logs that the server has none.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Siemens.Automation.Multiuser.Communication;
using Siemens.Automation.Multiuser.Powertools.Commands.Arguments;
using Siemens.Automation.Multiuser.Powertools.Exceptions;
using Siemens.Automation.Multiuser.Powertools.Resources;
using Siemens.Automation.Multiuser.Powertools.Utilities;
using Siemens.Automation.Multiuser.Powertools.Utilities.Printing.Style;

namespace Siemens.Automation.Multiuser.Powertools.Commands
{
    /// <summary>
    /// Lists every project of the server, one record per project with the fields of its info
    /// (name, created, createdBy, lastModified, comment, ...), printed through the style.
    /// </summary>
    internal class ShowProjectCommand : TemplateCommand
    {
        private readonly Style m_Style;

        public ShowProjectCommand(ICommunicationFacade communicationFacade, ILogger logger, IServerArgument serverArgument, Style style)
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
            // The list is already materialized, so the emptiness check and the printing reuse the
            // same result.
            var projects = GetProjects(serverAddress);

            if (!projects.Any())
            {
                Logger.Info("There are no projects on the server " + ServerArgument.ServerUri + ".");
                return;
            }

            m_Style.Print(projects);
        }

        private IEnumerable<Dictionary<string, string>> GetProjects(ServerAddress serverAddress)
        {
            try
            {
                var serializer = new Beautifier.Serializer();
                // Null or empty info strings are skipped before parsing. ToList keeps enumeration
                // inside the try, so communication failures raised during it are translated. JSON
                // parse errors are not among the mapped exceptions.
                return CommunicationFacade.GetProjectInfos(serverAddress)
                                          .Where(info => !string.IsNullOrEmpty(info))
                                          .Select(info => serializer.FromDataAsValueKeyFormat(JsonConvert.DeserializeObject(info)))
                                          .ToList();
            }
            catch (ServerUnreachableException e)
            {
                // Only server-level failures are mapped here, because the request targets the
                // server rather than a project.
                throw new ServerNotReachableException(e);
            }
            catch (ServerFaultException e)
            {
                throw new ServerProblemException(e);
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

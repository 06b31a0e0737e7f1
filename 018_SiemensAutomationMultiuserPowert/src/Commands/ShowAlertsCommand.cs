/*
 * Fetches the server's alerts and prints them with the injected Style. Validate checks only the
 * server argument. Operate builds a ServerAddress from its URI, asks the communication facade for
 * alerts and hands them to the printer, while GetAlertsFromServer translates communication
 * failures into the tool's exception types.
 */
using System;
using System.Collections.Generic;
using Siemens.Automation.Multiuser.Communication;
using Siemens.Automation.Multiuser.Powertools.Commands.Arguments;
using Siemens.Automation.Multiuser.Powertools.Exceptions;
using Siemens.Automation.Multiuser.Powertools.Resources;
using Siemens.Automation.Multiuser.Powertools.Utilities;
using Siemens.Automation.Multiuser.Powertools.Utilities.Printing.Style;
using ArgumentException = Siemens.Automation.Multiuser.Powertools.Exceptions.ArgumentException;

namespace Siemens.Automation.Multiuser.Powertools.Commands
{
    internal class ShowAlertsCommand : TemplateCommand
    {
        private readonly Style m_Style;

        public ShowAlertsCommand(ICommunicationFacade communicationFacade, ILogger logger, IServerArgument serverArgument, Style style)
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
            var alerts = GetAlertsFromServer(serverAddress);

            m_Style.Print(alerts);
        }

        private IEnumerable<Dictionary<string, string>> GetAlertsFromServer(ServerAddress serverAddress)
        {
            try
            {
                var alerts = CommunicationFacade.GetAlerts(serverAddress);
                // The facade result is cast to a string dictionary and wrapped in a one-element
                // array, so the printer receives a sequence holding a single row.
                return new[] {(Dictionary<string, string>) alerts};
            }
            catch (ServerUnreachableException e)
            {
                // Each listed communication failure is rethrown as the matching tool exception
                // with the original as inner. Exception types not caught here pass through
                // untranslated.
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

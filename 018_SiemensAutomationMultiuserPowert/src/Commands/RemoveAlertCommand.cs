/*
 * Removes a named alert on the multiuser server by acknowledging it, and logs whether the alert
 * existed. Validate checks only the server argument, so the alert name goes to the server as
 * given. Operate builds the server address and uses the boolean result of AcknowledgeAlert to
 * choose the log message. Communication, access and security-negotiation failures are rethrown as
 * Powertools exceptions.
 */
using Siemens.Automation.Multiuser.Communication;
using Siemens.Automation.Multiuser.Powertools.Commands.Arguments;
using Siemens.Automation.Multiuser.Powertools.Exceptions;
using Siemens.Automation.Multiuser.Powertools.Resources;
using Siemens.Automation.Multiuser.Powertools.Utilities;
using System;

namespace Siemens.Automation.Multiuser.Powertools.Commands
{
    internal class RemoveAlertCommand : TemplateCommand
    {
        #region Fields
        private readonly string m_Alert;
        #endregion Fields

        #region Constructors
        public RemoveAlertCommand(ICommunicationFacade communicationFacade,
                                    ILogger logger,
                                    IServerArgument serverArgument,
                                    string alert)
            : base(communicationFacade, logger, serverArgument)
        {
            m_Alert = alert;
        }
        #endregion Constructors

        #region Public Methods
        internal override void Validate()
        {
            ServerArgument.Validate();
        }

        #endregion

        #region Internal Methods

        internal override void Operate()
        {
            var server = new ServerAddress(new Uri(ServerArgument.ServerUri), null);
            // True from the server means the alert was found and acknowledged; false means no
            // alert had that name, which is logged as information, not raised as an error.
            if (RemoveAlert(server, m_Alert))
                Logger.Info("The alert " + m_Alert + " has been deleted.");
            else
                Logger.Info("There is no alert named " + m_Alert + ".");
        }
        #endregion

        #region Private Methods
        private bool RemoveAlert(ServerAddress serverAddress, string alert)
        {
            try
            {
                // Exceptions not listed below propagate unchanged.
                return CommunicationFacade.AcknowledgeAlert(alert, serverAddress);
            }
            catch (ServerUnreachableException exception)
            {
                throw new ServerNotReachableException(exception);
            }
            catch (ServerFaultException exception)
            {
                throw new ServerProblemException(exception);
            }
            catch (AccessDeniedException exception)
            {
                throw new ServerAccessDeniedException(exception);
            }
            catch (SecurityNegotiationFailedException exception)
            {
                // Security negotiation failure gets its own error code, so callers can tell it
                // apart from other server errors.
                throw new MultiuserServerException(InformMessages.SecurityNegotiationFailed, exception, 
                    ErrorCode.SecurityNegotiationFailed);
            }
            
        }
        #endregion Private Methods
    }
}

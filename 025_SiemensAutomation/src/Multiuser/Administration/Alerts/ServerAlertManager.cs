/*
 * Ties the base alert manager to one server. Reading alerts and acknowledging one both go through
 * the communication facade, addressed with this server's address. Any CommunicationFaultException
 * is rethrown as an administration exception, so callers of these overrides see only that type for
 * communication faults.
 */
using System;
using System.Collections.Generic;
using Ninject.Syntax;
using Siemens.Automation.Multiuser.Communication;

namespace Siemens.Automation.Multiuser.Administration.Alerts
{
    internal class ServerAlertManager : AlertManager
    {
        private readonly ICommunicationFacade m_CommunicationFacade;
        private readonly IServer m_Server;

        public ServerAlertManager(IResolutionRoot resolutionRoot, ICommunicationFacade communicationFacade, IServer server)
            : base(resolutionRoot)
        {
            // Null dependencies fail here at construction rather than at the first alert call.
            if (communicationFacade == null)
            {
                throw new ArgumentNullException("communicationFacade");
            }
            if (server == null)
            {
                throw new ArgumentNullException("server");
            }
            m_CommunicationFacade = communicationFacade;
            m_Server = server;
        }

        protected override IDictionary<string, string> GetAlerts()
        {
            try
            {
                // The server's address is read on every call rather than stored.
                return m_CommunicationFacade.GetAlerts(m_Server.Address);
            }
            catch (CommunicationFaultException ex)
            {
                throw ExceptionConverter.ToAdministrationException(ex);
            }
        }

        /// <summary>
        /// Only the alert string identifies what to acknowledge; the server address scopes the
        /// request, and the facade's boolean result is returned unchanged.
        /// </summary>
        protected override bool AcknowledgeAlert(string alert)
        {
            try
            {
                return m_CommunicationFacade.AcknowledgeAlert(alert, m_Server.Address);
            }
            catch (CommunicationFaultException ex)
            {
                // Exception types other than CommunicationFaultException are not caught and pass
                // through as they are.
                throw ExceptionConverter.ToAdministrationException(ex);
            }
        }
    }
}

/*
 * Ties the base alert manager to one project. Reading alerts and acknowledging one both go through
 * the communication facade, addressed with this project's address. Any CommunicationFaultException
 * is rethrown as an administration exception, so callers of these overrides see only that type for
 * communication faults.
 */
using System;
using System.Collections.Generic;
using Ninject.Syntax;
using Siemens.Automation.Multiuser.Communication;

namespace Siemens.Automation.Multiuser.Administration.Alerts
{
    internal class ProjectAlertManager : AlertManager
    {
        private readonly ICommunicationFacade m_CommunicationFacade;
        private readonly IProject m_Project;

        public ProjectAlertManager(IResolutionRoot resolutionRoot, ICommunicationFacade communicationFacade, IProject project)
            : base(resolutionRoot)
        {
            // Null dependencies fail here at construction rather than at the first alert call.
            if (communicationFacade == null)
            {
                throw new ArgumentNullException("communicationFacade");
            }
            if (project == null)
            {
                throw new ArgumentNullException("project");
            }
            m_CommunicationFacade = communicationFacade;
            m_Project = project;
        }

        protected override IDictionary<string, string> GetAlerts()
        {
            try
            {
                // The project's address is read on every call rather than stored.
                return m_CommunicationFacade.GetAlerts(m_Project.Address);
            }
            catch (CommunicationFaultException ex)
            {
                throw ExceptionConverter.ToAdministrationException(ex);
            }
        }

        /// <summary>
        /// Only the alert string identifies what to acknowledge; the project address scopes the
        /// request, and the facade's boolean result is returned unchanged.
        /// </summary>
        protected override bool AcknowledgeAlert(string alert)
        {
            try
            {
                return m_CommunicationFacade.AcknowledgeAlert(alert, m_Project.Address);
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

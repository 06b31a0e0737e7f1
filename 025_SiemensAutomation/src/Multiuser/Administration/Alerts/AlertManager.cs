using System;
using System.Collections.Generic;
using System.Linq;
using Ninject.Syntax;
using Siemens.Automation.Portal.Server.Administration;

namespace Siemens.Automation.Multiuser.Administration.Alerts
{
    /// <summary>
    /// Base of the server and project alert managers: the subclass reads the alerts (name to
    /// message) and acknowledges one by its name; each read of Alerts asks the server again.
    /// </summary>
    internal abstract class AlertManager : IAlertManager
    {
        protected AlertManager(IResolutionRoot resolutionRoot)
        {
            if (resolutionRoot == null)
            {
                throw new ArgumentNullException("resolutionRoot");
            }
            ResolutionRoot = resolutionRoot;
        }

        protected IResolutionRoot ResolutionRoot { get; }

        protected abstract IDictionary<string, string> GetAlerts();

        protected abstract bool AcknowledgeAlert(string alert);

        public IEnumerable<IAlert> Alerts
        {
            get { return GetAlerts().Select(alert => (IAlert)new Alert(alert.Key, alert.Value)).ToList(); }
        }

        public void AcknowledgeAlert(IAlert alert)
        {
            if (alert == null)
            {
                throw new ArgumentNullException("alert");
            }
            AcknowledgeAlert(alert.Name);
        }
    }
}

/*
 * Supplies the portal host's alert service by passing the given log to the base AlertService.
 */
using log4net;
using Siemens.Automation.Multiuser.Server.Common.Alerts;

namespace Siemens.Automation.Portal.Server.Host.Alerts
{
    internal class PortalAlertService : AlertService
    {
        public PortalAlertService(ILog log)
            : base(log)
       
        {
        }
    }
}

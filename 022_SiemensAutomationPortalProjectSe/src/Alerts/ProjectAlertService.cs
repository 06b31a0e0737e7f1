using log4net;
using Siemens.Automation.Multiuser.Server.Common.Alerts;
using Siemens.Automation.Portal.Project.Server;

namespace Siemens.Automation.Portal.Server.Host.Alerts
{
    /// <summary>
    /// The base alert service, keeping its alerts in the project's alerts folder.
    /// </summary>
    internal class ProjectAlertService : AlertService
    {
        public ProjectAlertService(ILog log, ProjectFolders folders)
            : base(log)
        {
            SetAlertsFolder(folders.GetAlertsFolder());
        }
    }
}

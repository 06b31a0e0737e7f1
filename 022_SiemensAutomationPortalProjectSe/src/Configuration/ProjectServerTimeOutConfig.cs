/*
 * Builds a ProjectTimeOutConfig from a TimeOutConfig, passing on only its workspace lock timeout.
 */
using Siemens.Automation.Multiuser.Communication.Common.Timeout;
using Siemens.Automation.Multiuser.Server.DataAccess;

namespace Siemens.Automation.Portal.Project.Server.Configuration;

internal class ProjectServerTimeOutConfig(TimeOutConfig timeOutConfig) : ProjectTimeOutConfig(timeOutConfig.WorkspaceLockTimeOut)
{
}

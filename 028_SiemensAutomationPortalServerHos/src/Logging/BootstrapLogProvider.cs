/*
 * Builds a log provider from the default repository folder, the names Bootstrap and bootstrap, and
 * the value true.
 */
using log4net;
using Siemens.Automation.Multiuser.Server.Common.Logging;
using Siemens.Automation.Portal.Server.Host.Configuration;

namespace Siemens.Automation.Portal.Server.Host.Logging
{
    internal class BootstrapLogProvider : LogProvider
    {
        public BootstrapLogProvider() : base(ServerFolders.GetDefaultRepositoryFolder(), "Bootstrap", true, "bootstrap") 
        {
        }
    }
}

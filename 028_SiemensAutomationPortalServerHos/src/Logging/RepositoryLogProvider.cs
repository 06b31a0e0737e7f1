/*
 * Builds a log provider from the configured repository path, the names Server and server, and the
 * debug-log setting.
 */
using log4net;
using Siemens.Automation.Multiuser.Server.Common.Logging;
using Siemens.Automation.Portal.Server.Host.Configuration;

namespace Siemens.Automation.Portal.Server.Host.Logging
{
    internal class RepositoryLogProvider : LogProvider
    {
        public RepositoryLogProvider(ServerSettings settings) : 
            base(settings.RepositoryPath, "Server", settings.EnableDebugLog, "server") 
        {
        }
    }
}

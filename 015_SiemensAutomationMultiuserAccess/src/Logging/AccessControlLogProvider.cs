using Siemens.Automation.Multiuser.AccessControl.Configuration;
using Siemens.Automation.Multiuser.Server.Common.Logging;

namespace Siemens.Automation.Multiuser.AccessControl.Logging
{
    /// <summary>
    /// The log of the access-control server: "logs/accesscontrol.log" below the repository
    /// folder, beside the repository server's log; debug output follows the debug option.
    /// </summary>
    internal class AccessControlLogProvider : LogProvider
    {
        public AccessControlLogProvider(AccessControlFolders folders, CommandLineOptions options)
            : base(folders.GetRepositoryFolder(), "AccessControl", options.EnableDebugLog, "accesscontrol")
        {
        }
    }
}

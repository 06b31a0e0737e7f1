using System;

namespace Siemens.Automation.Multiuser.Communication.Common
{
    /// <summary>
    /// The paths of the server endpoints below "scheme://host:port/". A host path is the base of
    /// a host; a contract path is relative to its host path. Clients build their addresses from
    /// the same paths.
    /// </summary>
    public static class PathProvider
    {
        public static string GetRepositoryHostPath() => "Repository";

        public static string GetRepositoryContractPath() => "ProjectRepository";

        public static string GetRepositorySecurityContractPath() => "Security";

        /// <summary>
        /// Each project has its own host below "Project/", named by the escaped project name, so
        /// several projects can share one port (http).
        /// </summary>
        public static string GetProjectHostPath(string projectName)
        {
            if (projectName == null)
            {
                throw new ArgumentNullException(nameof(projectName));
            }
            return "Project/" + Uri.EscapeDataString(projectName);
        }

        public static string GetProjectContractPath(int projectContractVersion) => "V" + projectContractVersion;

        public static string GetProjectSecurityContractPath() => "Security";

        public static string GetAccessControlHostPath() => "AccessControl";

        public static string GetAccessControlContractPath() => "AccessControlService";
    }
}

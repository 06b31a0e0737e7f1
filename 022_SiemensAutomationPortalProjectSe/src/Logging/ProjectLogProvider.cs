/*
 * Sends project-server logs to the project's root folder under the project name, enabling debug
 * output when the debug option is set.
 */
using Siemens.Automation.Multiuser.Server.Common.Logging;
using Siemens.Automation.Portal.Project.Server.Configuration;

namespace Siemens.Automation.Portal.Project.Server.Logging
{
    internal class ProjectLogProvider : LogProvider
    {
        public ProjectLogProvider(ProjectFolders folderStructure, Options options)
            : base(folderStructure.GetProjectRoot(), folderStructure.ProjectName, options.EnableDebugLog, "project")
        {
        }
    }
}

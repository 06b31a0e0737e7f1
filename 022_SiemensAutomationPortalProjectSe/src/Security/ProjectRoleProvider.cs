using log4net;
using Siemens.Automation.Multiuser.Server.Common.Security;

namespace Siemens.Automation.Portal.Project.Server.Security
{
    /// <summary>
    /// The roles of the project are the access rules on its project folder.
    /// </summary>
    internal sealed class ProjectRoleProvider : AclBasedRoleProvider
    {
        public ProjectRoleProvider(ProjectFolders folders, ILog log)
            : base(folders.GetProjectRoot(), log)
        {
        }
    }
}

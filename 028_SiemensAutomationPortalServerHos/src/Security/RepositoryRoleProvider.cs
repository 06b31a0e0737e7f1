/*
 * Applies role membership changes through the ACL-based base provider over the repository folder,
 * then stops every running project server.
 */
using log4net;
using Siemens.Automation.Multiuser.Server.Common.Security;
using Siemens.Automation.Portal.Server.Host.Configuration;
using Siemens.Automation.Portal.Server.Host.ProcessManagement;

namespace Siemens.Automation.Portal.Server.Host.Security
{
    internal sealed class RepositoryRoleProvider : AclBasedRoleProvider
    {
        public RepositoryRoleProvider(ServerFolders folders, ILog log, IProcessManager processManager)
            : base(folders.GetRepositoryFolder(), log)
        {
            m_ProcessManager = processManager;
        }

        public override void AddUsersToRoles(string[] userNames, string[] roleNames)
        {
            // The base change runs first. If it throws, StopAllProcesses is skipped and the
            // servers keep running.
            base.AddUsersToRoles(userNames, roleNames);
            m_ProcessManager.StopAllProcesses();
        }

        public override void RemoveUsersFromRoles(string[] userNames, string[] roleNames)
        {
            // Same order as AddUsersToRoles: servers are stopped only after the removal succeeds.
            base.RemoveUsersFromRoles(userNames, roleNames);
            m_ProcessManager.StopAllProcesses();
        }

        private readonly IProcessManager m_ProcessManager;
    }
}

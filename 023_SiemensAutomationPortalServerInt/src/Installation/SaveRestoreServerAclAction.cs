/*
 * Offers to restore permissions saved by an earlier installation of this version, and acts only
 * while the access-control feature set is disabled. The base AclAction receives a restore command
 * and a save command for the serverAcl_v<version> backup in the repository. Once the user agrees,
 * Install first saves the current permissions to install_tmp and then runs base.Install. If that
 * fails, it warns and reapplies the install_tmp copy. In both cases it then tries to delete
 * install_tmp.bak.
 */
namespace Siemens.Automation.Portal.Server.Interactive.Installation
{
    using System;
    using System.IO;
    using Multiuser.Communication.Common;
    using Multiuser.Server.Common;
    using Multiuser.Server.Common.Configuration;

    internal class SaveRestoreServerAclAction : AclAction
    {
        private static readonly string s_InstallationBackupFile = "serverAcl_v" + ProductInfo.Version;
        private const string s_InstallTmp = "install_tmp";

        private readonly IFeedback m_Feedback;
        private readonly string m_RepositoryPath;

        public SaveRestoreServerAclAction(IFeedback feedback, string repositoryPath) : base(feedback,GetRestoreCommand(s_InstallationBackupFile, repositoryPath), GetSaveCommand(s_InstallationBackupFile, repositoryPath))
        {
            m_Feedback = feedback;
            m_RepositoryPath = repositoryPath;
        }

        public override bool Install()
        {
            if (IsAccessControlFeatureSetEnabled())
            {
                return true;
            }

            // There is nothing to offer unless the versioned backup file exists in the repository.
            if (!File.Exists(Path.Combine(m_RepositoryPath, s_InstallationBackupFile + ".bak")))
            {
                return true;
            }

            if (!m_Feedback.Decision(Resources.Backed_up_permissions_from_a_previous_server_installation_were_found__Do_you_want_to_restore_these_permissions, defaultDecision:true))
            {
                return true;
            }

            // Saves the current permissions first so they can be reapplied if the restore fails. A
            // failed save ends the step with false.
            if (!Execute(GetSaveCommand(s_InstallTmp, m_RepositoryPath), 600000))
            {
                return false;
            }

            // A failed restore does not fail the install: the step warns, reapplies the temporary
            // save and still returns true.
            if (!base.Install())
            {
                m_Feedback.Warning(Resources.Permisssions_from_a_previous_server_installation_could_not_be_restored);
                Execute(GetRestoreCommand(s_InstallTmp, m_RepositoryPath), 600000);
            }

            try
            {
                // Failures to delete the temporary save are ignored.
                File.Delete(Path.Combine(m_RepositoryPath, s_InstallTmp + ".bak"));
            }
            catch (IOException ex)
            {
                ex.Ignore();
            }
            catch (UnauthorizedAccessException ex)
            {
                ex.Ignore();
            }         

            return true;
        }

        public override bool Uninstall()
        {
            if (IsAccessControlFeatureSetEnabled())
            {
                return true;
            }

            // base.Uninstall runs only when a repository path was given. Otherwise undoing the
            // step simply succeeds.
            if (!string.IsNullOrEmpty(m_RepositoryPath))
            {
                return base.Uninstall();
            }
            return true;
        }

        private static bool IsAccessControlFeatureSetEnabled()
        {
            return AccessControlFeatureSet.IsEnabled();
        }

    }
}

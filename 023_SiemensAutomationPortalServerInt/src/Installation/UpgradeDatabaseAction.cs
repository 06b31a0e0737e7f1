/*
 * Upgrades the repository database files and each project's database files in place, using
 * upgraders from an IDatabaseUpgraderFactory. Install skips everything when the path is not a
 * repository. Otherwise it upgrades the repository first and then the projects. An
 * AutoUpgradeFailedException from any file ends the run with an error and false. The step cannot
 * be undone: HasUninstall is false and Uninstall throws.
 */
namespace Siemens.Automation.Portal.Server.Interactive.Installation
{
    using System;
    using System.IO;
    using System.Linq;
    using Multiuser.Server.DataAccess;

    internal class UpgradeDatabaseAction : DatabaseAction, IInstallerAction
	{
		private readonly IFeedback m_Feedback;
        private readonly IDatabaseUpgraderFactory m_UpgraderFactory;

        public bool HasUninstall
        {
            get { return false; }
        }

		public UpgradeDatabaseAction(IFeedback feedback, IDatabaseUpgraderFactory upgraderFactory, string repositoryPath) : base(repositoryPath)
		{
		    if (feedback == null)
            {
		        throw new ArgumentNullException("feedback");
		    }
            if (upgraderFactory == null)
            {
                throw new ArgumentNullException("upgraderFactory");
            }

		    m_Feedback = feedback;
            m_UpgraderFactory = upgraderFactory;
		}

        public bool Install()
		{
			if (!IsRepository())
            {
				return true;
            }

		    // Progress gets one step per project plus one for the repository, so 3 projects give 4
		    // steps.
		    int projectCount = GetProjects().Count();

            using (var progress = m_Feedback.BeginProgress(Resources.Upgrading_databases, projectCount + 1))
            using (m_Feedback.BeginScope())
            {
                try
                {
                    UpgradeDatabases(progress);
                    m_Feedback.Success(Resources.Database_upgrade_completed);
                    return true;
                }
                catch (AutoUpgradeFailedException)
                {
                    m_Feedback.Error(Resources.Database_upgrade_failed);
                    return false;
                }
            }
		}

	    /// <summary>
	    /// Callers must check HasUninstall, which is false, before calling this method.
	    /// </summary>
	    public bool Uninstall()
	    {
	        throw new NotSupportedException();
	    }

	    private void UpgradeDatabases(IFeedbackProgress progress)
        {
            UpgradeRepositoryDatabase(progress);

            m_Feedback.Info(Resources.Upgrading_project_databases);

            UpgradeProjectDatabases(progress);
        }

        /// <summary>
        /// Every file in the repository database folder goes through a single upgrader. Unlike the
        /// project folders, this folder is not checked for existence first.
        /// </summary>
        private void UpgradeRepositoryDatabase(IFeedbackProgress progress)
        {
            progress.Step(Resources.Upgrading_repository_database);

            string repStoragePath = GetRepositoryDatabaseFolder();
            IDatabaseUpgrader upgrader = m_UpgraderFactory.GetRepositoryDatabaseUpgrader();
            foreach (string fileName in Directory.GetFiles(repStoragePath))
            {
                upgrader.Upgrade(fileName);
            }
        }

        /// <summary>
        /// Stops at the first failing project: it logs an error naming that project and rethrows so
        /// Install can report the failure.
        /// </summary>
        private void UpgradeProjectDatabases(IFeedbackProgress progress)
        {
            foreach (var projectName in GetProjects())
            {
                progress.Step(string.Format(Resources.Upgrading_database_for_project_0, projectName));

                try
                {
                    UpgradeProjectDatabase(projectName);
                }
                catch (AutoUpgradeFailedException)
                {
                    m_Feedback.Error(string.Format(Resources.Upgrade_of_database_for_for_project_0_failed, projectName));
                    throw;
                }
            }
        }

        /// <summary>
        /// A project without a database folder is skipped, but its progress step has already been
        /// counted.
        /// </summary>
        private void UpgradeProjectDatabase(string projectName)
        {
            string projectStoragePath = GetProjectDatabaseFolder(projectName);
            if (!Directory.Exists(projectStoragePath))
            {
                return;
            }

            IDatabaseUpgrader upgrader = m_UpgraderFactory.GetProjectDatabaseUpgrader();
            foreach (string fileName in Directory.GetFiles(projectStoragePath))
            {
                upgrader.Upgrade(fileName);
            }
        }
	}
}

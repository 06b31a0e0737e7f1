/*
 * Moves server access-control data into the access-control database, but only when the
 * access-control feature set is enabled. Install builds a Ninject kernel bound to the repository's
 * database folder and creates the database by resolving its data access. It then seeds default
 * data when no versioned ACL backup exists, or otherwise converts the newest backup into the
 * database. After a successful conversion, serverAcl*.bak files are renamed to .del, and Uninstall
 * renames them back. When the feature set is disabled, both directions do nothing and succeed.
 */
namespace Siemens.Automation.Portal.Server.Interactive.Installation
{
    using System;
    using System.IO;
    using System.Linq;
    using Multiuser.Communication.Common;
    using Multiuser.Communication.Common.PerformanceMonitoring;
    using Multiuser.Server.Common;
    using Multiuser.Server.Common.Configuration;
    using Multiuser.Server.DataAccess;
    using Host.Configuration;
    using Ninject;
    using Ninject.Parameters;

    internal class RestoreAclBackupFileToDatabaseAction : IInstallerAction
    {
        /// <summary>
        /// These are wildcard patterns for Directory.GetFiles. The two extension constants below
        /// are what SoftDeleteBackupFile and Uninstall swap between.
        /// </summary>
        private const String BackupFileName = "serverAcl*.bak";
        private const string DeletedBackupFileName = "serverAcl*.del";
        private const string BakFileExtenstion = ".bak";
        private const string SoftDeletedBakFileExtenstion = ".del";

        private readonly IFeedback m_Feedback;
        protected readonly string RepPath;
        protected readonly PerformanceProfile Profile;

        public bool HasUninstall
        {
            get { return true; }
        }

        public RestoreAclBackupFileToDatabaseAction(IFeedback feedback, string repositoryPath, PerformanceProfile perfProfile)
        {
            if (feedback == null)
            {
                throw new ArgumentNullException("feedback");
            }

            m_Feedback = feedback;
            RepPath = repositoryPath;
            Profile = perfProfile;
        }

        /// <summary>
        /// Returns false only when the conversion throws AutoUpgradeFailedException, and any other
        /// exception propagates. The progress is sized for two steps: creating the database and
        /// upgrading it.
        /// </summary>
        public bool Install()
        {
            if (!IsAccessControlFeatureSetEnabled())
            {
                return true;
            }

            using (var progress = m_Feedback.BeginProgress(Resources.Upgrading_access_control_database, 2))
            using (m_Feedback.BeginScope())
            {
                var kernel = InitializeModule();
                CreateAccessControlDatabase(progress, kernel);

                m_Feedback.Success(Resources.Accesscontrol_database_created);
                var aclFilePath = GetBackUpFileInformation();
                if (String.IsNullOrEmpty(aclFilePath))
                {
                    // The resolved AccessControlDataInitializer is discarded, so its construction
                    // is what fills the new database. No backup files are renamed on this path.
                    kernel.Load(new AccessControlDataInitializerModule());
                    kernel.Get<AccessControlDataInitializer>();
                    return true;
                }
                try
                {
                    UpgradeAccessControlDatabase(progress, kernel, aclFilePath);
                    m_Feedback.Success(Resources.Accesscontrol_database_upgrade_completed);
                    // Runs only after a successful conversion, so a failed conversion leaves the
                    // .bak files untouched.
                    SoftDeleteBackupFile();
                    return true;
                }
                catch (AutoUpgradeFailedException)
                {
                    m_Feedback.Error(Resources.Accesscontrol_database_upgrade_failed);
                    return false;
                }
            }
        }

        /// <summary>
        /// Reverses SoftDeleteBackupFile by renaming every serverAcl*.del file back to .bak. Unlike
        /// that method, it does not catch IO or access errors.
        /// </summary>
        public bool Uninstall()
        {
            if (!IsAccessControlFeatureSetEnabled())
            {
                return true;
            }

            string[] files = Directory.GetFiles(RepPath, DeletedBackupFileName);
            if (!files.Any())
            {
                return true;
            }
            foreach (var file in files)
            {
                // Only the extension is rewritten, so serverAcl_a.del becomes serverAcl_a.bak.
                string extensionToBeUsed = Path.GetExtension(file).Replace(SoftDeletedBakFileExtenstion, BakFileExtenstion);
                string newFilePath = Path.ChangeExtension(file, extensionToBeUsed);
                File.Move(file, newFilePath);
            }
            return true;
        }

        /// <summary>
        /// Passes the chosen backup path and the absolute database folder to the kernel's
        /// IAclToDatabaseConverter. Install catches an AutoUpgradeFailedException raised here.
        /// </summary>
        private void UpgradeAccessControlDatabase(IFeedbackProgress progress, StandardKernel kernel, string aclBackupFileInfo)
        {
            progress.Step(Resources.Upgrading_accesscontrol_database);
            var dbUpgrader = kernel.Get<IAclToDatabaseConverter>();
            dbUpgrader.UpgradeAccessControlDatabase(aclBackupFileInfo,Path.GetFullPath(ServerFolders.GetDbFolder(RepPath)));

        }

        /// <summary>
        /// This is the first progress step. Resolving IAccessControlDataAccess is its only action,
        /// so the database is created while that service is constructed.
        /// </summary>
        private void CreateAccessControlDatabase(IFeedbackProgress progress, StandardKernel kernel)
        {
            progress.Step(Resources.Creating_accesscontrol_db);            
            kernel.Get<IAccessControlDataAccess>();            
        }

        /// <summary>
        /// The order of these calls matters: TimeOutModule must be loaded and TimeOutConfig
        /// resolved before AccessControlDataAccessModule, which takes its lock timeout from that
        /// config. DbStorage is bound to the absolute database folder under the repository.
        /// </summary>
        private StandardKernel InitializeModule()
        {
            var kernel = new StandardKernel();
            kernel.Bind<DbStorage>().ToSelf()
               .WithConstructorArgument<string>(Path.GetFullPath(ServerFolders.GetDbFolder(RepPath)));

            kernel.Load(new Multiuser.Communication.Common.Timeout.TimeOutModule(Profile));
            var timeOutValue = kernel.Get<Multiuser.Communication.Common.Timeout.TimeOutConfig>();
            kernel.Load(new AccessControlDataAccessModule(timeOutValue.AccessControlLockTimeOut));
            kernel.Load(new DatabaseUpgradeModule());

            return kernel;
        }

        /// <summary>
        /// Renames each serverAcl*.bak file to .del instead of deleting it, so Uninstall can bring
        /// it back. IO and access errors are swallowed, so the upgrade still counts as successful
        /// even when some files keep their .bak name.
        /// </summary>
        private void SoftDeleteBackupFile()
        {
            try
            {
                var files = Directory.GetFiles(RepPath, BackupFileName);
                if (!files.Any())
                {
                    return;
                }
                foreach (var file in files)
                {
                    string extensionToBeUsed = Path.GetExtension(file).Replace(BakFileExtenstion, SoftDeletedBakFileExtenstion);
                    string newFilePath = Path.ChangeExtension(file, extensionToBeUsed);
                    File.Move(file, newFilePath);
                }

            }
            catch (IOException ex)
            {
                ex.Ignore();
            }
            catch (UnauthorizedAccessException ex)
            {
                ex.Ignore();
            }
        }

        /// <summary>
        /// Sorts the backups found by AclBakFileHelper by version (Item2), highest first, and
        /// returns the path (Item1) of the first one. When there is none it returns an empty
        /// string, which Install reads as no backup.
        /// </summary>
        private string GetBackUpFileInformation()
        {
            var aclFilePath = string.Empty;
            var versionedFilesInRepPath = AclBakFileHelper.GetAvailableAclBakFilesWithVersion(RepPath)
                                                          .OrderByDescending(t => t.Item2)
                                                          .ToArray();
            if (versionedFilesInRepPath.Any())
            {
                aclFilePath = versionedFilesInRepPath.First().Item1;
            }

            return aclFilePath;
        }

        private static bool IsAccessControlFeatureSetEnabled()
        {
            return AccessControlFeatureSet.IsEnabled();
        }
    }
}

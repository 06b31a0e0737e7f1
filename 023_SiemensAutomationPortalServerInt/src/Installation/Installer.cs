using System;
using System.Collections.Generic;
using System.Linq;
using Siemens.Automation.Multiuser.Communication.Common.Binding;
using Siemens.Automation.Multiuser.Communication.Common.PerformanceMonitoring;
using Siemens.Automation.Multiuser.Server.Common;
using Siemens.Automation.Multiuser.Server.DataAccess;
using Siemens.Automation.Portal.Server.Configuration;
using Siemens.Automation.Portal.Server.Host.Configuration;
using Siemens.Automation.Portal.Server.Interactive.Options;

namespace Siemens.Automation.Portal.Server.Interactive.Installation
{
    /// <summary>
    /// Installs and uninstalls the server as one list of steps. Install runs the steps in order:
    /// checks first (path, port), then the repository is locked while its configuration, databases
    /// and permissions are set up, and released before the service is registered, set up and
    /// started (the service takes the repository itself). When a step fails, the steps done so
    /// far are undone in reverse order. Uninstall undoes every step in reverse order, for the
    /// installation the configuration file names. Returns 0 on success and 1 on failure.
    /// </summary>
    internal class Installer
    {
        /// <summary>
        /// The service recovery: restart a minute after a failure; the failure count is reset
        /// after a day.
        /// </summary>
        private static readonly TimeSpan s_ResetFailureCountAfter = TimeSpan.FromDays(1);
        private static readonly TimeSpan s_RestartDelay = TimeSpan.FromMinutes(1);

        private readonly IFeedback m_Feedback;
        private readonly ConfigFile m_ConfigFile;
        private readonly ResourceLimits m_ResourceLimits;

        public Installer(IFeedback feedback, ConfigFile configFile, ResourceLimits resourceLimits)
        {
            m_Feedback = feedback;
            m_ConfigFile = configFile;
            m_ResourceLimits = resourceLimits;
        }

        public int Install(InstallExOptions opts)
        {
            var actions = CreateActions(opts.RepositoryPath, opts.ServerPortNumber, opts.Binding, opts.CertHash, opts.PerformanceProfile, opts, certHash => opts.CertHash = certHash);

            var done = new Stack<IInstallerAction>();
            foreach (var action in actions)
            {
                if (!action.Install())
                {
                    m_Feedback.Error(Resources.Installation_failed_Changes_are_rolled_back);
                    while (done.Count > 0)
                    {
                        done.Pop().Uninstall();
                    }
                    return 1;
                }

                if (action.HasUninstall)
                {
                    done.Push(action);
                }
            }

            m_Feedback.Success(Resources.Installation_completed);
            return 0;
        }

        public int Uninstall()
        {
            ServerSettings settings;
            if (!m_ConfigFile.TryRead(out settings))
            {
                m_Feedback.Error(Resources.The_config_file_is_invalid_and_could_not_be_loaded);
                return 1;
            }

            var actions = CreateActions(settings.RepositoryPath, settings.ServerPortNumber, settings.BindingType, null, settings.PerformanceProfile, null, certHash => { });

            var success = true;
            foreach (var action in actions.Where(a => a.HasUninstall).Reverse())
            {
                success &= action.Uninstall();
            }

            if (!success)
            {
                m_Feedback.Error(Resources.Uninstallation_failed);
                return 1;
            }

            m_Feedback.Success(Resources.Uninstallation_completed);
            return 0;
        }

        /// <summary>
        /// Binds the certificate of the given thumbprint (or one chosen or created) to the
        /// configured port in place of the current one; for a binding without certificate there
        /// is nothing to change.
        /// </summary>
        public int ChangeCertificate(string certHash)
        {
            ServerSettings settings;
            if (!m_ConfigFile.TryRead(out settings))
            {
                m_Feedback.Error(Resources.The_config_file_is_invalid_and_could_not_be_loaded);
                return 1;
            }

            var action = new CertificateMainAction(m_Feedback, settings.BindingType, settings.ServerPortNumber, certHash, hash => { });
            if (action.HasUninstall)
            {
                action.Uninstall();
            }

            return action.Install() ? 0 : 1;
        }

        private IInstallerAction[] CreateActions(string repositoryPath, int port, BindingType binding, string certHash, PerformanceProfile profile, InstallExOptions opts, Action<string> certHashChanged)
        {
            var repositoryLock = new InstallationRepositoryLock(repositoryPath);
            var serviceInstallHelper = new ServiceInstallHelper(m_Feedback);
            var perfmonInstallHelper = new PerfmonInstallHelper(m_Feedback);

            return new IInstallerAction[]
            {
                new ValidatePathAction(m_Feedback, repositoryPath),
                new CheckPortAvailabilityAction(m_Feedback, port, binding, m_ResourceLimits),
                new AcquireRepositoryLockAction(m_Feedback, repositoryLock),
                new WriteConfigAction(m_Feedback, opts, m_ConfigFile),
                new UpgradeDatabaseAction(m_Feedback, new DatabaseUpgraderFactory(), repositoryPath),
                new RestoreAclBackupFileToDatabaseAction(m_Feedback, repositoryPath, profile),
                new SaveRestoreServerAclAction(m_Feedback, repositoryPath),
                new ReleaseRepositoryLockAction(m_Feedback, repositoryLock),
                new Step(() => serviceInstallHelper.Install() == 0, () => serviceInstallHelper.Uninstall() == 0),
                new AssignPerServiceSidAction(m_Feedback),
                new SetServiceRecoveryAction(m_Feedback, ProductInfo.ServiceName, s_ResetFailureCountAfter, s_RestartDelay),
                // The server runs without its counters (it warns that they are not installed), so
                // a failure here is reported by the helper and does not fail the installation.
                new Step(() => { perfmonInstallHelper.Register(); return true; }, () => { perfmonInstallHelper.UnRegister(); return true; }),
                new CertificateMainAction(m_Feedback, binding, port, certHash, certHashChanged),
                new StartServiceAction(m_Feedback, binding, port)
            };
        }

        /// <summary>
        /// A step done by one of the helpers (service registration, performance counters).
        /// </summary>
        private sealed class Step : IInstallerAction
        {
            private readonly Func<bool> m_Install;
            private readonly Func<bool> m_Uninstall;

            public Step(Func<bool> install, Func<bool> uninstall)
            {
                m_Install = install;
                m_Uninstall = uninstall;
            }

            public bool Install() => m_Install();

            public bool Uninstall() => m_Uninstall();

            public bool HasUninstall => true;
        }
    }
}

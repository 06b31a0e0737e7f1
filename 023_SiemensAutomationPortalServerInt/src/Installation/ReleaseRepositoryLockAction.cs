/*
 * Does the reverse of AcquireRepositoryLockAction on the shared InstallationRepositoryLock.
 * Install releases the lock, and Uninstall takes it back. When another server instance holds the
 * folder, Uninstall reports this through feedback and returns false.
 */
namespace Siemens.Automation.Portal.Server.Interactive.Installation
{
    using System;

    internal class ReleaseRepositoryLockAction : IInstallerAction
	{
		private readonly IFeedback m_Feedback;
		private readonly InstallationRepositoryLock m_RepositoryLock;

        public ReleaseRepositoryLockAction(IFeedback feedback, InstallationRepositoryLock repositoryLock)
        {
            if (feedback == null)
            {
                throw new ArgumentNullException("feedback");
            }
            if (repositoryLock == null)
            {
                throw new ArgumentNullException("repositoryLock");
            }

            m_Feedback = feedback;
            m_RepositoryLock = repositoryLock;
        }

        public bool HasUninstall
        {
            get { return true; }
        }

        /// <summary>
        /// Releasing is a no-op when nothing is held, so Install always succeeds.
        /// </summary>
        public bool Install()
        {
            m_RepositoryLock.Release();
            return true;
        }

        public bool Uninstall()
        {
            return m_RepositoryLock.Acquire(m_Feedback);
        }
    }
}

/*
 * Wraps an InstallationRepositoryLock as an installer step. Install takes the lock and passes the
 * lock's success result through, and Uninstall gives the lock back. Because it shares the lock
 * object with ReleaseRepositoryLockAction, the two steps together can hold or drop the repository
 * lock at chosen points of a sequence and undo that on rollback.
 */
namespace Siemens.Automation.Portal.Server.Interactive.Installation
{
    using System;
    using Multiuser.Server.Common.Lifetime;

    internal class AcquireRepositoryLockAction : IInstallerAction
	{
		private readonly IFeedback m_Feedback;
		private readonly InstallationRepositoryLock m_RepositoryLock;

        public bool HasUninstall 
        { 
            get { return true; }
        }

		public AcquireRepositoryLockAction(IFeedback feedback, InstallationRepositoryLock repositoryLock)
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

		public bool Install()
		{
		    return m_RepositoryLock.Acquire(m_Feedback);
		}

		/// <summary>
		/// Release does nothing when no lock is held, so undoing this step always reports success.
		/// </summary>
		public bool Uninstall()
		{
		    m_RepositoryLock.Release();
		    return true;
		}
	}
}

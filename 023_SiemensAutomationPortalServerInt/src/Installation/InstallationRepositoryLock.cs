/*
 * Holds at most one FolderLock on the repository folder. Acquire is idempotent: if a lock is
 * already held it returns true at once. Otherwise it takes a FolderLock and turns a
 * MultipleInstancesException into an error message and false. Release disposes the held lock and
 * clears the field, and it does nothing when no lock is held, so repeated calls are harmless.
 */
namespace Siemens.Automation.Portal.Server.Interactive.Installation
{
    using Multiuser.Server.Common.Lifetime;

    internal class InstallationRepositoryLock
	{
		private readonly string m_RepositoryPath;
		private FolderLock m_FolderLock;

		public InstallationRepositoryLock(string repositoryPath)
		{
		    m_RepositoryPath = repositoryPath;
		}

        public bool Acquire(IFeedback feedback)
        {
            if (m_FolderLock != null)
            {
                return true;
            }

            try
            {
                m_FolderLock = FolderLock.Acquire(m_RepositoryPath);
            }
            catch (MultipleInstancesException)
            {
                m_FolderLock = null;
                feedback.Error(Resources.Failed_to_acquire_repository_lock_Make_sure_there_are_no_other_running_server_instances_using_this_repository);
                return false;
            }

            return true;
        }

        public void Release()
        {
            if (m_FolderLock == null)
            {
                return;
            }

            m_FolderLock.Dispose();
            m_FolderLock = null;
        }
	}
}

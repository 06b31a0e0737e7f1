namespace Siemens.Automation.Portal.Project.Server.Locking
{
    /// <summary>
    /// Keeps the lock table and the lock journal small.
    /// </summary>
    internal interface ILockJournalCleanupStrategy
    {
        void RemoveOutdatedLockInfo();

        /// <summary>
        /// Rewrites the journal from the lock table when it is worth it; true if it did.
        /// </summary>
        bool FlattenIfNeeded(long journalItemCount, long repositoryItemCount);
    }
}

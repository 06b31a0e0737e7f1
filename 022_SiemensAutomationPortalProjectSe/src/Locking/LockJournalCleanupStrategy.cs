/*
 * Keeps the lock repository and its persisted journal small. It drops lock entries that no
 * workspace holds and whose revision is older than the oldest revision still maintained. When the
 * journal has grown much larger than the live repository, it rewrites the journal from the
 * repository's current contents. Both steps read the same ILockRepository, so flattening after
 * cleanup writes only the surviving entries.
 */
using System.Collections.Generic;
using System.Linq;
using Siemens.Automation.Multiuser.Server.DataAccess;

namespace Siemens.Automation.Portal.Project.Server.Locking
{
    class LockJournalCleanupStrategy : ILockJournalCleanupStrategy
    {
        /// <summary>
        /// The journal must hold at least this many times as many records as the repository before
        /// it is flattened.
        /// </summary>
        const int SizeDifferenceFactor = 2;
        /// <summary>
        /// Journals with fewer records than this are never flattened, however large the ratio.
        /// </summary>
        const long MinimumLockJournalSizeForFlattening = 100000;

        readonly ILockRepository m_LockRepository;
        readonly ILockJournalDataProvider m_LockDataProvider;
        readonly IRevisionMaintenance m_RevisionMaintenance;

        public LockJournalCleanupStrategy(ILockRepository lockRepository, ILockJournalDataProvider lockDataProvider, IRevisionMaintenance revisionMaintenance)
        {
            m_LockRepository = lockRepository;
            m_LockDataProvider = lockDataProvider;
            m_RevisionMaintenance = revisionMaintenance;
        }

        /// <summary>
        /// Only an entry with an empty workspace id set and a revision strictly below the minimum
        /// is removed, so an entry exactly at the minimum revision stays.
        /// </summary>
        public void RemoveOutdatedLockInfo()
        {
            // Removals are collected first and applied after the loop, because GetAllGuids
            // enumerates the live dictionary lazily and removing inside the loop would invalidate
            // that enumeration.
            var outdatedGuids = new List<System.Guid>();

            int minRevisionToMaintain = m_RevisionMaintenance.GetMinRevisionToMaintain();

            foreach (System.Guid guid in m_LockRepository.GetAllGuids())
            {
                LockValue info;
                if (m_LockRepository.TryGetInfo(guid, out info))
                {
                    if (info.GetIds().Any() != true)
                    {
                        // Lock value shall not be not sent to project manager
                        // as there no workspaces in possession of the object
                        if (info.Revision < minRevisionToMaintain)
                        {
                            // Object is obsolete
                            // Revision of a workspace with minimum revision is higher than revision of the object
                            outdatedGuids.Add(guid);
                        }
                    }
                }
            }

            foreach (System.Guid guid in outdatedGuids)
            {
                m_LockRepository.Remove(guid);
            }
        }

        /// <summary>
        /// Example: 250000 journal records and 100000 repository items give 200000, which is not
        /// above 250000, so the journal is flattened; with 150000 journal records it is not,
        /// because 200000 is above 150000.
        /// </summary>
        public bool FlattenIfNeeded(long journalItemCount, long repositoryItemCount)
        {
            if (journalItemCount < MinimumLockJournalSizeForFlattening)
                return false;

            if (repositoryItemCount * SizeDifferenceFactor > journalItemCount)
                return false;

            m_LockDataProvider.Flatten(GetAllLockJournalData());

            return true;
        }

        /// <summary>
        /// Builds records lazily, so Flatten reads the repository as it iterates, and the
        /// repository must not change until Flatten has finished.
        /// </summary>
        IEnumerable<LockJournalRecordV14> GetAllLockJournalData()
        {
            foreach (System.Guid guid in m_LockRepository.GetAllGuids())
            {
                LockValue lockedValue;
                if (m_LockRepository.TryGetInfo(guid, out lockedValue))
                {
                    yield return new LockJournalRecordV14
                                     {
                                         ObjectId = guid,
                                         Revision = lockedValue.Revision,
                                         WorkspaceIds = lockedValue.GetIds().ToArray()
                                     };
                }
            }
        }
    }
}

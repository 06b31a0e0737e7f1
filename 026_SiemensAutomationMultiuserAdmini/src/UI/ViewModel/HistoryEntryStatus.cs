namespace Siemens.Automation.Multiuser.Administration.UI.ViewModel
{
    /// <summary>
    /// Specifies the retain state of the revision.
    /// </summary>
    public enum HistoryEntryStatus
    {
        /// <summary>
        /// There is no data for this revision anymore.
        /// </summary>
        Unavailable,

        /// <summary>
        /// There is data available for this revision that is not retained. Rolling back is possible, but not recommended. Retaining is advised.
        /// </summary>
        AvailableNoRetain,

        /// <summary>
        /// There is data available for this revision that is retained but the revision is not marked as retained in its history. This is probably a bug.
        /// </summary>
        Available,

        /// <summary>
        /// There is data available for this revision that is retained and the revision is marked as retained in its history. Rolling back is possible and recommended.
        /// </summary>
        Retained,

        /// <summary>
        /// There is retained data for this revision, and rolling back to it is possible (a name the views know; the view models give Retained).
        /// </summary>
        RetainedAndRestorable,

        /// <summary>
        /// There is retained data for this revision, but rolling back to it is not possible (a name the views know; the view models do not give it).
        /// </summary>
        RetainedAndNotRestorable
    }
}

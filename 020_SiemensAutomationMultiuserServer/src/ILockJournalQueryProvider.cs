/*
 * Builds the lock-journal Query objects and maps LockJournalColumn values to column names.
 */
namespace Siemens.Automation.Multiuser.Server.DataAccess
{
    internal interface ILockJournalQueryProvider
    {
        Query CreateLockJournalQuery(byte[] objectId, int revisionNumber, byte[] workspaceIds);
        Query CreateLockJournalTableQuery();
        Query GetAllQuery();
        /// <summary>
        /// Pairs with ILockJournalDataAccess.GetFrom, which adds a row count to this start
        /// position.
        /// </summary>
        Query GetFromQuery(long position);
        Query GetNewerThanQuery(int revision);
        Query DeleteTableQuery();

        string GetColumnName(LockJournalColumn column);
    }

    internal enum LockJournalColumn
    {
        Position = 0,
        ObjectId = 1,
        Revision = 2,
        WorkspaceIds = 3,
    }
}

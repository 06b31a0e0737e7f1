/*
 * Brings the history database to version 10 by creating the RevisionNotes table, whose Revision
 * column references History(Revision) so each note can point at a history entry.
 */
namespace Siemens.Automation.Multiuser.Server.DataAccess.Version.UpgradeSteps
{
    internal class HistoryDatabaseUpgradeStepV10 : HistoryDatabaseUpgradeStep
    {
        public override int ResultingVersion => 10;

        public override void Execute(IQueryExecutor queryExecutor)
        {
            queryExecutor.ExecuteNonQuery("CREATE TABLE RevisionNotes (NoteId INTEGER NOT NULL PRIMARY KEY, Revision INTEGER, CreatedBy TEXT NOT NULL, CreationDate TEXT NOT NULL, Text TEXT NOT NULL, FOREIGN KEY (Revision) REFERENCES History(Revision));");
        }
    }
}

/*
 * Brings the history database to version 7 by adding a nullable Guids BLOB column to the History
 * table.
 */
namespace Siemens.Automation.Multiuser.Server.DataAccess.Version.UpgradeSteps
{
    internal class HistoryDatabaseUpgradeStepV7 : HistoryDatabaseUpgradeStep
    {
        public override int ResultingVersion => 7;

        public override void Execute(IQueryExecutor queryExecutor)
        {
            queryExecutor.ExecuteNonQuery("ALTER TABLE History ADD COLUMN Guids BLOB;");
        }
    }
}

namespace Siemens.Automation.Multiuser.Server.DataAccess.Version.UpgradeSteps
{
    /// <summary>
    /// Adds the lock owner column to the workspace table.
    /// </summary>
    internal class WorkspaceDatabaseUpgradeStepV13 : WorkspaceDatabaseUpgradeStep
    {
        public override int ResultingVersion => 13;

        public override void Execute(IQueryExecutor queryExecutor)
        {
            // Existing rows are set to 0 explicitly, because adding the column leaves them NULL.
            queryExecutor.ExecuteNonQuery(
                "ALTER TABLE Workspace ADD COLUMN IsLockOwner int;" +
                "UPDATE Workspace SET IsLockOwner = 0");
        }
    }
}

namespace Siemens.Automation.Multiuser.Server.DataAccess.Version.UpgradeSteps
{
    /// <summary>
    /// Adds the previous revision column to the workspace table.
    /// </summary>
    internal class WorkspaceDatabaseUpgradeStepV6 : WorkspaceDatabaseUpgradeStep
    {
        public override int ResultingVersion => 6;

        public override void Execute(IQueryExecutor queryExecutor)
        {
            // Existing rows start with PreviousRevision equal to their current Revision.
            queryExecutor.ExecuteNonQuery("ALTER TABLE Workspace ADD COLUMN PreviousRevision INTEGER; UPDATE Workspace SET PreviousRevision = Revision;");
        }
    }
}

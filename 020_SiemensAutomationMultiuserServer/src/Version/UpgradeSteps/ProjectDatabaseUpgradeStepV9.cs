/*
 * Raises the project database to version 9 with an empty Execute; no statement runs.
 */
namespace Siemens.Automation.Multiuser.Server.DataAccess.Version.UpgradeSteps
{
    internal class ProjectDatabaseUpgradeStepV9 : ProjectDatabaseUpgradeStep
    {
        public override int ResultingVersion => 9;

        public override void Execute(IQueryExecutor queryExecutor)
        {
        }
    }
}

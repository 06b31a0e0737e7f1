/*
 * Raises the project database to version 10 with an empty Execute, so no statement runs.
 */
namespace Siemens.Automation.Multiuser.Server.DataAccess.Version.UpgradeSteps
{
    internal class ProjectDatabaseUpgradeStepV10 : ProjectDatabaseUpgradeStep
    {
        public override int ResultingVersion => 10;

        public override void Execute(IQueryExecutor queryExecutor)
        {

        }
    }
}

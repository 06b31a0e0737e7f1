/*
 * Raises the access-control database to version 10 without running any statement, since Execute is
 * empty.
 */
namespace Siemens.Automation.Multiuser.Server.DataAccess.Version.UpgradeSteps
{
 

    internal class AccessControlDatabaseUpgradeStepV10 : AccessControlDatabaseUpgradeStep
    {
        public override int ResultingVersion => 10;
        public override void Execute(IQueryExecutor queryExecutor)
        {

        }
    }
}

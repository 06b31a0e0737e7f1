/*
 * Adds ProjectContractVersion with default 0, then sets it to 14 in every existing Projects row;
 * only rows inserted later without the value fall back to 0.
 */
namespace Siemens.Automation.Multiuser.Server.DataAccess.Version.UpgradeSteps
{
    /// <summary>
    /// 1500 Serverversion
    /// </summary>
    internal class ProjectDatabaseUpgradeStepV8 : ProjectDatabaseUpgradeStep
    {
        public override int ResultingVersion => 8;

        public override void Execute(IQueryExecutor queryExecutor)
        {
            queryExecutor.ExecuteNonQuery("ALTER TABLE Projects ADD COLUMN ProjectContractVersion INTEGER DEFAULT 0; UPDATE Projects SET ProjectContractVersion = 14; ");
        }
    }
}

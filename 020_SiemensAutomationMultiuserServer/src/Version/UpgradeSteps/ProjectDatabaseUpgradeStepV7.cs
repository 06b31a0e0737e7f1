/*
 * Moves Projects rows in state 4 to state 3, then rows in state 8 to 4; reversing the two
 * statements would turn former 8s into 3s as well.
 */
namespace Siemens.Automation.Multiuser.Server.DataAccess.Version.UpgradeSteps
{
    /// <summary>
    /// Renumbers the project states.
    /// </summary>
    internal class ProjectDatabaseUpgradeStepV7 : ProjectDatabaseUpgradeStep
    {
        public override int ResultingVersion => 7;
        public override void Execute(IQueryExecutor queryExecutor)
        { 
            queryExecutor.ExecuteNonQuery("UPDATE Projects SET State = 3 WHERE State = 4; UPDATE Projects SET State = 4 WHERE State = 8; ");

        }
    }
}

/*
 * Fixes group "Project" and file "history.db" for every history upgrade step, leaving each
 * subclass to give its version number and statements.
 */
namespace Siemens.Automation.Multiuser.Server.DataAccess.Version.UpgradeSteps
{
    /// <summary>
    /// Wraps an upgrade step.
    /// </summary>
    internal abstract class HistoryDatabaseUpgradeStep : IDatabaseUpgradeStep
    {
        public abstract int ResultingVersion { get; }
        public string GroupName => "Project";
        public string DatabaseName => "history.db";
        
        public abstract void Execute(IQueryExecutor queryExecutor);
    }
}

/*
 * Fixes group "Project" and file "workspace.db" for every workspace upgrade step, so subclasses
 * only give a version and their statements.
 */
namespace Siemens.Automation.Multiuser.Server.DataAccess.Version.UpgradeSteps
{
    /// <summary>
    /// Wraps an upgrade step.
    /// </summary>
    internal abstract class WorkspaceDatabaseUpgradeStep : IDatabaseUpgradeStep
    {
        public abstract int ResultingVersion { get; }
        public string GroupName => "Project";
        public string DatabaseName => "workspace.db";
        
        public abstract void Execute(IQueryExecutor queryExecutor);
    }
}

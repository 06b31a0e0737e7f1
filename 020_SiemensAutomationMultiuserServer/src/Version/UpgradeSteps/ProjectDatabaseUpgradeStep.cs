/*
 * Fixes file "projects.db" and group "Portal" for every project upgrade step; each subclass gives
 * only its resulting version and the statements Execute runs.
 */
using Siemens.Automation.Multiuser.Server.Common.Utilities;

namespace Siemens.Automation.Multiuser.Server.DataAccess.Version.UpgradeSteps
{
    /// <summary>
    /// Wraps an upgrade step.
    /// </summary>
    internal abstract class ProjectDatabaseUpgradeStep : IDatabaseUpgradeStep
    {
        public abstract int ResultingVersion { get; }
        public string DatabaseName => "projects.db";
        public string GroupName => "Portal"; 
        public abstract void Execute(IQueryExecutor queryExecutor);
    }
}

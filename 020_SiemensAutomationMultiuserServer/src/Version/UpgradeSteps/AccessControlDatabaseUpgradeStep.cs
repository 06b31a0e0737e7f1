/*
 * Supplies the shared identity of the access-control upgrade steps: each subclass keeps group
 * "AccessControl" and file "AccessControl.db" and only supplies its resulting version and the
 * statements it runs.
 */
using Siemens.Automation.Multiuser.Server.Common.Utilities;

namespace Siemens.Automation.Multiuser.Server.DataAccess.Version.UpgradeSteps
{
    /// <summary>
    /// Wraps an upgrade step.
    /// </summary>
    internal abstract class AccessControlDatabaseUpgradeStep : IDatabaseUpgradeStep
    {
        public abstract int ResultingVersion { get; }
        public string GroupName => "AccessControl";
        public string DatabaseName => "AccessControl.db";
        
        public abstract void Execute(IQueryExecutor queryExecutor);
    }
}

/*
 * One versioned migration: Execute runs it through an IQueryExecutor, bringing a named database in
 * a group to ResultingVersion.
 */
namespace Siemens.Automation.Multiuser.Server.DataAccess
{
    internal interface IDatabaseUpgradeStep
    {
        int ResultingVersion { get; }
        string GroupName { get; } 
        string DatabaseName{ get; }
        void Execute(IQueryExecutor queryExecutor);
    }
}

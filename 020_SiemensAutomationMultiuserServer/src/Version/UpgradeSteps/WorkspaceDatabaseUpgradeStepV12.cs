/*
 * Brings the workspace database to version 12 by adding a CustomDataTicket BLOB column and filling
 * it through the @CustomDataTicket parameter; Guid.NewGuid runs once, so every existing row
 * receives the same ticket value.
 */
using System;

namespace Siemens.Automation.Multiuser.Server.DataAccess.Version.UpgradeSteps
{
    /// <summary>
    /// Adds the custom data ticket column to the workspace table.
    /// </summary>
    internal class WorkspaceDatabaseUpgradeStepV12 : WorkspaceDatabaseUpgradeStep
    {
        public override int ResultingVersion => 12;

        public override void Execute(IQueryExecutor queryExecutor)
        {
            queryExecutor.ExecuteNonQuery(
                "ALTER TABLE Workspace ADD COLUMN CustomDataTicket BLOB;" +
                "UPDATE Workspace SET CustomDataTicket = @CustomDataTicket", new QueryParameter("CustomDataTicket", Guid.NewGuid()));
        }
    }
}

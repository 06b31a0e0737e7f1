/*
 * Holds the upgrader contract, whose Upgrade takes a database path and returns an int. A factory
 * hands out separate upgraders for repository and project databases. Constant group names for
 * upgrade steps complete the file.
 */
using log4net;

namespace Siemens.Automation.Multiuser.Server.DataAccess
{
    public interface IDatabaseUpgrader
    {
        int Upgrade(string dbPath);
    }

    public interface IDatabaseUpgraderFactory
    {
        IDatabaseUpgrader GetRepositoryDatabaseUpgrader();
        IDatabaseUpgrader GetProjectDatabaseUpgrader();
    }

    internal static class UpgradeGroupName
    {
        public const string Portal = "Portal";
        public const string Project = "Project";
        public const string AccessControl = "AccessControl";
    }
}

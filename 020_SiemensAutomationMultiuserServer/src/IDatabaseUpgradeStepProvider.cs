/*
 * Supplies upgrade steps per database from a current version; the int? lets GetLatestVersion
 * report no known version.
 */
namespace Siemens.Automation.Multiuser.Server.DataAccess
{
    internal interface IDatabaseUpgradeStepProvider
    {
        int? GetLatestVersion(string databaseName);
        IDatabaseUpgradeStep[] GetUpgradeSteps(string databaseName, int currentVersion);
    }
}

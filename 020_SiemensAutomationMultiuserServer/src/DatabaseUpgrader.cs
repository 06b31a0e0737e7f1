/*
 * Brings one SQLite database file up to the newest schema version known for its file name. Upgrade
 * opens the file in a transaction, reads the stored version, lets DoUpgrade run the needed steps
 * on that same transaction, stores the result and commits; nothing is committed if anything throws
 * first. DoUpgrade compares the stored version with the latest one from the step provider and
 * either leaves it, runs steps in ascending order, or rejects a database newer than any known
 * step.
 */
using System.Data.SQLite;
using System.IO;

using log4net;
using Ninject;

namespace Siemens.Automation.Multiuser.Server.DataAccess
{
    internal class DatabaseUpgrader : IDatabaseUpgrader
    {
        private readonly IDatabaseUpgradeStepProvider m_UpgradeStepProvider;

        /// <summary>
        /// Ninject fills this only when a binding exists, so each use goes through a null check.
        /// </summary>
        [Inject, Optional]
        public ILog Log { get; set; }

        public DatabaseUpgrader(IDatabaseUpgradeStepProvider upgradeStepProvider)
        {
            m_UpgradeStepProvider = upgradeStepProvider;
        }

        public int Upgrade(string dbPath)
        {
            using (var transactionalQueryExecutor = QueryExecutor.ForDatabaseFile(dbPath).BeginTransaction())
            {
                VersionProvider versionProvider = new VersionProvider(transactionalQueryExecutor);
                try
                {
                    int currentVersion = versionProvider.GetDatabaseVersion();
                    int upgradedVersion = DoUpgrade(transactionalQueryExecutor, dbPath, currentVersion);
                    // The version is written even when it did not change, and before the commit so
                    // steps and version land together.
                    versionProvider.SetDatabaseVersion(upgradedVersion);
                    transactionalQueryExecutor.Commit();

                    return upgradedVersion;
                }
                catch (VersionProviderException e)
                {
                    throw new AutoUpgradeFailedException(e);
                }
                catch (SQLiteException e)
                {
                    throw new AutoUpgradeFailedException(e);
                }
            }
        }

        private int DoUpgrade(TransactionalQueryExecutor transactionalQueryExecutor, string dbPath, int currentVersion)
        {
            // Steps are keyed by file name only, so the same name in any folder gets the same
            // steps.
            var dbName = Path.GetFileName(dbPath);
            var latestVersion = m_UpgradeStepProvider.GetLatestVersion(dbName);

            if (!latestVersion.HasValue)
            {
                Log?.InfoFormat("No upgrade steps availble for database file [{0}], current version {1} is latest version", dbName, currentVersion);
                return currentVersion;
            }

            // Example: stored 5, latest 8 and steps producing 6, 7 and 8 run in that order, and 8
            // is returned and stored.
            if (currentVersion < latestVersion.Value)
            {
                Log?.InfoFormat("Upgrading database file [{0}] from version {1} to {2}", dbName, currentVersion, latestVersion);
                
                var upgradeSteps = m_UpgradeStepProvider.GetUpgradeSteps(dbName, currentVersion);
                try
                {
                    var precedingVersion = currentVersion;
                    foreach (var step in upgradeSteps)
                    {
                        Log?.DebugFormat("Upgrading from version {0} to {1} using {2}", precedingVersion, step.ResultingVersion, step.GetType().Name);
                        step.Execute(transactionalQueryExecutor);
                        precedingVersion = step.ResultingVersion;
                    }
                }
                catch (SQLiteException e)
                {
                    Log?.Error("Upgrade of database " + dbName + " failed", e);
                    throw new AutoUpgradeFailedException("Server upgrade operation failed...", e);
                }
            }
            else if (currentVersion > latestVersion.Value)
            {
                Log?.Error($"Database {dbName} is not compatible. Current version: {currentVersion}, latest supported version: {latestVersion.Value}");
                // A stored version above the latest known one stops the upgrade; Upgrade does not
                // wrap this exception, so callers see it directly and nothing is committed.
                throw new InCompatibleDatabaseVersionException(currentVersion, latestVersion.Value,
                    "Database version is incompatible with MU Server. Very probably, you are using a newer repository than MU Servers repository");
            }

            return latestVersion.Value;
        }
    }
}

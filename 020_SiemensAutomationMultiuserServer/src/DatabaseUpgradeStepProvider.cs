/*
 * Selects upgrade steps for a database file out of a fixed set handed in at construction. The
 * latest version is found through the group of the first step registered for that database name,
 * while the steps to run are filtered by database name and ordered by the version they produce.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Siemens.Automation.Multiuser.Server.DataAccess
{
    internal class DatabaseUpgradeStepProvider : IDatabaseUpgradeStepProvider
    {
        private readonly IDatabaseUpgradeStep[] m_Steps;

        public IReadOnlyList<IDatabaseUpgradeStep> AllSteps
        {
            get
            {
                return m_Steps;
            }
        }

        public DatabaseUpgradeStepProvider(IEnumerable<IDatabaseUpgradeStep> steps)
        {
            if(steps == null)
            {
                throw new ArgumentNullException("steps");
            }

            // Copied into an array once, so later changes to the source sequence do not affect
            // lookups.
            m_Steps = steps.ToArray();
        }

        public int? GetLatestVersion(string databaseName)
        {
            var group = GetGroup(databaseName);
            // No step names this database, so there is no known latest version and the caller
            // keeps the stored one.
            if(group == null)
            {
                return null;
            }

            return m_Steps
                        .Where(s => s.GroupName.Equals(group))
                        .OrderByDescending(step => step.ResultingVersion)
                        .FirstOrDefault()?
                        .ResultingVersion;
        }

        public IDatabaseUpgradeStep[] GetUpgradeSteps(string databaseName, int currentVersion)
        {
            // Example: steps for this name producing 6, 7 and 8 with currentVersion 6 give step 7,
            // then step 8.
            return GetUpgradeSteps(databaseName)
                        .Where(step => step.ResultingVersion > currentVersion)
                        .OrderBy(step => step.ResultingVersion)
                        .ToArray();
        }

        private IEnumerable<IDatabaseUpgradeStep> GetUpgradeSteps(string databaseName)
        {
            return m_Steps.Where(s => s.DatabaseName.Equals(databaseName));
        }

        private string GetGroup(string databaseName)
        {
            return GetUpgradeSteps(databaseName).FirstOrDefault()?.GroupName;
        }
    }
}

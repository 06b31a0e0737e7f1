/*
 * Builds database upgraders by creating a fresh Ninject kernel per call from a data-access module
 * plus the shared upgrade module and resolving IDatabaseUpgrader from it; project and repository
 * upgraders differ only in the data-access module.
 */
using System.Diagnostics.CodeAnalysis;

using log4net;

using Ninject;

namespace Siemens.Automation.Multiuser.Server.DataAccess
{
    public class DatabaseUpgraderFactory : IDatabaseUpgraderFactory
    {
        public IDatabaseUpgrader GetProjectDatabaseUpgrader()
        {
            var kernel = new StandardKernel(new ProjectDataAccessModule(),
                                            new DatabaseUpgradeModule());

            return kernel.Get<IDatabaseUpgrader>();
        }

        public IDatabaseUpgrader GetRepositoryDatabaseUpgrader()
        {
            var kernel = new StandardKernel(new ProjectRepositoryDataAccessModule(),
                                            new DatabaseUpgradeModule());

            return kernel.Get<IDatabaseUpgrader>();
        }
    }
}

/*
 * Gives the data access tests a throwaway folder under the temp path, plus Ninject kernels that
 * reach it through a DbStorage binding, one method for each server's set of modules. It also
 * offers direct SQLite access to the files, for setting up or inspecting databases. Every kernel
 * made is recorded, and Dispose disposes them all and clears the SQLite connection pools before
 * deleting the folder, so no pooled connection keeps a file open.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using Ninject;
using Siemens.Automation.Multiuser.Server.DataAccess;

namespace Siemens.Automation.Tests.DataAccess
{
    /// <summary>
    /// A temporary database folder and the kernels the servers build over it: the repository
    /// (projects.db, as 028 binds it), a project (workspace, history, lock journal, custom data,
    /// as 022 binds it) and access control (as 015 binds it).
    /// </summary>
    internal sealed class DatabaseFolder : IDisposable
    {
        /// <summary>
        /// Holds the kernels made by the three factory methods until Dispose.
        /// </summary>
        private readonly List<IKernel> m_Kernels = new List<IKernel>();

        public DatabaseFolder()
        {
            // A GUID in the name gives each instance its own folder, so tests never share database
            // files.
            Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "DataAccessTests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path);
        }

        public string Path { get; }

        public string File(string name) => System.IO.Path.Combine(Path, name);

        /// <summary>
        /// Each call makes a new kernel over the same folder, so several kernels see the same
        /// files; allowedProjects becomes the bound resource limit.
        /// </summary>
        public IKernel Repository(int allowedProjects = 10)
        {
            var kernel = Track(new StandardKernel(new ProjectRepositoryDataAccessModule(), new DatabaseUpgradeModule()));
            kernel.Bind<DbStorage>().ToConstant(new DbStorage(Path));
            kernel.Bind<ProjectRepositoryResourceLimits>().ToConstant(new ProjectRepositoryResourceLimits(allowedProjects));
            kernel.Bind<ProjectRepositoryTimeOutConfig>().ToConstant(new ProjectRepositoryTimeOutConfig(5000));
            return kernel;
        }

        public IKernel Project(int allowedWorkspaces = 10)
        {
            var kernel = Track(new StandardKernel(new ProjectDataAccessModule(), new DatabaseUpgradeModule()));
            kernel.Bind<DbStorage>().ToConstant(new DbStorage(Path));
            kernel.Bind<ProjectResourceLimits>().ToConstant(new ProjectResourceLimits(allowedWorkspaces));
            kernel.Bind<ProjectTimeOutConfig>().ToConstant(new ProjectTimeOutConfig(5000));
            return kernel;
        }

        /// <summary>
        /// Here the timeout goes to the module itself rather than through a bound config object.
        /// </summary>
        public IKernel AccessControl()
        {
            var kernel = Track(new StandardKernel(new AccessControlDataAccessModule(5000), new DatabaseUpgradeModule()));
            kernel.Bind<DbStorage>().ToConstant(new DbStorage(Path));
            return kernel;
        }

        /// <summary>Runs SQL on a file of this folder directly (to make old schemas, or to look inside).</summary>
        public void Execute(string fileName, string sql)
        {
            // Enlist=N keeps the connection out of any ambient transaction; it is closed once the
            // single statement has run.
            using (var connection = new SQLiteConnection("Data Source=" + File(fileName) + ";Enlist=N"))
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = sql;
                    command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Returns what ExecuteScalar gives: the first column of the first row, or null when there
        /// is no row.
        /// </summary>
        public object Scalar(string fileName, string sql)
        {
            using (var connection = new SQLiteConnection("Data Source=" + File(fileName) + ";Enlist=N"))
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = sql;
                    return command.ExecuteScalar();
                }
            }
        }

        private IKernel Track(IKernel kernel)
        {
            m_Kernels.Add(kernel);
            return kernel;
        }

        public void Dispose()
        {
            foreach (var kernel in m_Kernels)
            {
                kernel.Dispose();
            }
            // Connections returned to the pool stay open on the files; clearing the pools first
            // lets the delete remove them.
            SQLiteConnection.ClearAllPools();
            try
            {
                // An IOException here is swallowed, leaving the folder behind rather than failing
                // the test.
                Directory.Delete(Path, true);
            }
            catch (IOException)
            {
            }
        }
    }
}

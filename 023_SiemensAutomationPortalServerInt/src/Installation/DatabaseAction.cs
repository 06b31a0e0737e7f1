using System.Collections.Generic;
using System.IO;
using System.Linq;
using Siemens.Automation.Portal.Server.Host;
using Siemens.Automation.Portal.Server.Host.Configuration;

namespace Siemens.Automation.Portal.Server.Interactive.Installation
{
    /// <summary>
    /// Base of the installation steps that work on the databases of a repository: the repository
    /// database folder ("db") and each project's database folder ("proj\&lt;name&gt;\db").
    /// </summary>
    internal abstract class DatabaseAction
    {
        private const string s_ProjectDatabaseFolderName = "db";

        protected DatabaseAction(string repositoryPath)
        {
            RepositoryPath = repositoryPath;
        }

        protected string RepositoryPath { get; }

        /// <summary>
        /// A folder is a repository once the server has created its database folder; a new
        /// folder has no databases yet (the server creates them when it first starts).
        /// </summary>
        protected bool IsRepository()
        {
            return Directory.Exists(GetRepositoryDatabaseFolder());
        }

        protected string GetRepositoryDatabaseFolder()
        {
            return Path.GetFullPath(ServerFolders.GetDbFolder(RepositoryPath));
        }

        /// <summary>
        /// The names of the project folders, without those of deleted projects.
        /// </summary>
        protected IEnumerable<string> GetProjects()
        {
            var projectsFolder = ServerFolders.GetProjectsFolder(RepositoryPath);
            if (!Directory.Exists(projectsFolder))
            {
                return Enumerable.Empty<string>();
            }

            return Directory.GetDirectories(projectsFolder)
                .Select(Path.GetFileName)
                .Where(name => !ProjectFolderManager.IsDeletedProjectFolder(name))
                .ToArray();
        }

        protected string GetProjectDatabaseFolder(string projectName)
        {
            return Path.Combine(Path.GetFullPath(ServerFolders.GetProjectsFolder(RepositoryPath)), projectName, s_ProjectDatabaseFolderName);
        }
    }
}

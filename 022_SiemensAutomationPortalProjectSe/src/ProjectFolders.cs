/*
 * Resolves and creates the on-disk layout for one project: a project root under the repository
 * path, with rev and db subfolders and an alerts path. Each getter rebuilds its path from the
 * repository path and project name with Path.Combine, so nothing is cached. Initialize creates the
 * repository, root, revisions and db directories, but not the alerts folder.
 */
using Ninject;
using Siemens.Automation.Portal.Project.Server.Configuration;
using System;
using System.IO;

namespace Siemens.Automation.Portal.Project.Server
{
    using Multiuser.Server.Common;

    public class ProjectFolders : IInitializable
    {
        public const string DbFolderName = "db";
        public const string RevisionsFolderName = "rev";
        private const string s_AlertsFolderName = "alerts";
        private readonly string m_RepositoryPath;

        public ProjectFolders(Options options) : this(options.Repository, options.ProjectName) { }

        /// <summary>
        /// Nulls are rejected here because Path.Combine would otherwise throw later in every
        /// getter.
        /// </summary>
        public ProjectFolders(string repositoryPath, string projectName)
        {
            if (repositoryPath == null) throw new ArgumentNullException(nameof(repositoryPath));
            if (projectName == null) throw new ArgumentNullException(nameof(projectName));

            m_RepositoryPath = repositoryPath;
            ProjectName = projectName;
        }

        public string ProjectName { get; }

        /// <summary>
        /// Directory.CreateDirectory does nothing for folders that already exist, so repeated calls
        /// leave existing directories in place.
        /// </summary>
        public void Initialize()
        {
            Directory.CreateDirectory(m_RepositoryPath);
            Directory.CreateDirectory(GetProjectRoot());
            Directory.CreateDirectory(GetRevisionsFolder());
            Directory.CreateDirectory(GetDbFolder());
        }

        public string GetProjectRoot()
        {
            // With repository C:\repo and project P this gives C:\repo\P, and the other getters
            // append rev, db or alerts to it.
            return Path.Combine(m_RepositoryPath, ProjectName);
        }

        public string GetRevisionsFolder()
        {
            return Path.Combine(GetProjectRoot(), RevisionsFolderName);
        }

        public string GetDbFolder()
        {
            return Path.Combine(GetProjectRoot(), DbFolderName);
        }

        public string GetAlertsFolder()
        {
            return Path.Combine(GetProjectRoot(), s_AlertsFolderName);
        }
    }
}

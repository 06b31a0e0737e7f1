/*
 * Manages project folders under the configured projects folder. Deletion takes two steps:
 * MarkAsDeleted renames a project's folder to "~name-GUID", and PurgeDeletedProjectFolders later
 * removes only folders of that form. Every project path goes through CombineWithinFolder, which
 * rejects names that resolve outside the projects folder. The allowed name length shrinks as the
 * repository path grows.
 */
using Siemens.Automation.Portal.Server.Host.Configuration;
using System;
using System.IO;

namespace Siemens.Automation.Portal.Server.Host
{
    class ProjectFolderManager : IProjectFolderManager
    {
        /// <summary>
        /// Shared limit on repository path length plus project name length.
        /// </summary>
        private const int s_MaxRelativeProjectDirLength = 120;
        readonly ServerFolders m_Folders;

        public ProjectFolderManager(ServerFolders folders)
        {
            m_Folders = folders;
        }

        public void CreateProjectDirectory(string projectName)
        {
            if (string.IsNullOrEmpty(projectName))
            {
                throw new ArgumentNullException(nameof(projectName));
            }

            // Example: a 45-character repository folder leaves 75 characters for the name; a
            // repository path of 120 or more characters rejects every name.
            var maxProjectNameLength = s_MaxRelativeProjectDirLength - m_Folders.GetRepositoryFolder().Length;
            if (projectName.Length > maxProjectNameLength)
            {
                throw new ProjectNameTooLongException(projectName, maxProjectNameLength);
            }

            var projSubProjFolder = CombineWithinFolder(m_Folders.GetProjectsFolder(), projectName);
            // Existence is checked before creating, so an existing folder raises
            // ProjectAlreadyExistsException instead of being silently reused.
            if (Directory.Exists(projSubProjFolder))
            {
                throw new ProjectAlreadyExistsException();
            }

            Directory.CreateDirectory(projSubProjFolder);
        }

        /// <summary>
        /// Removes every folder whose name starts with "~" and ends with "-" and a GUID, which is
        /// the form MarkAsDeleted gives.
        /// </summary>
        public void PurgeDeletedProjectFolders()
        {
            var repositoryProjectsFolder = m_Folders.GetProjectsFolder();

            // The "~*" pattern only pre-filters; other folders starting with "~" stay unless
            // IsDeletedProjectFolder also matches them.
            var tempDirs = Directory.GetDirectories(repositoryProjectsFolder, "~*");

            foreach (var dir in tempDirs)
            {
                if (IsDeletedProjectFolder(Path.GetFileName(dir)))
                {
                    Directory.Delete(dir, true);
                }
            }
        }

        /// <summary>
        /// A deleted project's folder is "~", its name, "-" and a GUID, as MarkAsDeleted names it.
        /// </summary>
        internal static bool IsDeletedProjectFolder(string name)
        {
            Guid suffix;
            // 39 is "~", at least one name character, "-" and a 36-character "D"-format GUID; the
            // hyphen must sit right before the last 36 characters.
            return name.StartsWith("~") && name.Length >= 39 && name[name.Length - 37] == '-'
                && Guid.TryParseExact(name.Substring(name.Length - 36), "D", out suffix);
        }

        public void MarkAsDeleted(string projectName)
        {
            try
            {
                var repositoryProjectsFolder = m_Folders.GetProjectsFolder();
                var projDir = CombineWithinFolder(repositoryProjectsFolder, projectName);
                // The default Guid string is the "D" format, which IsDeletedProjectFolder expects.
                var tempName = $"~{projectName}-{Guid.NewGuid()}";
                var tempDir = CombineWithinFolder(repositoryProjectsFolder, tempName); 

                // Only the rename happens here; the contents stay on disk until
                // PurgeDeletedProjectFolders runs.
                Directory.Move(projDir, tempDir);
            }
            catch (PathTooLongException ex)
            {
                throw new ProjectFolderDeletingException("While deleting project folder an error occured.", ex);
            }
            catch (DirectoryNotFoundException ex)
            {
                throw new ProjectFolderDeletingException("While deleting project folder an error occured.", ex);
            }
            catch (UnauthorizedAccessException ex)
            {
                throw new ProjectFolderDeletingException("While deleting project folder an error occured.", ex);
            }
            catch (IOException ex)
            {
                throw new ProjectFolderDeletingException("While deleting project folder an error occured.", ex);
            }
        }

        private static string CombineWithinFolder(string baseFolder, string name)
        {
            var combined = Path.Combine(baseFolder, name);
            // The base is made absolute with exactly one trailing separator, so a sibling such as
            // "Projects2" cannot pass as inside "Projects"; an empty base means the current
            // directory.
            var fullBase = Path.GetFullPath(string.IsNullOrEmpty(baseFolder) ? "." : baseFolder)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            var fullPath = Path.GetFullPath(combined);
            // Names like "..\x" or rooted paths resolve outside the base and throw; the combined
            // path, not the resolved one, is returned.
            if (!fullPath.StartsWith(fullBase, StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException("The project name does not denote a folder inside the projects folder.", nameof(name));
            }
            return combined;
        }
    }
}

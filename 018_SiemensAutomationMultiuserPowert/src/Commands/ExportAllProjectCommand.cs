/*
 * Downloads every project the server lists into its own subfolder of one local folder. Each
 * project is taken either at its latest state or at one fixed revision that every project must
 * have. Operate drives the flow: it fetches the project names, maps each to a target folder under
 * the local path, checks the revision on all of them, confirms and clears existing targets,
 * downloads each project's workspace 0, writes a JSON ".Info" file beside each folder, and finally
 * renames each downloaded session file. Server and file-system exceptions are rethrown as the
 * tool's own exception types with an error code. Validate must run first so the local path is
 * known to be set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Newtonsoft.Json;
using Siemens.Automation.Multiuser.Communication;
using Siemens.Automation.Multiuser.Communication.Utilities;
using Siemens.Automation.Multiuser.Powertools.Commands.Arguments;
using Siemens.Automation.Multiuser.Powertools.Exceptions;
using Siemens.Automation.Multiuser.Powertools.Utilities;
using Siemens.Automation.Multiuser.Powertools.Utilities.Common;
using ArgumentException = Siemens.Automation.Multiuser.Powertools.Exceptions.ArgumentException;
using PowertoolsResources = Siemens.Automation.Multiuser.Powertools.Resources;

namespace Siemens.Automation.Multiuser.Powertools.Commands
{
    partial class ExportAllProjectCommand : TemplateCommand
    {
        #region Constructors

        /// <summary>
        /// The arguments are only stored here; checks happen in Validate and Operate. A null
        /// revision means the latest state is downloaded, and isForced skips the console prompts
        /// before existing folders are deleted.
        /// </summary>
        public ExportAllProjectCommand(
            ICommunicationFacade communicationFacade,
            ILogger logger,
            IServerArgument serverArgument,
            string localPath,
            int? revision,
            bool isForced)
            : base(communicationFacade, logger, serverArgument)
        {
            m_IsForced = isForced;
            m_LocalPath = localPath;
            m_Revision = revision;
        }

        #endregion

        #region Operations

        /// <summary>
        /// Only the presence of the local path is checked here. Whether each project folder stays
        /// inside it is checked later, per project name, in GetProjectLocalPath.
        /// </summary>
        internal override void Validate()
        {
            ServerArgument.Validate();
            ValidateLocalPath();
        }

        /// <summary>
        /// Order matters: the revision is checked on every project before any folder is confirmed
        /// or cleared, so a bad revision fails before files are deleted or written, and all target
        /// folders are confirmed and cleared before any download.
        /// </summary>
        internal override void Operate()
        {
            // Built once and reused for listing, revision checks and every download.
            var serverAddress = new ServerAddress(new Uri(ServerArgument.ServerUri), null);

            var projects = GetProjects(serverAddress);

            // Built before any folder is touched, so a project name that would resolve outside the
            // local path stops the command with nothing deleted.
            var projectsData = CreateProjectData(projects);

            if (m_Revision != null)
            {
                // m_Revision is known to be non-null here, which the int cast inside
                // CheckAllProjectsIfRevisionExists relies on.
                CheckAllProjectsIfRevisionExists(projects, serverAddress);
            }

            if (!m_IsForced)
            {
                // Only folders that already exist cause a prompt. A refused prompt throws, but
                // folders confirmed earlier in this loop have already been cleared by then.
                foreach (var project in projectsData.Where(projectLocalPath => Directory.Exists(projectLocalPath.Value)))
                {
                    Console.Out.WriteLine(
                        string.Format(OverrideFolder, project.Key) + " " +
                        PowertoolsResources.InformMessages.PressYKeyToContinue);

                    // The key is read without echo, and any key other than Y cancels the whole
                    // command.
                    if (Console.ReadKey(true).Key != ConsoleKey.Y)
                    {
                        throw new OperationException(
                            PowertoolsResources.InformMessages.OperationCancelled);
                    }

                    CleanupDierectory(project.Value, project.Key);
                }
            }
            else
            {
                // Forced mode clears every existing target folder and its ".Info" file without
                // asking.
                foreach (var project in projectsData.Where(projectLocalPath => Directory.Exists(projectLocalPath.Value)))
                {
                    CleanupDierectory(project.Value, project.Key);
                }
            }

            ExportProjects(projectsData, serverAddress);

            // Runs only after all downloads have finished, so a failure in any download leaves
            // every session file with its original extension.
            ChangeExtension(projectsData);
        }

        private string[] GetProjects(ServerAddress serverAddress)
        {
            try
            {
                // Returns the server's project names. An unreachable server becomes
                // ServerNotReachableException and a server fault becomes ServerProblemException;
                // other exceptions pass through unchanged.
                return CommunicationFacade.GetProjects(serverAddress);
            }
            catch (ServerUnreachableException exception)
            {
                throw
                    new ServerNotReachableException(
                        exception);
            }
            catch (ServerFaultException exception)
            {
                throw
                    new ServerProblemException(
                        exception);
            }
        }

        private IDictionary<string, string> CreateProjectData(string[] projectNames)
        {
            // ToDictionary keys by project name, so duplicate names from the server throw
            // System.ArgumentException. Each value is the checked target folder from
            // GetProjectLocalPath.
            return projectNames.ToDictionary(projectName => projectName, projectName => GetProjectLocalPath(projectName));
        }

        private string GetProjectLocalPath(string projectName)
        {
            // Example: local path "C:\Export" and project "Line1" give "C:\Export\Line1". A name
            // such as "..\Other" resolves to "C:\Other" and is rejected below with the
            // invalid-characters message.
            string projectPath = Path.Combine(m_LocalPath, projectName);
            if (!IsWithinFolder(m_LocalPath, projectPath))
            {
                throw new ArgumentException(InvalidCharacters + " " + projectName, ErrorCode.InvalidArgument);
            }

            return projectPath;
        }

        /// <summary>
        /// Compares full paths case-insensitively after ".." and "." are resolved, so a path counts
        /// as inside only when it starts with the folder plus one separator. Example: folder
        /// "C:\Export" becomes "C:\Export\". "C:\Export\Line1" matches and "C:\ExportOld" does not.
        /// "C:\Export\." normalises to "C:\Export", which lacks the trailing separator and is
        /// therefore not inside.
        /// </summary>
        private static bool IsWithinFolder(string folderPath, string path)
        {
            char[] separators = { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };
            // Trimming before appending exactly one separator makes "C:\Export" and "C:\Export\"
            // give the same prefix.
            string folder = Path.GetFullPath(folderPath).TrimEnd(separators) + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(path).TrimEnd(separators);
            return fullPath.StartsWith(folder, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// For each downloaded folder, finds the first file whose name without extension equals the
        /// project name, ignoring case, and whose path matches ".amc" plus digits. It then swaps
        /// ".amc" for ".ap" in that file's extension. Example: "Line1.amc17" has extension
        /// ".amc17", which becomes ".ap17", so the file is renamed "Line1.ap17". Folders without
        /// such a file are left unchanged.
        /// </summary>
        private static void ChangeExtension(IDictionary<string, string> projects)
        {
            foreach (var project in projects)
            {
                try
                {
                    var projectName = project.Key;
                    var projectSessionFile =
                        Directory.GetFiles(project.Value)
                                 .FirstOrDefault(
                                     path =>
                                     {
                                         var fileName = Path.GetFileNameWithoutExtension(path);
                                         return StringComparer.InvariantCultureIgnoreCase.Equals(fileName, projectName) &&
                                                s_SessionFileRegex.IsMatch(path);
                                     });

                    if ((projectSessionFile != null) && (File.Exists(projectSessionFile)))
                    {
                        var newExtension = Path.GetExtension(projectSessionFile)
                            .Replace(".amc", NewProjectExtension);

                        // File.Move throws IOException when a file with the new name already
                        // exists. The IOException handler below turns that into a
                        // PowertoolsException.
                        File.Move(projectSessionFile, Path.ChangeExtension(projectSessionFile, newExtension));
                    }
                }
                catch (System.ArgumentException exception)
                {
                    throw new PowertoolsException(
                        string.Format(ProjectFileExtensionProblem, NewProjectExtension), 
                        exception, 
                        ErrorCode.UndefinedProblem);
                }
                catch (PathTooLongException exception)
                {
                    // PathTooLongException and DirectoryNotFoundException derive from IOException,
                    // so their handlers must stay ahead of the IOException one to keep their own
                    // error codes.
                    throw new PowertoolsException(
                        string.Format(ProjectFileExtensionProblem, NewProjectExtension),
                        exception,
                        ErrorCode.UndefinedProblem);
                }
                catch (UnauthorizedAccessException exception)
                {
                    throw new PowertoolsException(
                        string.Format(ProjectFileExtensionProblem, NewProjectExtension), 
                        exception, 
                        ErrorCode.SecurityProblem);
                }
                catch (DirectoryNotFoundException exception)
                {
                    throw new PowertoolsException(
                        string.Format(ProjectFileExtensionProblem, NewProjectExtension),
                        exception,
                        ErrorCode.DirectoryNotFound);
                }
                catch (NotSupportedException exception)
                {
                    throw new PowertoolsException(
                        string.Format(ProjectFileExtensionProblem, NewProjectExtension), 
                        exception, 
                        ErrorCode.UndefinedProblem);
                }
                catch (IOException exception)
                {
                    throw new PowertoolsException(
                        string.Format(ProjectFileExtensionProblem, NewProjectExtension), 
                        exception, 
                        ErrorCode.UndefinedProblem);
                }
            }
        }

        private static DirectoryInfo CreateDirectoryIfNotExists(string path)
        {
            try
            {
                // Existing folders are returned as they are. Missing ones are created together
                // with any missing parent folders.
                return !Directory.Exists(path) ? Directory.CreateDirectory(path) : new DirectoryInfo(path);
            }
            catch (System.Security.SecurityException exception)
            {
                throw new MultiuserServerException(SecurityProblem, exception, ErrorCode.SecurityProblem);
            }
            catch (System.ArgumentException exception)
            {
                throw new ArgumentException(InvalidCharacters, exception, ErrorCode.InvalidArgument);
            }
            catch (PathTooLongException exception)
            {
                throw new ArgumentException(PathTooLong, exception, ErrorCode.InvalidArgument);
            }
            catch (UnauthorizedAccessException exception)
            {
                throw new AuthorizationException(UnauthorizedAccess, exception, ErrorCode.SecurityProblem);
            }
            catch (DirectoryNotFoundException exception)
            {
                throw new ArgumentException(DirectoryNotAvailable, exception, ErrorCode.DirectoryNotFound);
            }
            catch (NotSupportedException exception)
            {
                throw new ArgumentException(NotSupportedPath, exception, ErrorCode.InvalidArgument);
            }
            catch (IOException exception)
            {
                // Reached only for IOExceptions not caught above, since DirectoryNotFoundException
                // and PathTooLongException are subtypes handled earlier.
                throw new ArgumentException(InvalidDirectoryPath, exception, ErrorCode.InvalidArgument);
            }
        }

        /// <summary>
        /// Downloads each project in dictionary order into its target folder. The first failure
        /// stops the loop, leaving earlier projects downloaded and later ones untouched. Workspace
        /// 0 of each project is the one exported.
        /// </summary>
        private void ExportProjects(
            IDictionary<string, string> projects,
            ServerAddress serverAddress)
        {
            foreach (var project in projects)
            {
                string projectName = project.Key;
                string localDirectoryPath = project.Value;
                try
                {
                    var projectAddress = new ProjectAddress(projectName, serverAddress);

                    var workspaceAddress = new WorkspaceAddress(0, projectAddress);

                    var directory = CreateDirectoryIfNotExists(localDirectoryPath);

                    if (m_Revision != null)
                    {
                        // The project info is fetched before the download, and its JSON is written
                        // to the ".Info" file only once the download has returned.
                        string projectDescription = CommunicationFacade.GetProjectInfo(projectAddress);
                        // default(CancellationToken) can never be cancelled, so the download runs
                        // until it completes or throws.
                        CommunicationFacade.DownloadRevision(workspaceAddress, directory, (int)m_Revision,
                            default(CancellationToken), new Progress<string>());
                        WriteExportInfoToFile(projectDescription, directory.FullName);
                        Logger.Info(string.Format(ExportProjectWithRevisionCompleted, projectName, m_Revision,
                            localDirectoryPath));
                    }
                    else
                    {
                        string projectDescription = CommunicationFacade.GetProjectInfo(projectAddress);
                        CommunicationFacade.Download(workspaceAddress, directory,
                            default(CancellationToken), new Progress<string>());
                        WriteExportInfoToFile(projectDescription, directory.FullName);
                        Logger.Info(string.Format(ExportProjectCompleted, projectName, localDirectoryPath));
                    }
                }
                catch (ServerUnreachableException exception)
                {
                    throw
                        new
                        ServerNotReachableException(
                        exception);
                }
                catch (ServerFaultException exception)
                {
                    throw
                        new
                        ServerProblemException(
                        exception);
                }
                catch (ProjectNotFoundException exception)
                {
                    throw
                        new
                        NotFoundItemException(
                        string.Format(PowertoolsResources.InformMessages.ProjectNotDefined, projectName),
                        exception,
                        ErrorCode.ProjectNotFound);
                }
                catch (WorkspaceNotFoundException exception)
                {
                    throw
                        new
                        NotFoundItemException(
                        string.Format(PowertoolsResources.InformMessages.SessionNotDefined, "0"),
                        exception,
                        ErrorCode.WorkspaceNotFound);
                }
                catch (OperationCanceledException exception)
                {
                    throw
                        new
                        MultiuserServerException(
                        PowertoolsResources.InformMessages.OperationCancelled,
                        exception,
                        ErrorCode.OperationCancelled);
                }
                catch (DirectoryNotFoundException exception)
                {
                    throw
                        new
                        ArgumentException(
                        DirectoryNotAvailable,
                        exception,
                        ErrorCode.DirectoryNotFound);
                }
                catch (ResourceLimitReachedException exception)
                {
                    throw
                        new
                        MultiuserServerException(
                        ResourceLimitReached,
                        exception,
                        ErrorCode.ResourceLimitReached);
                }
                catch (IOException exception)
                {
                    throw
                        new
                        MultiuserServerException(
                        IOProblem,
                        exception,
                        ErrorCode.IOProblem);
                }
                catch (RevisionNotFoundException)
                {
                    // Reported with the same invalid-revision message and code as the upfront
                    // check in ThrowIfRevisionNotExists.
                    throw
                        new
                        ArgumentException(
                        InvalidRevision + " " + projectName,
                        ErrorCode.InvalidArgument);
                }
            }
        }

        /// <summary>
        /// Asks the server for each project's revision list and stops at the first project lacking
        /// m_Revision, before any local folder is changed. The cast assumes a non-null revision,
        /// which Operate ensures.
        /// </summary>
        private void CheckAllProjectsIfRevisionExists(string[] projectNames, ServerAddress serverAddress)
        {
            foreach (string projectName in projectNames)
            {
                var projectAddress = new ProjectAddress(projectName, serverAddress);
                int[] revisions = GetRevisions(projectAddress);
                ThrowIfRevisionNotExists(revisions, (int) m_Revision, projectName);
            }
        }

        private int[] GetRevisions(ProjectAddress projectAddress)
        {
            try
            {
                // Maps server exceptions the same way ExportProjects does, including the fixed
                // session id "0" in the workspace-not-found message.
                return CommunicationFacade.GetRevisions(projectAddress);
            }
            catch (ServerUnreachableException exception)
            {
                throw
                    new
                    ServerNotReachableException(
                    exception);
            }
            catch (ServerFaultException exception)
            {
                throw
                    new
                    ServerProblemException(
                    exception);
            }
            catch (ProjectNotFoundException exception)
            {
                throw
                    new
                    NotFoundItemException(
                    string.Format(PowertoolsResources.InformMessages.ProjectNotDefined, projectAddress.Name),
                    exception,
                    ErrorCode.ProjectNotFound);
            }
            catch (WorkspaceNotFoundException exception)
            {
                throw
                    new
                    NotFoundItemException(
                    string.Format(PowertoolsResources.InformMessages.SessionNotDefined, "0"),
                    exception,
                    ErrorCode.WorkspaceNotFound);
            }
        }

        private static void ThrowIfRevisionNotExists(int[] revisions, int revision, string projectName)
        {
            // This is an exact membership test: revision 5 passes only if the project's list
            // contains 5, and an empty list rejects every revision.
            if (!revisions.Contains(revision))
            {
                throw new ArgumentException(InvalidRevision + " " + projectName,
                    ErrorCode.InvalidArgument);
            }
        }

        /// <summary>
        /// Writes the server's project description, re-serialised, to "&lt;Name&gt;.Info" in the
        /// parent of the project folder, where Name comes from the JSON itself. CleanupDierectory
        /// deletes "&lt;project name&gt;.Info" from the same parent, so both refer to one file when
        /// the JSON name equals the project name.
        /// </summary>
        private void WriteExportInfoToFile(string projectInfo, string localPath)
        {
            try
            {
                DirectoryInfo workingDirectory = Directory.GetParent(localPath);
                var projectInformation = JsonConvert.DeserializeObject<ExportProjectInfo>(projectInfo);
                string targetPath = Path.Combine(workingDirectory.FullName, projectInformation.Name + ".Info");
                // The file name comes from server data, so the target is checked to stay within
                // the parent folder, just as project folders are.
                if (!IsWithinFolder(workingDirectory.FullName, targetPath))
                {
                    throw new ArgumentException(InvalidCharacters + " " + projectInformation.Name, ErrorCode.InvalidArgument);
                }

                FileSystemExceptionHandler.TryAction(() =>
                {
                    File.WriteAllText(targetPath, JsonConvert.SerializeObject(projectInformation));
                });
            }
            catch (FileAccessException exception)
            {
                throw
                   new
                       MultiuserServerException(
                       IOProblem,
                       exception,
                       ErrorCode.IOProblem);
            }
        }

        private void ValidateLocalPath()
        {
            // Null and empty paths both fail with the missing-argument code; a whitespace-only
            // path passes this check.
            if (string.IsNullOrEmpty(m_LocalPath))
            {
                throw
                    new ArgumentException(
                    MissingPath + " " + PowertoolsResources.InformMessages.Help,
                    ErrorCode.MissingArgument);
            }
        }

        /// <summary>
        /// Deletes the project folder recursively if present, then the matching ".Info" file beside
        /// it, so the export starts from an empty target. Wrapped file-system failures become an
        /// ArgumentException with the cleanup message and the I/O error code.
        /// </summary>
        private void CleanupDierectory(string path, string projectName)
        {
            try
            {
                if (Directory.Exists(path))
                {
                    FileSystemExceptionHandler.TryAction(() =>
                    {
                        Directory.Delete(path, true);
                    });
                }

                // The parent is derived from the path string alone, so this still works after the
                // folder itself has been deleted.
                DirectoryInfo parentDirectory = FileSystemExceptionHandler.TryFunction(() =>
                {
                    return Directory.GetParent(path);
                });

                string targetPath = FileSystemExceptionHandler.TryFunction(() =>
                {
                    return Path.Combine(parentDirectory.FullName, projectName + ".Info");
                });

                if (File.Exists(targetPath))
                {
                    FileSystemExceptionHandler.TryAction(() =>
                    {
                        File.Delete(targetPath);
                    });
                }
            }
            catch (FileAccessException exception)
            {
                throw
                    new
                        ArgumentException(
                        CleanupError,
                        exception,
                        ErrorCode.IOProblem);
            }
        }
        #endregion

        #region Privates

        private readonly bool m_IsForced;

        private readonly string m_LocalPath;

        /// <summary>
        /// Null means the latest state is exported; otherwise every project must contain this
        /// revision number.
        /// </summary>
        private readonly int? m_Revision;

        /// <summary>
        /// Replaces only the ".amc" part of a session file's extension, keeping any digits that
        /// follow.
        /// </summary>
        private const string NewProjectExtension = ".ap";

        /// <summary>
        /// Matches, ignoring case, any path containing ".amc" followed by at least one digit. The
        /// pattern is not anchored, so the match may lie anywhere in the path.
        /// </summary>
        private static readonly System.Text.RegularExpressions.Regex s_SessionFileRegex =
            new System.Text.RegularExpressions.Regex(
                @".*\.amc\d+",
                System.Text.RegularExpressions.RegexOptions.IgnoreCase |
                System.Text.RegularExpressions.RegexOptions.Compiled |
                System.Text.RegularExpressions.RegexOptions.Singleline);

        #endregion
    }
}

using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Resources;
using System.Threading;
using Siemens.Automation.Multiuser.Communication;
using Siemens.Automation.Multiuser.Communication.Utilities;
using Siemens.Automation.Multiuser.Powertools.Commands.Arguments;
using Siemens.Automation.Multiuser.Powertools.Exceptions;
using Siemens.Automation.Multiuser.Powertools.Utilities.Common;
using Newtonsoft.Json;
using System.Security;
using System.Text.RegularExpressions;
using Siemens.Automation.Multiuser.Powertools.Resources;
using Siemens.Automation.Multiuser.Powertools.Utilities;
using ArgumentException = Siemens.Automation.Multiuser.Powertools.Exceptions.ArgumentException;

namespace Siemens.Automation.Multiuser.Powertools.Commands
{
    /// <summary>
    /// Command for exporting a project.
    /// </summary>
    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [DebuggerNonUserCode]
    internal class ExportProjectCommand : TemplateCommand
    {
        private static bool s_OperationSuccess = false;
        private static readonly Regex s_SessionFileRegex = new Regex(@".*\.amc\d+", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);
        private readonly IProjectArgument m_ProjectArgument;
        private readonly bool m_IsForced;
        private readonly string m_LocalPath;
        private readonly int? m_Revision;
        private static ResourceManager resourceMan;
        private static CultureInfo resourceCulture;



        /// <summary>
        /// Creates an instance of <see cref="ExportProjectCommand"/>.
        /// </summary>
        /// <param name="communicationFacade">Reference to a <see cref="CommunicationFacade"/> object.</param>
        /// <param name="logger">Reference to a <see cref="ILogger"/> object.</param>
        /// <param name="serverArgument">Server name argument.</param>
        /// <param name="projectArgument">Project name argument.</param>
        /// <param name="localPath">Local path to save the project.</param>
        /// <param name="revision">Revision to export; the latest state if not given.</param>
        /// <param name="isForced">User confirmation about the confirmation for override the existing directory.</param>
        public ExportProjectCommand(ICommunicationFacade communicationFacade, ILogger logger, IServerArgument serverArgument,
            IProjectArgument projectArgument, string localPath, int? revision, bool isForced)
            : base(communicationFacade, logger, serverArgument)
        {
            m_ProjectArgument = projectArgument;
            m_IsForced = isForced;
            m_LocalPath = localPath;
            m_Revision = revision;
        }

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ExportProjectCommand()
        {
        }

        internal override void Validate()
        {
            ServerArgument.Validate();
            m_ProjectArgument.Validate();
            ValidateLocalPath();
           
        }

        internal override void Operate()
        {
            var projectPath = Path.Combine(m_LocalPath, m_ProjectArgument.ProjectName);
            if (!m_IsForced && Directory.Exists(projectPath))
            {
                System.Console.Out.WriteLine(OverrideFolder + " " + InformMessages.PressYKeyToContinue);
                var keyInfo = System.Console.ReadKey(true);
                if (keyInfo.Key != ConsoleKey.Y)
                {
                    throw new OperationException(InformMessages.OperationCancelled);
                }
            }
            CleanupDirectory(projectPath);
            ExportProject(projectPath, m_ProjectArgument.ProjectName);
            ChangeExtension(projectPath, m_ProjectArgument.ProjectName);
        }

        private static void ChangeExtension(string projectPath, string projectName)
        {
            try
            {
                var sessionFile = Directory.GetFiles(projectPath)
                    .FirstOrDefault(path =>
                    {
                        var name = Path.GetFileNameWithoutExtension(path);
                        return StringComparer.InvariantCultureIgnoreCase.Equals(name, projectName)
                               && s_SessionFileRegex.IsMatch(path);
                    });
                if (sessionFile != null && File.Exists(sessionFile))
                {
                    string extensionName = Path.GetExtension(sessionFile).Replace(".amc", ".ap");
                    File.Move(sessionFile, Path.ChangeExtension(sessionFile, extensionName));
                }
            }
            catch (System.ArgumentException ex)
            {
                throw new PowertoolsException(ProjectRenameProblem, ex, ErrorCode.UndefinedProblem);
            }
            catch (PathTooLongException ex)
            {
                throw new PowertoolsException(ProjectRenameProblem, ex, ErrorCode.UndefinedProblem);
            }
            catch (UnauthorizedAccessException ex)
            {
                throw new PowertoolsException(ProjectRenameProblem, ex, ErrorCode.SecurityProblem);
            }
            catch (DirectoryNotFoundException ex)
            {
                throw new PowertoolsException(ProjectRenameProblem, ex, ErrorCode.DirectoryNotFound);
            }
            catch (NotSupportedException ex)
            {
                throw new PowertoolsException(ProjectRenameProblem, ex, ErrorCode.UndefinedProblem);
            }
            catch (IOException ex)
            {
                throw new PowertoolsException(ProjectRenameProblem, ex, ErrorCode.UndefinedProblem);
            }
        }

        private static DirectoryInfo CreateDirectoryIfNotExists(string path)
        {
            try
            {
                return Directory.Exists(path) ? new DirectoryInfo(path) : Directory.CreateDirectory(path);
            }
            catch (SecurityException e)
            {
                throw new MultiuserServerException(SecurityProblem, e, ErrorCode.SecurityProblem);
            }
            catch (System.ArgumentException e)
            {
                throw new ArgumentException(InvalidCharacters, e, ErrorCode.InvalidArgument);
            }
            catch (PathTooLongException e)
            {
                throw new ArgumentException(PathTooLong, e, ErrorCode.InvalidArgument);
            }
            catch (UnauthorizedAccessException e)
            {
                throw new AuthorizationException(UnauthorizedAccess, e, ErrorCode.SecurityProblem);
            }
            catch (DirectoryNotFoundException e)
            {
                throw new ArgumentException(DirectoryNotAvailable, e, ErrorCode.DirectoryNotFound);
            }
            catch (NotSupportedException e)
            {
                throw new ArgumentException(NotSupportedPath, e, ErrorCode.InvalidArgument);
            }
            catch (IOException e)
            {
                throw new ArgumentException(InvalidDirectoryPath, e, ErrorCode.InvalidArgument);
            }
        }

        protected void ExportProject(string projectPath, string projectName) 
        {
            var serverAddress = new ServerAddress(new Uri(ServerArgument.ServerUri), null);
            var projectAddress = new ProjectAddress(projectName, serverAddress);
            var workspaceAddress = new WorkspaceAddress(0, projectAddress);
            var directory = CreateDirectoryIfNotExists(projectPath);
            try
            {
                if (m_Revision != null)
                {
                    CommunicationFacade.DownloadRevision(workspaceAddress, directory, m_Revision.Value,
                        CancellationToken.None,
                        new Progress<string>());
                    string info = CommunicationFacade.GetProjectInfo(projectAddress);
                    WriteExportInfoToFile(info, directory.FullName);
                    s_OperationSuccess = true;
                }
                else
                {
                    CommunicationFacade.Download(workspaceAddress, directory, CancellationToken.None,
                        new Progress<string>());

                    string info = CommunicationFacade.GetProjectInfo(projectAddress);
                    WriteExportInfoToFile(info, directory.FullName);                   
                    s_OperationSuccess = true;
                }

            }
            catch (ServerUnreachableException e)
            {
                throw new ServerNotReachableException(e);
            }
            catch (ServerFaultException e)
            {
                throw new ServerProblemException(e);
            }
            catch (ProjectNotFoundException e)
            {
                throw new NotFoundItemException(string.Format(InformMessages.ProjectNotDefined,
                    projectName), e, ErrorCode.ProjectNotFound);
            }
            catch (WorkspaceNotFoundException e)
            {
                throw new NotFoundItemException(
                    $"{InformMessages.SessionNotDefined} {0}",
                    e, ErrorCode.WorkspaceNotFound);
            }
            catch (OperationCanceledException e)
            {
                throw new MultiuserServerException(InformMessages.OperationCancelled, e,
                    ErrorCode.OperationCancelled);
            }
            catch (DirectoryNotFoundException e)
            {
                throw new ArgumentException(DirectoryNotAvailable, e, ErrorCode.DirectoryNotFound);
            }
            catch (ResourceLimitReachedException e)
            {
                throw new MultiuserServerException(ResourceLimitReached, e, ErrorCode.ResourceLimitReached);
            }
            catch (IOException e)
            {
                throw new MultiuserServerException(IOProblem, e, ErrorCode.IOProblem);
            }
            catch (RevisionNotFoundException)
            {
                throw new ArgumentException(InvalidRevision, ErrorCode.InvalidArgument);
            }
            catch (AccessDeniedException)
            {
                throw new ServerAccessDeniedException();
            }
            finally
            {
                if (s_OperationSuccess)
                {
                    Logger.Info(m_Revision != null ? string.Format(ExportProjectWithRevisionCompleted, projectName, m_Revision.Value, projectPath)
                        : string.Format(ExportProjectCompleted, projectName, projectPath));
                }
                else
                {
                    if (Directory.Exists(directory.FullName))
                    {
                        CleanupDirectory(directory.FullName);
                    }
                }
            }
        }

        private void WriteExportInfoToFile(string projectInfo, string localPath)
        {
            try
            {
                var directoryInfo = Directory.GetParent(localPath);

                var projectInformation = JsonConvert.DeserializeObject<ExportProjectInfo>(projectInfo);
                
                string path = Path.Combine(directoryInfo.FullName, $"{ projectInformation.Name}.Info");

                FileSystemExceptionHandler.TryAction(() =>
                {
                    File.WriteAllText(path, JsonConvert.SerializeObject(projectInformation));
                });
            }
            catch(FileAccessException fileAccessException)
            {
                throw new MultiuserServerException(IOProblem, fileAccessException, ErrorCode.IOProblem);
            }
        }

        private void CleanupDirectory(string path)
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

                var parentDirectory = FileSystemExceptionHandler.TryFunction(() =>
                {
                    return Directory.GetParent(path);
                });
                var projectInfoPath = FileSystemExceptionHandler.TryFunction(() =>
                {
                    return Path.Combine(parentDirectory.FullName, $"{ m_ProjectArgument.ProjectName}.Info");
                });
                if (File.Exists(projectInfoPath))
                {
                    FileSystemExceptionHandler.TryAction(() =>
                    {
                        File.Delete(projectInfoPath);
                    });
                }
            }
            catch (FileAccessException fileAccessException)
            {
                throw new ArgumentException(CleanupError, fileAccessException, ErrorCode.IOProblem);
            }
            
        }

        /// <summary>
        /// Validation of the local path.
        /// </summary>
        /// <exception cref="ArgumentException">If the argument validation is not successful.</exception>
        protected void ValidateLocalPath()
        {
            if (string.IsNullOrEmpty(m_LocalPath))
            {
                throw new ArgumentException(MissingPath + " " + InformMessages.Help,
                    ErrorCode.MissingArgument);
            }

        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new ResourceManager("Siemens.Automation.Multiuser.Powertools.Commands.ExportProjectCommand", typeof(ExportProjectCommand).Assembly);
                }
                return resourceMan;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string CleanupError
        {
            get { return ResourceManager.GetString("CleanupError", resourceCulture); }
        }

        internal static string DirectoryNotAvailable
        {
            get { return ResourceManager.GetString("DirectoryNotAvailable", resourceCulture); }
        }

        internal static string ExportProjectCompleted
        {
            get { return ResourceManager.GetString("ExportProjectCompleted", resourceCulture); }
        }

        internal static string ExportProjectConfirm
        {
            get { return ResourceManager.GetString("ExportProjectConfirm", resourceCulture); }
        }

        internal static string ExportProjectWithRevisionCompleted
        {
            get { return ResourceManager.GetString("ExportProjectWithRevisionCompleted", resourceCulture); }
        }

        internal static string ExportProjectWithSessionCompleted
        {
            get { return ResourceManager.GetString("ExportProjectWithSessionCompleted", resourceCulture); }
        }

        internal static string InvalidCharacters
        {
            get { return ResourceManager.GetString("InvalidCharacters", resourceCulture); }
        }

        internal static string InvalidDirectoryPath
        {
            get { return ResourceManager.GetString("InvalidDirectoryPath", resourceCulture); }
        }

        internal static string InvalidRevision
        {
            get { return ResourceManager.GetString("InvalidRevision", resourceCulture); }
        }

        internal static string IOProblem
        {
            get { return ResourceManager.GetString("IOProblem", resourceCulture); }
        }

        internal static string MissingPath
        {
            get { return ResourceManager.GetString("MissingPath", resourceCulture); }
        }

        internal static string NotSupportedPath
        {
            get { return ResourceManager.GetString("NotSupportedPath", resourceCulture); }
        }

        internal static string OverrideFolder
        {
            get { return ResourceManager.GetString("OverrideFolder", resourceCulture); }
        }

        internal static string PathTooLong
        {
            get { return ResourceManager.GetString("PathTooLong", resourceCulture); }
        }

        internal static string ProjectFileExtensionProblem
        {
            get { return ResourceManager.GetString("ProjectFileExtensionProblem", resourceCulture); }
        }

        internal static string ProjectRenameProblem
        {
            get { return ResourceManager.GetString("ProjectRenameProblem", resourceCulture); }
        }

        internal static string ResourceLimitReached
        {
            get { return ResourceManager.GetString("ResourceLimitReached", resourceCulture); }
        }

        internal static string SecurityProblem
        {
            get { return ResourceManager.GetString("SecurityProblem", resourceCulture); }
        }

        internal static string UnauthorizedAccess
        {
            get { return ResourceManager.GetString("UnauthorizedAccess", resourceCulture); }
        }

    }
}

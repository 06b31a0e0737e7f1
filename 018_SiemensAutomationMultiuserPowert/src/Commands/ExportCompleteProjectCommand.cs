/*
 * Validate requires a server URL, a project name and a target path. Operate then exports into the
 * project's own folder under that path. An existing folder is deleted first, after a Y key press
 * or with -f. The export itself runs with no cancellation and no progress display. Exceptions are
 * turned into Powertools exceptions with error codes, and success is logged with the project name
 * and the folder.
 */
using System;
using System.IO;
using System.Threading;
using Siemens.Automation.Multiuser.Communication;
using Siemens.Automation.Multiuser.Communication.Utilities;
using Siemens.Automation.Multiuser.Powertools.Commands.Arguments;
using Siemens.Automation.Multiuser.Powertools.Exceptions;
using Siemens.Automation.Multiuser.Powertools.Resources;
using Siemens.Automation.Multiuser.Powertools.Utilities;
using ArgumentException = Siemens.Automation.Multiuser.Powertools.Exceptions.ArgumentException;

namespace Siemens.Automation.Multiuser.Powertools.Commands
{
    /// <summary>
    /// "project export -m": writes the server project into &lt;path&gt;\&lt;project&gt; in the form
    /// "project import" takes back (its info file, its revisions and its database), asking before an
    /// existing folder is replaced.
    /// </summary>
    internal class ExportCompleteProjectCommand : TemplateCommand
    {
        private readonly IProjectArgument m_ProjectArgument;
        private readonly string m_LocalPath;
        private readonly bool m_IsForced;

        public ExportCompleteProjectCommand(ICommunicationFacade communicationFacade, ILogger logger, IServerArgument serverArgument,
            IProjectArgument projectArgument, string localPath, bool isForced)
            : base(communicationFacade, logger, serverArgument)
        {
            m_ProjectArgument = projectArgument;
            m_LocalPath = localPath;
            m_IsForced = isForced;
        }

        internal override void Validate()
        {
            ServerArgument.Validate();
            m_ProjectArgument.Validate();
            // Only null or empty are rejected; the path is not checked for existence or form here.
            if (string.IsNullOrEmpty(m_LocalPath))
            {
                throw new ArgumentException(ExportProjectCommand.MissingPath + " " + InformMessages.Help, ErrorCode.MissingArgument);
            }
        }

        internal override void Operate()
        {
            var projectName = m_ProjectArgument.ProjectName;
            // For example, a path of C:\exports and a project named Line1 give C:\exports\Line1.
            var projectPath = Path.Combine(m_LocalPath, projectName);
            if (Directory.Exists(projectPath))
            {
                if (!m_IsForced)
                {
                    Console.Out.WriteLine(ExportProjectCommand.OverrideFolder + " " + InformMessages.PressYKeyToContinue);
                    // ReadKey(true) does not echo the key. ConsoleKey.Y matches both y and Y, and
                    // any other key cancels with NotConfirmed.
                    if (Console.ReadKey(true).Key != ConsoleKey.Y)
                    {
                        throw new OperationException(InformMessages.OperationCancelled, ErrorCode.NotConfirmed);
                    }
                }

                // The old folder is deleted before the server is contacted, so the export writes
                // into a folder that does not exist yet.
                DeleteDirectory(projectPath);
            }

            var serverAddress = new ServerAddress(new Uri(ServerArgument.ServerUri), null);
            var projectAddress = new ProjectAddress(projectName, serverAddress);
            try
            {
                // CancellationToken.None means nothing on this side can cancel the export. The
                // Progress instance has no handler, so progress reports are dropped.
                CommunicationFacade.ExportProject(projectAddress, new DirectoryInfo(projectPath), CancellationToken.None, new Progress<string>());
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
                throw new NotFoundItemException(string.Format(InformMessages.ProjectNotDefined, projectName), e, ErrorCode.ProjectNotFound);
            }
            catch (AccessDeniedException e)
            {
                throw new ServerAccessDeniedException(e);
            }
            catch (SecurityNegotiationFailedException e)
            {
                throw new MultiuserServerException(InformMessages.SecurityNegotiationFailed, e, ErrorCode.SecurityNegotiationFailed);
            }
            catch (ResourceLimitReachedException e)
            {
                throw new MultiuserServerException(ExportProjectCommand.ResourceLimitReached, e, ErrorCode.ResourceLimitReached);
            }
            catch (OperationCanceledException e)
            {
                // The facade can still end with a cancellation of its own, which is reported as
                // OperationCancelled.
                throw new MultiuserServerException(InformMessages.OperationCancelled, e, ErrorCode.OperationCancelled);
            }
            catch (FileAccessException e)
            {
                // The inner exception is reported when there is one, since it holds the underlying
                // file-system error.
                throw new FileOperationException(e.InnerException ?? e);
            }
            catch (IOException e)
            {
                // Any other I/O failure during the export is reported as IOProblem.
                throw new MultiuserServerException(ExportProjectCommand.IOProblem, e, ErrorCode.IOProblem);
            }

            Logger.Info(string.Format(ExportProjectCommand.ExportProjectCompleted, projectName, projectPath));
        }

        private static void DeleteDirectory(string path)
        {
            try
            {
                // Passing true deletes the folder's contents as well; without it a non-empty
                // folder would throw.
                FileSystemExceptionHandler.TryAction(() => Directory.Delete(path, true));
            }
            catch (FileAccessException e)
            {
                // A failed cleanup becomes an ArgumentException with the IOProblem code, and the
                // export is not attempted.
                throw new ArgumentException(ExportProjectCommand.CleanupError, e, ErrorCode.IOProblem);
            }
        }
    }
}

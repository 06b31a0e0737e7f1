/*
 * Uploads a local project directory to the multiuser server as a new project. Validate checks the
 * server argument and that a path was given. Operate then requires the directory to exist, takes
 * the directory's own name as the project name, builds an initial comment and passes it as JSON to
 * ImportProject. Each communication exception is rethrown as the matching Powertools exception
 * with an error code, and completion is logged only when the import returns normally.
 */
using System;
using System.IO;
using System.Threading;
using Siemens.Automation.Multiuser.Communication;
using Siemens.Automation.Multiuser.Communication.Utilities;
using Siemens.Automation.Multiuser.Powertools.Exceptions;
using Siemens.Automation.Multiuser.Powertools.Resources;
using Siemens.Automation.Multiuser.Powertools.Utilities;
using Siemens.Automation.Multiuser.Powertools.Utilities.Common;
using ArgumentException = Siemens.Automation.Multiuser.Powertools.Exceptions.ArgumentException;
using Newtonsoft.Json;

namespace Siemens.Automation.Multiuser.Powertools.Commands
{
    internal class ImportProjectCommand : TemplateCommand
    {
        private readonly string m_Path;

        /// <summary>
        /// Defaults written into the initial comment of every imported project.
        /// </summary>
        private const string m_DefaultText = "Initial Upload";
        private const string m_DefaultVersion = "<unknown>";

        public ImportProjectCommand(ICommunicationFacade communicationFacade, ILogger logger, Arguments.IServerArgument serverArgument, string sourcePath) : base(communicationFacade, logger, serverArgument)
        {
            this.m_Path = sourcePath;
        }

        /// <summary>
        /// Runs before Operate; a missing path fails here with MissingArgument, while a path that
        /// does not exist fails later with DirectoryNotFound.
        /// </summary>
        internal override void Validate()
        {
            ServerArgument.Validate();
            ValidateLocalPath();
        }

        internal override void Operate()
        {
            ImportServerProject();
        }

        private void ImportServerProject()
        {
            var archiveImportCompleted = false;

            // Checked outside the try, so this exception reaches the caller as thrown rather than
            // through the mappings below.
            if (!Directory.Exists(m_Path))
            {
                throw new PowertoolsException(InformMessages.DirectoryNotFound, null, ErrorCode.DirectoryNotFound);
            }

            var directory = new DirectoryInfo(m_Path);
            // The last path segment becomes the project name; for example, a path ending in \Line1
            // imports a project named Line1 on the server.
            var projectName = directory.Name;

            try
            {
                // Validated inside the try, so any exception it raises that matches a catch below
                // is mapped in the same way as the server's own exceptions.
                Utilities.Common.Validator.ValidateProjectName(projectName);
                var serverAddress = new ServerAddress(new Uri(ServerArgument.ServerUri), null);
                var projectAddress = new ProjectAddress(projectName, serverAddress);
                var comment = GetComment();
                
                // CancellationToken.None and a progress reporter with no handler are passed, so
                // the import cannot be cancelled from here and its progress messages are not
                // shown.
                CommunicationFacade.ImportProject(projectAddress, m_Path, JsonConvert.SerializeObject(comment), CancellationToken.None, new Progress<string>());
                archiveImportCompleted = true;
            }
            catch (ServerUnreachableException exception)
            {
                throw new ServerNotReachableException(exception);
            }
            catch (ServerFaultException fe)
            {
                throw new ServerProblemException(fe);
            }
            catch (ProjectExistsException exception)
            {
                throw new FoundItemException(projectName, exception, ErrorCode.ProjectAlreadyExists);
            }
            catch (ResourceLimitReachedException exception)
            {
                throw new MultiuserServerException(InformMessages.ResourceLimitReached, exception,
                    ErrorCode.ResourceLimitReached);
            }
            catch (ProjectNameTooLongException exception)
            {
                throw new ProjectNameLengthException(projectName, exception, ErrorCode.ProjectNameTooLong);
            }
            catch (ProjectNameHasInvalidChars exception)
            {
                throw new ProjectNameInvalidCharsException(projectName, exception, ErrorCode.ProjectNameHasInvalidChars);
            }
            catch (ProjectNotFoundException exception)
            {
                throw new NotFoundItemException(string.Format(InformMessages.ProjectNotDefined, projectName), exception,
                    ErrorCode.ProjectNotFound);
            }
            catch (OperationCanceledException exception)
            {
                throw new MultiuserServerException(InformMessages.OperationCancelled, exception,
                    ErrorCode.OperationCancelled);
            }
            catch (DirectoryNotFoundException exception)
            {
                throw new DirectoryException(exception, ErrorCode.InvalidArgument);
            }
            catch (ProjectLockRequiredException exception)
            {
                throw new MultiuserServerException(InformMessages.ProjectLockRequired, exception,
                    ErrorCode.InvalidArgument);
            }
            catch (ProjectRevisionNotFoundException exception)
            {
                throw new ProjectRevisionException(exception);
            }
            catch (ProjectFileNotFoundException exception)
            {
                throw new ProjectFileMissingException(exception);
            }
            catch (AccessDeniedException)
            {
                // The original exception is not attached here.
                throw new ServerAccessDeniedException();
            }
            catch (FileAccessException exception)
            {
                // Passes on the cause held inside FileAccessException rather than the
                // FileAccessException itself.
                throw new FileOperationException(exception.InnerException);
            }
            catch (ProjectInformationFileException exception)
            {
                // Only the message of the server-side exception is carried over.
                throw new ProjectInformationException(exception.Message);
            }
            finally
            {
                // No failure message is logged here; errors surface only through the rethrown
                // exceptions.
                if (archiveImportCompleted)
                {
                    Logger.Info(InformMessages.ImportingServerProjectCompleted);
                }
            }
        }

        private Comment GetComment()
        {
            // Initial comment: both flags off, a placeholder version, the current user and
            // machine, and the local time converted from UTC, unlike the UTC stamp the
            // commissioning command writes.
            return new Comment
            {
                UserName = Environment.UserName,
                DateTime = TimeZone.CurrentTimeZone.ToLocalTime(DateTime.UtcNow),
                EnableCommissionining = "False",
                EnableDivergentData = "False",
                ProjectVersion = m_DefaultVersion,
                Text = m_DefaultText,
                ComputerName = Environment.MachineName
            };
        }

        private void ValidateLocalPath()
        {
            if (string.IsNullOrEmpty(m_Path))
            {
                throw new ArgumentException(InformMessages.MissingPath + " " + InformMessages.Help, ErrorCode.MissingArgument);
            }
        }

    }
}

/*
 * Maps exceptions raised while rolling back a project to the tool's own exception types, each
 * carrying a user message and an ErrorCode. TranslateRollbackProjectException casts its input to
 * dynamic so the runtime picks the Convert overload that best matches the exception's actual type.
 * An exception with no closer overload comes back unchanged through the Exception fallback. A
 * RollbackException is unwrapped one level, and its inner exception is dispatched the same way to
 * a ConvertRollbackInnerException overload, which maps file-system, access and argument failures.
 * Some overloads put the project name into the message, so every Convert takes it.
 */
using System;
using System.IO;
using System.Security;
using System.Diagnostics.CodeAnalysis;
using Siemens.Automation.Multiuser.Administration;
using Siemens.Automation.Multiuser.Powertools.Exceptions;
using Siemens.Automation.Multiuser.Powertools.Resources;
using ArgumentException = Siemens.Automation.Multiuser.Powertools.Exceptions.ArgumentException;
using IOException = System.IO.IOException;

namespace Siemens.Automation.Multiuser.Powertools.Commands
{
    internal static class RollbackProjectCommandExceptionTranslator
    {
        public static Exception TranslateRollbackProjectException(Exception ex, string projectName)
        {
            // Without the dynamic local, overload resolution would happen at compile time on the
            // declared type Exception and always reach the fallback. Binding at runtime lets, for
            // example, a ProjectNotFoundAdministrationException reach its own overload.
            dynamic exception = ex;
            return Convert(exception, projectName);
        }

        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "projectName", Justification = "Cannot be removed, because method is invoked using 'dynamic'")]
        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "ex", Justification = "Cannot be removed, because method is invoked using 'dynamic'")]
        static Exception Convert(Exception ex, string projectName)
        {
            // Fallback for any type without a closer overload, so unmapped failures propagate as
            // they were thrown.
            return ex;
        }

        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "projectName", Justification = "Cannot be removed, because method is invoked using 'dynamic'")]
        static Exception Convert(RollbackException ex, string projectName)
        {
            // A RollbackException with no inner cause is returned as is. Otherwise the result
            // depends only on the inner exception's runtime type, and the RollbackException itself
            // is not kept in the result.
            return ex.InnerException == null ? ex : ConvertRollbackInnerException((dynamic)ex.InnerException);
        }

        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "projectName", Justification = "Cannot be removed, because method is invoked using 'dynamic'")]
        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "ex", Justification = "Cannot be removed, because method is invoked using 'dynamic'")]
        static Exception Convert(ProjectLockAcquisitionException ex, string projectName)
        {
            // The lock failure becomes a server exception with a fixed message, and the original
            // exception is not attached as an inner exception.
            return new MultiuserServerException(RollbackProjectCommand.FailedLockingProject, ErrorCode.FailedLockingProject);
        }

        static Exception ConvertRollbackInnerException(UnauthorizedAccessException ex)
        {
            return new AuthorizationException(RollbackProjectCommand.UnauthorizedAccess, ex, ErrorCode.SecurityProblem);
        }

        /// <summary>
        /// PathTooLongException and DirectoryNotFoundException derive from IOException, but the
        /// runtime binder prefers their more specific overloads below. This overload therefore
        /// handles only the remaining I/O failures.
        /// </summary>
        static Exception ConvertRollbackInnerException(IOException ex)
        {
            return new MultiuserServerException(RollbackProjectCommand.IOProblem, ex, ErrorCode.IOProblem);
        }

        static Exception ConvertRollbackInnerException(SecurityException ex)
        {
            return new MultiuserServerException(RollbackProjectCommand.SecurityProblem, ex, ErrorCode.SecurityProblem);
        }

        /// <summary>
        /// Invalid characters in a path surface as System.ArgumentException. The result is the
        /// tool's own ArgumentException, imported by alias at the top, with an InvalidArgument
        /// code.
        /// </summary>
        static Exception ConvertRollbackInnerException(System.ArgumentException ex)
        {
            return new ArgumentException(RollbackProjectCommand.InvalidCharacters, ex.InnerException, ErrorCode.InvalidArgument);
        }

        static Exception ConvertRollbackInnerException(PathTooLongException ex)
        {
            return new ArgumentException(RollbackProjectCommand.PathTooLong, ex.InnerException, ErrorCode.InvalidArgument);
        }

        static Exception ConvertRollbackInnerException(DirectoryNotFoundException ex)
        {
            return new ArgumentException(RollbackProjectCommand.DirectoryNotAvailable, ex.InnerException, ErrorCode.DirectoryNotFound);
        }

        static Exception ConvertRollbackInnerException(NotSupportedException ex)
        {
            return new ArgumentException(RollbackProjectCommand.NotSupportedPath, ex.InnerException, ErrorCode.InvalidArgument);
        }

        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "projectName", Justification = "Cannot be removed, because method is invoked using 'dynamic'")]
        static Exception Convert(ServerUnreachableAdministrationException exception, string projectName)
        {
            // Server reachability and server-fault failures are wrapped whole in the tool's
            // dedicated exception types, without a project-specific message.
            return new ServerNotReachableException(exception);
        }

        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "projectName", Justification = "Cannot be removed, because method is invoked using 'dynamic'")]
        static Exception Convert(ServerFaultAdministrationException exception, string projectName)
        {
            return new ServerProblemException(exception);
        }

        static Exception Convert(ProjectNotFoundAdministrationException exception, string projectName)
        {
            // projectName is passed as the first format argument to the ProjectNotDefined resource
            // text.
            var message = String.Format(InformMessages.ProjectNotDefined, projectName);
            return new NotFoundItemException(message, exception, ErrorCode.ProjectNotFound);
        }

        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "projectName", Justification = "Cannot be removed, because method is invoked using 'dynamic'")]
        static Exception Convert(WorkspaceNotFoundAdministrationException exception, string projectName)
        {
            var message = String.Format(InformMessages.SessionNotDefined, 0);
            return new NotFoundItemException(message, exception, ErrorCode.WorkspaceNotFound);
        }

        static Exception Convert(ProjectLockRequiredAdministrationException exception, string projectName)
        {
            // Same shape as the project-not-found case, but the text comes from the
            // RollbackProjectCommand resources and the code is ProjectLockRequired.
            var message = String.Format(RollbackProjectCommand.ProjectLockNotAvailable, projectName);
            return new NotFoundItemException(message, exception, ErrorCode.ProjectLockRequired);
        }

        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "ex", Justification = "Cannot be removed, because method is invoked using 'dynamic'")]
        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "projectName", Justification = "Cannot be removed, because method is invoked using 'dynamic'")]
        static Exception Convert(OperationCanceledException exception, string projectName)
        {
            return new MultiuserServerException(InformMessages.OperationCancelled, exception, ErrorCode.OperationCancelled);
        }

        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "projectName", Justification = "Cannot be removed, because method is invoked using 'dynamic'")]
        static Exception Convert(DirectoryNotFoundException exception, string projectName)
        {
            // A DirectoryNotFoundException thrown directly, not wrapped in a RollbackException,
            // maps to the same message and code as the wrapped case above. Here the exception
            // itself is kept as the inner one.
            return new ArgumentException(RollbackProjectCommand.DirectoryNotAvailable, exception, ErrorCode.DirectoryNotFound);
        }

        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "projectName", Justification = "Cannot be removed, because method is invoked using 'dynamic'")]
        static Exception Convert(ResourceLimitReachedAdministrationException exception, string projectName)
        {
            return new MultiuserServerException(RollbackProjectCommand.ResourceLimitReached, exception, ErrorCode.ResourceLimitReached);
        }
    }
}

/*
 * Maps an exception caught around a service call to one of the facade's
 * CommunicationFaultException types through a single pattern switch. Its cases are tried top to
 * bottom, so the typed faults are matched before the untyped FaultException and the general
 * CommunicationException they derive from. Typed faults build their messages from the fault's
 * Detail and use null-conditional access so that a fault sent without detail still translates. The
 * helpers pick the exception for argument faults, test untyped faults for a refused permission and
 * format lists of version numbers.
 */
using System;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Security;
using Siemens.Automation.Portal.Server.ServiceContract;
using Siemens.Automation.Project.Server.ServiceContract;

namespace Siemens.Automation.Multiuser.Communication.Facade
{
    /// <summary>
    /// Turns what a WCF call throws into the facade's exceptions: each fault a server sends into
    /// the exception of its meaning, a refused or lost connection into ServerUnreachableException.
    /// Anything else is left as it is (null).
    /// </summary>
    internal static class FaultTranslator
    {
        public static CommunicationFaultException Translate(Exception e)
        {
            switch (e)
            {
                // An exception that has already been translated comes back as the same object, so
                // passing a result through Translate a second time changes nothing.
                case CommunicationFaultException known:
                    return known;

                // Repository faults
                case FaultException<ProjectNotFoundFault> f:
                    // Detail may be null; the null-conditional access then puts an empty name in
                    // the message instead of throwing, giving The project '' does not exist.
                    return new ProjectNotFoundException($"The project '{f.Detail?.Name}' does not exist.", e);
                case FaultException<ProjectExistsFault> f:
                    return new ProjectExistsException($"The project '{f.Detail?.Name}' exists already.", e);
                case FaultException<ProjectNameTooLongFault> f:
                    return new ProjectNameTooLongException($"The project name '{f.Detail?.Name}' is longer than {f.Detail?.MaximumNameLength} characters.", e);
                case FaultException<MaxProjectsLimitReachedFault> f:
                    // Both server-wide limits share ResourceLimitReachedException with the
                    // workspace and transfer limits below, and only the message tells them apart.
                    return new ResourceLimitReachedException($"The server holds the most projects it may ({f.Detail?.MaxProjectNumber}).", e);
                case FaultException<MaxRunningProjectsLimitReachedFault> f:
                    return new ResourceLimitReachedException($"The server runs the most projects it may at once ({f.Detail?.MaxRunningProjectNumber}).", e);
                case FaultException<InvalidTransitionRequestFault> f:
                    return new ProjectInUseException($"The project's state ({f.Detail?.CurrentState}) does not allow the request.", e);
                case FaultException<UnsupportedProjectContractVersionFault> f:
                    // Join renders the supported versions, so {14, 15, 30} reads "14, 15, 30", and
                    // a missing array leaves that part of the message empty.
                    return new BadRequestException($"The server does not support project contract version {f.Detail?.RequestedVersion}; it supports {Join(f.Detail?.SupportedVersions)}.", e);
                case FaultException<PortalServerTooBusyFault> f:
                    // Uses the server's own text and falls back to the WCF fault message when
                    // Detail or its message is null.
                    return new ServerTooBusyException(f.Detail?.ExceptionMessage ?? e.Message, e);
                case FaultException<InvalidPortalArgumentFault> f:
                    // Portal and project argument faults share one helper, which chooses the
                    // exception from the exception type name the server reports.
                    return TranslateInvalidArgument(f.Detail?.ExceptionType, f.Detail?.ExceptionMessage, e);
                case FaultException<PortalUserRoleFault> f:
                    return new UserInvalidRoleException(f.Detail?.Message ?? e.Message, e);
                case FaultException<UnknownPortalUserFault> f:
                    return new UnknownUserException(f.Detail?.Message ?? e.Message, e);
                // The fault's detail is not read here; the message is always the same.
                case FaultException<RemovePortalAccessRuleFault> _:
                    return new InvalidUserException("The user may not be removed from the role.", e);

                // Project server faults
                case FaultException<WorkspaceNotFoundFault> f:
                    return new WorkspaceNotFoundException($"The workspace {f.Detail?.Id} does not exist.", e);
                case FaultException<WorkspaceCustomdataTicketOutdatedFault> f:
                    return new WorkspaceCustomdataTicketOutdatedException($"The custom data of workspace {f.Detail?.Id} changed since its ticket was read.", e);
                case FaultException<MaxWorkspaceLimitReachedFault> f:
                    return new ResourceLimitReachedException($"The project holds the most workspaces it may ({f.Detail?.Limit}).", e);
                case FaultException<DownloadOperationLimitReachedFault> f:
                    return new ResourceLimitReachedException($"The project runs the most downloads it may at once ({f.Detail?.MaxDownloadNumber}).", e);
                case FaultException<UploadOperationLimitReachedFault> f:
                    return new ResourceLimitReachedException($"The project runs the most uploads it may at once ({f.Detail?.MaxUploads}).", e);
                case FaultException<ProjectLockRequiredFault> f:
                    return new ProjectLockRequiredException($"Workspace {f.Detail?.WorkspaceId} does not hold the project lock.", e);
                case FaultException<RevisionNotFoundFault> f:
                    return new RevisionNotFoundException($"Revision {f.Detail?.Revision} does not exist on the server.", e);
                case FaultException<RevisionAccessFault> f:
                    return new RevisionAccessException(f.Detail?.Message ?? e.Message, e);
                case FaultException<DeltaPathTooLongFault> f:
                    return new TransferPathTooLongException($"The path '{f.Detail?.Path}' is too long for the server.", e);
                // These three transfer faults carry no detail that is used, and all of them become
                // the generic ServerFaultException with a fixed message.
                case FaultException<DeltaStreamInterruptedFault> _:
                    return new ServerFaultException("The transfer stream was interrupted.", e);
                case FaultException<OperationNotRunningFault> _:
                    return new ServerFaultException("No transfer of this workspace is running on the server.", e);
                case FaultException<DuplicateSessionFault> _:
                    return new ServerFaultException("A transfer of this workspace is running already.", e);
                case FaultException<DatabaseFileNotFoundFault> f:
                    return new ProjectFileNotFoundException($"The database of project '{f.Detail?.ProjectName}' is missing on the server.", e);
                case FaultException<IncompatibleTransferOptionsFault> f:
                    return new BadRequestException($"The server does not support the transfer options ({f.Detail?.Incompatibilities}).", e);
                case FaultException<UnsupportedTransferContractVersionFault> f:
                    return new BadRequestException($"The server does not support the transfer version; it supports {Join(f.Detail?.SupportedVersions)}.", e);
                case FaultException<ProjectServerTooBusyFault> f:
                    return new ServerTooBusyException(f.Detail?.ExceptionMessage ?? e.Message, e);
                case FaultException<InvalidProjectArgumentFault> f:
                    return TranslateInvalidArgument(f.Detail?.ExceptionType, f.Detail?.ExceptionMessage, e);
                case FaultException<ProjectUserRoleFault> f:
                    return new UserInvalidRoleException(f.Detail?.Message ?? e.Message, e);
                case FaultException<UnknownProjectUserFault> f:
                    return new UnknownUserException(f.Detail?.Message ?? e.Message, e);
                case FaultException<RemoveProjectAccessRuleFault> _:
                    return new InvalidUserException("The user may not be removed from the role.", e);

                // Security and transport
                case SecurityAccessDeniedException _:
                    return new AccessDeniedException(e.Message, e);
                case SecurityNegotiationException _:
                    return new SecurityNegotiationFailedException(e.Message, e);
                case MessageSecurityException _:
                    return new SecurityNegotiationFailedException(e.Message, e);
                // FaultException<T> derives from FaultException, so any typed fault not listed
                // above also lands here. It becomes AccessDeniedException when its code chain or
                // message shows a refused permission and ServerFaultException otherwise.
                case FaultException f when IsAccessDenied(f):
                    return new AccessDeniedException(f.Message, e);
                case FaultException f:
                    return new ServerFaultException(f.Message, e);
                // The type is written out in full because the unqualified name in this namespace
                // refers to the facade's exception used above. It must come before
                // CommunicationException, from which WCF's busy exception derives.
                case System.ServiceModel.ServerTooBusyException _:
                    return new ServerTooBusyException(e.Message, e);
                // Any WCF communication failure left after the fault, security and busy cases
                // counts as an unreachable server.
                case CommunicationException _:
                    return new ServerUnreachableException(e.Message, e);
                // A timeout is reported the same way as a lost connection, so callers cannot tell
                // a slow server from one that is gone.
                case TimeoutException _:
                    return new ServerUnreachableException(e.Message, e);
                case System.Net.Sockets.SocketException _:
                    // Mono's net.tcp channel lets a refused or broken connection through as is.
                    return new ServerUnreachableException(e.Message, e);
                case System.Net.WebException _:
                    // Mono's http channel lets a refused or dropped connection through as is.
                    return new ServerUnreachableException(e.Message, e);
                // Unrecognised exceptions reach this case and yield null, and so does a null
                // argument, because type patterns never match null.
                default:
                    return null;
            }
        }

        /// <summary>
        /// A refused permission demand in the service (the caller lacks the role) comes back as an
        /// untyped fault.
        /// </summary>
        private static bool IsAccessDenied(FaultException fault)
        {
            // Walks the fault code and then each subcode in turn; for example, a code whose
            // subcode is named AccessDenied matches on the second step. Names are compared
            // case-sensitively.
            var code = fault.Code;
            while (code != null)
            {
                if (code.Name == "AccessDenied" || code.Name == "FailedAuthentication")
                {
                    return true;
                }
                code = code.SubCode;
            }
            // Without a matching code, falls back to a case-insensitive search of the message for
            // any of three phrases.
            return fault.Message.IndexOf("PrincipalPermission", StringComparison.OrdinalIgnoreCase) >= 0
                   || fault.Message.IndexOf("principal permission", StringComparison.OrdinalIgnoreCase) >= 0
                   || fault.Message.IndexOf("Access is denied", StringComparison.OrdinalIgnoreCase) >= 0;
        }

        /// <summary>
        /// Only a reported type of exactly RevisionAccessException, compared case-sensitively, gets
        /// its own exception, and the server's message is then taken as the folder name. Any other
        /// type, null included, becomes BadRequestException.
        /// </summary>
        private static CommunicationFaultException TranslateInvalidArgument(string exceptionType, string exceptionMessage, Exception e)
        {
            if (exceptionType == "RevisionAccessException")
            {
                return new RevisionAccessException($"The revision folder '{exceptionMessage}' cannot be accessed.", e);
            }
            // Falls back to the WCF message when the server sent no message of its own.
            return new BadRequestException(exceptionMessage ?? e.Message, e);
        }

        /// <summary>
        /// Formats version numbers for the fault messages: {15, 30} gives "15, 30", while a null or
        /// empty array gives an empty string.
        /// </summary>
        private static string Join(int[] values)
        {
            return values == null ? string.Empty : string.Join(", ", values.Select(x => x.ToString()));
        }
    }
}

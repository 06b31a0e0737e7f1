/*
 * Maps communication faults to administration exceptions. The public extension casts to dynamic,
 * so the Convert overload is chosen from the exception's runtime type. Each specific overload
 * builds a new exception with an empty message and the fault as its inner exception. Any fault
 * type without its own overload falls through to the base overload and comes back unchanged.
 */
namespace Siemens.Automation.Multiuser.Administration
{
    using Siemens.Automation.Multiuser.Communication;
    using System;
    using System.Diagnostics.CodeAnalysis;

    internal static class ExceptionConverter
    {
        /// <summary>
        /// The result is either a new AdministrationException or ex itself, which is why its
        /// declared type is only Exception.
        /// </summary>
        [SuppressMessage("Siemens.Design", "DES1002:DoNotWriteToStaticFields", Justification = "False positive.")]
        public static Exception ToAdministrationException(this CommunicationFaultException ex)
        {
            // Without the dynamic cast the compiler would always bind to the
            // CommunicationFaultException overload and nothing would be converted; a subclass of a
            // mapped fault gets the closest matching overload at runtime.
            return Convert((dynamic)ex);
        }

        // Only some exceptions are converted to the corresponding AdministrationException
        private static Exception Convert(CommunicationFaultException ex)
        {
            // Returning the fault itself is why this overload is typed Exception rather than
            // AdministrationException.
            return ex;
        }

        // Exception
        private static AdministrationException Convert(ServerUnreachableException ex)
        {
            // The empty message leaves the wrapped fault, kept as the inner exception, to carry
            // the details.
            return new ServerUnreachableAdministrationException(string.Empty, ex);
        }

        private static AdministrationException Convert(ServerFaultException ex)
        {
            return new ServerFaultAdministrationException(string.Empty, ex);
        }

        private static AdministrationException Convert(ServerTooBusyException ex)
        {
            return new ServerTooBusyAdministrationException(string.Empty, ex);
        }

        private static AdministrationException Convert(ProjectInUseException ex)
        {
            return new ProjectInUseAdministrationException(string.Empty, ex);
        }

        private static AdministrationException Convert(ProjectLockRequiredException ex)
        {
            return new ProjectLockRequiredAdministrationException(string.Empty, ex);
        }

        private static AdministrationException Convert(ProjectNotFoundException ex)
        {
            return new ProjectNotFoundAdministrationException(string.Empty, ex);
        }

        private static AdministrationException Convert(AccessDeniedException ex)
        {
            return new AccessDeniedAdministrationException(string.Empty, ex);
        }

        private static AdministrationException Convert(SecurityNegotiationFailedException ex)
        {
            return new SecurityNegotiationFailedAdministrationException(string.Empty, ex);
        }

        private static AdministrationException Convert(WorkspaceNotFoundException ex)
        {
            return new WorkspaceNotFoundAdministrationException(string.Empty, ex);
        }

        // User
        private static AdministrationException Convert(UserInvalidRoleException ex)
        {
            return new UserInvalidRoleAdministrationException(string.Empty, ex);
        }

        private static AdministrationException Convert(UnknownUserException ex)
        {
            // Unknown users and invalid users both become InvalidUserAdministrationException, so
            // callers cannot tell the two apart by type.
            return new InvalidUserAdministrationException(string.Empty, ex);
        }

        private static AdministrationException Convert(InvalidUserException ex)
        {
            return new InvalidUserAdministrationException(string.Empty, ex);
        }

        // Revision
        private static AdministrationException Convert(ResourceLimitReachedException ex)
        {
            return new ResourceLimitReachedAdministrationException(string.Empty, ex);
        }

        private static AdministrationException Convert(RevisionNotFoundException ex)
        {
            // A missing revision is reported as RevisionUnavailableException, whose name does not
            // follow the pattern of the other targets.
            return new RevisionUnavailableException(string.Empty, ex);
        }

        private static AdministrationException Convert(RevisionAccessException ex)
        {
            return new RevisionAccessAdministrationException(string.Empty, ex);
        }

        private static AdministrationException Convert(TransferPathTooLongException ex)
        {
            return new TransferPathTooLongAdministrationException(string.Empty, ex);
        }
    }
}

/*
 * Supplies the error texts of the administration views as static properties, each returning a
 * fixed English sentence that is the same in every UI culture. No text contains a format
 * placeholder, so each is shown as it stands or has detail joined after it; AccessDeniedAddingUser
 * and FileSystemError end in a colon for that.
 */
namespace Siemens.Automation.Portal.Server.Administration.Resources
{
    /// <summary>
    /// The error texts of the administration views. No resource file was shipped; these are the
    /// plain words their names give.
    /// </summary>
    public static class ErrorMessages
    {
        public static string UnknownError => "An unknown error occurred.";
        public static string AccessDenied => "Access denied.";
        /// <summary>
        /// Ends in a colon without a space, so a name joined straight onto it would touch the
        /// colon; a line break or separator has to come from the joining code.
        /// </summary>
        public static string AccessDeniedAddingUser => "Access denied. The following users could not be added:";
        public static string InvalidUser => "The user is not valid.";
        public static string ProjectInUse => "The project is in use.";
        public static string ProjectLockRequired => "The project must be locked for this operation.";
        public static string ProjectNotFound => "The project was not found.";
        public static string SecurityNegotiationFailed => "The secure connection to the server could not be established.";
        public static string ServerFault => "The server reported an error.";
        public static string ServerUnreachable => "The server cannot be reached.";
        public static string UserInvalidRole => "The user has no valid role for this operation.";
        public static string WorkspaceNotFound => "The session was not found.";
        public static string FailedToAcquireProjectLock => "The project lock could not be acquired.";
        public static string RevisionUnavailable => "The revision is not available.";
        public static string RollbackFailed => "The rollback failed.";
        public static string HistoryExportFailed => "The history could not be exported.";
        public static string ResourceLimitReached => "The server has reached a resource limit.";
        public static string InvalidChangeData => "The change data is not valid.";
        /// <summary>
        /// Ends with a colon and a space: appending "disk full" gives "A file system error
        /// occurred: disk full", while shown alone the text ends in that dangling colon.
        /// </summary>
        public static string FileSystemError => "A file system error occurred: ";
        public static string RevisionInUse => "The revision is in use.";
        public static string ServerTooBusy => "The server is too busy. Try again later.";
        public static string TransferPathTooLong => "The transfer path is too long.";
        public static string AccessDeniedToTargetPath => "Access to the target path is denied.";
        public static string ProjectLocked => "The project is locked.";
        public static string RollbackToLowerVersion => "A rollback to a revision of a lower version is not possible.";
    }
}

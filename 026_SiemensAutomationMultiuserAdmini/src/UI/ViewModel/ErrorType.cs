namespace Siemens.Automation.Multiuser.Administration.UI.ViewModel
{
    /// <summary>
    /// Specifies the error that occured.
    /// </summary>
    public enum ErrorType
    {
        /// <summary>
        /// Unknown error type
        /// </summary>
        Unknown,

        /// <summary>
        /// Access was denied
        /// </summary>
        AccessDenied,

        /// <summary>
        /// Access was denied while adding a new user for a project
        /// </summary>
        AccessDeniedAddingUser,

        /// <summary>
        /// User name is invalid or password is wrong
        /// </summary>
        InvalidUser,

        /// <summary>
        /// The project that was called is opened and in use
        /// </summary>
        ProjectInUse,

        /// <summary>
        /// Opening a new project requires a lock, but it could not be locked
        /// </summary>
        ProjectLockRequired,

        /// <summary>
        /// Project was not found
        /// </summary>
        ProjectNotFound,

        /// <summary>
        /// Creating a new security session with the server failed
        /// </summary>
        SecurityNegotiationFailed,

        /// <summary>
        /// An unspecified internal error occured
        /// </summary>
        ServerFault,

        /// <summary>
        /// The server is offline
        /// </summary>
        ServerUnreachable,

        /// <summary>
        /// The user was denied the requested access because of missing user roles
        /// </summary>
        UserInvalidRole,

        /// <summary>
        /// The requested workspace could not be found
        /// </summary>
        WorkspaceNotFound,

        /// <summary>
        /// The project lock could not be acquired
        /// </summary>
        FailedToAcquireProjectLock,

        /// <summary>
        /// The given revision is not available
        /// </summary>
        RevisionUnavailable,

        /// <summary>
        /// Rollback failed because data was loaded, but it was equivalent to the old running project which means that rolling back would not change anything. Can only happen if the user aborted in the dialog.
        /// </summary>
        RollbackFailed,

        /// <summary>
        /// Filling the export queue failed for some reason
        /// </summary>
        HistoryExportFailed,

        /// <summary>
        /// The change data promised by a certain change Id is unavailable because the change was purged from the change history while the changeset with the given change was requested.
        /// </summary>
        InvalidChangeData,

        /// <summary>
        /// Resource limit reached. Another operation must be completed (or aborted) before a moveSessionArguments operation can be performed on the silent server. This situation can only occur if two or more moveSessionArguments operations are processed at the same time - which can only happen when issuing more than one moveSessionArguments operation without data on multiple connections.
        /// </summary>
        ResourceLimitReached,

        /// <summary>
        /// Exception occurred while accessing the file system.
        /// </summary>
        FileSystem,

        /// <summary>
        /// The given revision is in use.
        /// </summary>
        RevisionInUse,

        /// <summary>
        /// The server is too busy to process the request.
        /// </summary>
        ServerTooBusy,

        /// <summary>
        /// The transfer path is too long.
        /// </summary>
        TransferPathTooLong,

        /// <summary>
        /// Access to an existing target folder was denied.
        /// </summary>
        AccessDeniedToTargetPath,

        /// <summary>
        /// Project is locked.
        /// </summary>
        ProjectLocked,

        /// <summary>
        /// Rollback to a lower version failed.
        /// </summary>
        RollbackToLowerVersion
    }
}

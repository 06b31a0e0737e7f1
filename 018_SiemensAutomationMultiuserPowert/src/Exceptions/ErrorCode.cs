namespace Siemens.Automation.Multiuser.Powertools.Exceptions
{
    /// <summary>
    /// The exit codes of mupt: Program.Run returns the ErrorCode of the BaseException that ended
    /// the command, OK (0) when the command ran through.
    /// </summary>
    internal enum ErrorCode
    {
        OK = 0,
        UndefinedProblem = 1,
        UnhandledError = 2,
        InvalidArgument = 3,
        MissingArgument = 4,
        NotConfirmed = 5,
        OperationCancelled = 6,
        ServerNotReachable = 7,
        ServerProblem = 8,
        ServerAccessDenied = 9,
        SecurityNegotiationFailed = 10,
        SecurityProblem = 11,
        IOProblem = 12,
        FileAccessError = 13,
        DirectoryNotFound = 14,
        ResourceLimitReached = 15,
        ProjectNotFound = 16,
        ProjectAlreadyExists = 17,
        ProjectInUse = 18,
        ProjectLockRequired = 19,
        FailedLockingProject = 20,
        ProjectNameTooLong = 21,
        ProjectNameHasInvalidChars = 22,
        ProjectFileNotFound = 23,
        ProjectInformationError = 24,
        RevisionNotFound = 25,
        WorkspaceNotFound = 26,
        SessionFileInvalid = 27,
        UnknownUser = 28,
        UserRoleProblem = 29,
    }
}

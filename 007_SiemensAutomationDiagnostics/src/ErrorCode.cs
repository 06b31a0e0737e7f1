namespace Siemens.Automation.Diagnostics
{
    /// <summary>
    /// Constants defining errors in send operations.
    /// </summary>
    public enum ErrorCode
    {
        /// <summary>
        /// Error code for successful command execution
        /// </summary>
        Success,
        /// <summary>
        /// Error code for mutex access failed.
        /// </summary>
        MutexFailure,
        /// <summary>
        /// Error code for mutex access failure due to timeout on wait.
        /// </summary>
        MutexTimedOut,
        /// <summary>
        /// Error code for a failure on sending command and / or data to the service
        /// </summary>
        PreparationFailed,
        /// <summary>
        /// Error code for a failure in the port object (e.g. after a ReadWrite or a Wait)
        /// </summary>
        EventFailure,
        /// <summary>
        /// Error code for a response receiving timed out on the send command.
        /// </summary>
        ResponseTimeout,
        /// <summary>
        /// Error code for a failure in converting the returned response.
        /// </summary>
        ResponseMarshaling,
        /// <summary>
        /// Error code for a failure that the response of a operation was made for another call.
        /// </summary>
        /// <remarks>
        /// This error code is returned when the response range have different unique id. That happen when our event wait was aborted by a different thread
        /// and the response was changed.
        /// </remarks>
        ResponseMismatch,
    }

}

namespace Siemens.Automation.Licensing.Alm
{
    /// <summary>
    /// Return codes of the licence manager API calls, passed through unchanged as the ApiErrorCode
    /// of every AlmResult. ALME_OK is zero, so any other value means the call itself failed.
    /// </summary>
    public enum ApiErrorCode
    {
        ALME_OK = 0,
        ALME_API_FAILED_GLOBALINIT = 1,
        ALME_API_FAILED_GLOBALCLEANUP = 2,
        ALME_API_FAILED_SESSIONINIT = 3,
        ALME_API_FAILED_SESSIONCLEANUP = 4,
        ALME_API_SESSIONID_MISSING = 5,
        ALME_API_SESSIONID_UNKNOWN = 6,
        ALME_API_COULDNOT_CONNECT = 7,
        ALME_API_OUT_OF_MEMORY = 8,
        ALME_API_OPERATION_TIMEDOUT = 9,
        ALME_API_FUNCTION_NOT_FOUND = 10,
        ALME_API_ABORTED = 11,
        ALME_API_BAD_FUNCTION_ARGUMENT = 12,
        ALME_API_UNKNOWN_OPTION = 13,
        ALME_API_SEND_ERROR = 14,
        ALME_API_RECV_ERROR = 15,
        ALME_API_NO_CONNECTION_AVAILABLE = 16,
        ALME_API_OPENSESSION = 17,
        ALME_API_RESOURCES = 18,
        ALME_API_SERVICE = 19,
        ALME_API_CRYPTO = 20,
        ALME_API_TASK_ALREADY_RUNNING = 21,
        ALME_API_INVALID_POINTER = 22,
        ALME_API_RESULT_MISMATCH = 23,
        ALME_API_BAD_RESULT = 24,
        ALM_LAST = 25,
        /// <summary>
        /// The codes below come from this wrapper, not from the API: the API DLL is absent, the
        /// session could not be made, the reply was not valid XML, or another exception occurred.
        /// </summary>
        ALME_NOT_LOADED = 26,
        ALME_NOT_INITIALIZED = 27,
        ALME_XML = 28,
        ALME_SYSERROR = 29
    }

    ///<summary>Values converted to int for XML deserialization with XPath expressions, which cannot
    /// deserialize enums. Only ExecutionErrorCode uses it</summary>
    public enum ExecutionErrorCode
    {
        /// <summary>
        /// Zero is also what a result without a result node reports.
        /// </summary>
        Ok = 0,
        Memory = 1,
        HostUnreachable = 2,
        InvalidResult = 3,
        InvalidParameter = 4,
        PluginError = 5,
        NoPluginInstalled = 6,
        InvalidSrcDst = 7,
        InvalidDst = 8,
        UnknownOrder = 9,
        IncompleteRegistry = 10,
        ConnectionNotInitialized = 11,
        NotGranted = 12,
        TrialKO = 13,
        TrialNoTemplate = 14,
        AccessDenied = 15,
        InitFailed = 16,
        ProjectNotFound = 17,
        StopRunning = 18,
        LocalNotUpToDate = 19,
        ServerNotUpToDate = 20,
        EmergencyProtocol = 21,
        FixedSite = 22,
        WebUnreachable = 23,
        WsMissing = 24,
        /// <summary>
        /// Set by the wrapper when the call could not be made at all.
        /// </summary>
        Error = 25
    }
}

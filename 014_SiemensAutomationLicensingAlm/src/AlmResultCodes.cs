namespace Siemens.Automation.Licensing.Alm
{
    /// <summary>
    /// Result byte handed back by Facade.GrantLicense when the API could not be called (DLL absent,
    /// no session, bad reply or another failure). Any value other than zero means "not licensed".
    /// </summary>
    public enum DllResult
    {
        DLL_NOT_LOADED = 0xFF
    }

    /// <summary>
    /// Severity code in the result node of a reply; zero means the call succeeded.
    /// </summary>
    public enum ExecutionErrorSeverityCode
    {
        Ok = 0
    }

    /// <summary>
    /// Bit that Facade combines with the execution error code in the result byte when the reply
    /// carries a non-zero severity.
    /// </summary>
    public enum ExtendedErrorSeverity
    {
        Error = 0x80
    }
}

using Siemens.Automation.ComponentContracts;

namespace Siemens.Automation.Utilities
{
    /// <summary>
    /// How a child process ended.
    /// </summary>
    [PublicUse]
    public enum ProcessResultCode
    {
        Success,
        Error,
        Timeout,
        Cancelled
    }
}

using System.Xml.Serialization;
using System.Security.Principal;
using System.Xml.XPath;
using System.Web;
using System.Security;

namespace Siemens.Automation.Diagnostics
{
    #region Configuration
    #region CommandCode

    /// <summary>
    /// This enum describes the available commands
    /// </summary>
    public enum CommandCode
    {
        /// <summary>
        /// Empty is 0, so a default or uninitialized CommandCode reads as Empty. The other commands
        /// take 1 to 6 in declaration order. Inserting a member in the middle renumbers every later
        /// command, so add new ones at the end wherever the numeric values are stored or exchanged.
        /// </summary>
        Empty = 0,
        Init,
        Reset,
        StartMonitor,
        EndMonitor,
        Release,
        Report
    }

    #endregion
    #endregion  // Configuration

    #region Runtime

    #region ErrorCode

    /// <summary>
    /// This enum describes all possible returns of the diagnosis functions.
    /// </summary>
    public enum ErrorCode
    {
        /// <summary>
        /// No error has occured
        /// </summary>
        Success = 0,
        
        /// <summary>
        /// A windows error occured when operating the named mutex
        /// </summary>
        MutexFailure,

        /// <summary>
        /// The wait operation for the mutex lock timed out
        /// </summary>
        MutexTimedOut,

        /// <summary>
        /// Calling of the file reading functions fails because of wrong prerequisites
        /// </summary>
        PreparationFailed,

        /// <summary>
        /// Thrown when initializing the event names fails
        /// </summary>
        EventFailure,

        /// <summary>
        /// Thrown when there was no response to a diagnostic call
        /// </summary>
        ResponseTimeout,
        
        /// <summary>
        /// Thrown when the result of a diagnostic call could not be marshalled
        /// from unmanaged memory to the managed heap
        /// </summary>
        ResponseMarshaling,
        
        /// <summary>
        /// Thrown when the response to a diagnostic call did not match the one expected.
        /// </summary>
        ResponseMismatch
    }

    #endregion // ErrorCode

    #endregion // Runtime
}

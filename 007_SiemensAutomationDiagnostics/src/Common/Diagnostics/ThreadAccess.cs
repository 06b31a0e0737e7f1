using System;
using Microsoft.Win32.SafeHandles;

namespace Siemens.Automation.Diagnostics.Common.Diagnostics
{
    #region thread access rights

    /// <summary>
    /// The different thread access rights.
    /// </summary>
    [Flags]
    public enum ThreadAccess
    {
        /// <summary>
        /// <a>TERMINATE</a>.
        /// </summary>
        TERMINATE = 0x0001,
        /// <summary>
        /// <a>SUSPEND/RESUME</a>.
        /// </summary>
        SUSPEND_RESUME = 0x0002,
        /// <summary>
        /// <a>GET_CONTEXT</a>.
        /// </summary>
        GET_CONTEXT = 0x0008,
        /// <summary>
        /// <a>SET_CONTEXT</a>.
        /// </summary>
        SET_CONTEXT = 0x0010,
        /// <summary>
        /// <a>SET_INFORMATION</a>.
        /// </summary>
        SET_INFORMATION = 0x0020,
        /// <summary>
        /// <a>QUERY_INFORMATION</a>.
        /// </summary>
        QUERY_INFORMATION = 0x0040,
        /// <summary>
        /// <a>SET_THREAD_TOKEN</a>.
        /// </summary>
        SET_THREAD_TOKEN = 0x0080,
        /// <summary>
        /// <a>IMPERSONATE</a>.
        /// </summary>
        IMPERSONATE = 0x0100,
        /// <summary>
        /// <a>DIRECT_IMPERSONATION</a>.
        /// </summary>
        DIRECT_IMPERSONATION = 0x0200
    }
    #endregion
}

using System;
using System.Collections.Generic;

namespace Siemens.Automation.Diagnostics
{
    #region IReportConfiguration

    /// <summary>
    /// This interface provides access to all configuration information for a error reporting run
    /// </summary>
    public interface IReportConfiguration
    {
        /// <summary>
        /// Getter for the product name
        /// </summary>
        string ProductName { get; }

        /// <summary>
        /// Getter for the reason (comment)
        /// </summary>
        string Reason { get; }

        /// <summary>
        /// Returns true if the related process is running
        /// </summary>
        bool IsProcessRunning { get; }

        /// <summary>
        /// Getter for compressed report file
        /// </summary>
        string ReportFileSend { get; }

        /// <summary>
        /// Getter for the list of HTML report files (added by the HTML plugins) in the adr.
        /// </summary>
        List<string> HtmlReportFiles { get; }

        /// <summary>
        /// Getter for the reporting time
        /// </summary>
        DateTime ReportingTime { get; }

        /// <summary>
        /// Getter for the generic report id (filename of the adr file) which is used for backward compatibility
        /// </summary>
        string ReportId { get; }

        /// <summary>
        /// Get the value of a command line argument
        /// </summary>
        /// <param name="name">Name of the command line argument</param>
        /// <returns>Value of the command line argument</returns>
        string GetCommandLineItem(string name);

        /// <summary>
        /// Get the command line array
        /// </summary>
        /// <returns>Command line array</returns>
        string[] GetCommandLine();
    }
    #endregion // IReportConfiguration
}

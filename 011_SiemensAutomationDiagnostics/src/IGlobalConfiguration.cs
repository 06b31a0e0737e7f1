namespace Siemens.Automation.Diagnostics
{
    #region IGlobalConfiguration

    /// <summary>
    /// This interface provides access to all configuration information for a diagnostics run
    /// </summary>
    public interface IGlobalConfiguration
    {
        /// <summary>
        /// Getter for the related process name
        /// </summary>
        string ProcessName { get; }

        /// <summary>
        /// Getter for the related process id
        /// </summary>
        int ProcessId { get; }

        /// <summary>
        /// Getter for the related process location
        /// </summary>
        string ProcessLocation { get; }

        /// <summary>
        /// Getter for the product version
        /// </summary>
        string ProductVersion { get; }

        /// <summary>
        /// Getter for the complete path of the output report file (ADR file).
        /// Can be null if no ADR file has been yet written.
        /// </summary>
        string ReportFile { get; }

        /// <summary>
        /// Getter for the output folder
        /// </summary>
        string ReportFolder { get; }

        /// <summary>
        /// Get the value of a global ADIAG attribute.
        /// 
        /// Note: This interface does not provide access to
        /// plug-in attributes.
        /// </summary>
        /// <param name="name">Name of the global attribute</param>
        /// <returns>Value of the global attribute</returns>
        string GetGlobalAttribute(string name);

        /// <summary>
        /// Getter for the product edition, or null if no edition is known.
        /// </summary>
        string ProductEdition { get; }
    }
    #endregion // IGlobalConfiguration
}

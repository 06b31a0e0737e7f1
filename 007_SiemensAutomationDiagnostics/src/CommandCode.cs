namespace Siemens.Automation.Diagnostics
{
    /// <summary>
    /// Constants to identify command such as report.
    /// </summary>
    public enum CommandCode
    {
        /// <summary>
        /// Command not initialized.
        /// </summary>
        Empty = 0,

        /// <summary>
        /// Code for the service start command.
        /// </summary>
        Init,

        /// <summary>
        /// Code for the service exception state reset command.
        /// </summary>
        Reset,

        /// <summary>
        /// Code for the service start monitoring command.
        /// </summary>
        StartMonitor,

        /// <summary>
        /// Code for the service end monitoring command.
        /// </summary>
        EndMonitor,

        /// <summary>
        /// Code for the service stop command.
        /// </summary>
        Release,

        /// <summary>
        /// Code for the report command.
        /// </summary>
        Report
    }

}

namespace Siemens.Automation.Multiuser.AccessControl.Configuration
{
    using CommandLine;
    using Siemens.Automation.Multiuser.Communication.Common.Binding;
    using Siemens.Automation.Multiuser.Communication.Common.PerformanceMonitoring;

    /// <summary>
    /// Command-line options of the access-control server process, as the repository server's
    /// AccessControlProcessFactory passes them: -r repository -p port -b binding -a start event
    /// -l lifetime mutex -t performance profile [-d].
    /// </summary>
    public class CommandLineOptions
    {
        /// <summary>
        /// The repository folder; the access-control database and the log are kept below it.
        /// </summary>
        [Option('r', "repository", Required = true, HelpText = "Repository location.")]
        public string Repository { get; set; }

        [Option('p', "port", DefaultValue = null, HelpText = "Port number to start wcf service on.")]
        public int PortNumber { get; set; }

        [Option('b', "binding", DefaultValue = null, HelpText = "Binding type to be used for wcf service.")]
        public BindingType BindingType { get; set; }

        [Option('d', "debug", Required = false, HelpText = "Specify this option to generate addition debug output to logs.")]
        public bool EnableDebugLog { get; set; }

        [Option('t', "timeout", Required = false, DefaultValue = PerformanceProfile.Fast, HelpText = "Performance profile to be used for timeout settings. Possible values are 'Fast', 'Middle', 'Slow'.")]
        public PerformanceProfile PerformanceProfile { get; set; }

        [Option('a', "ack", Required = false, HelpText = "The name of a system event that should be set when host is ready to accept calls.")]
        public string AcknowledgeEventName { get; set; }

        [Option('l', "lifetime", Required = true, HelpText = "The name of a mutex that is owned by the parent process and is used to shut down the access control server process.")]
        public string LifetimeMutexName { get; set; }
    }
}

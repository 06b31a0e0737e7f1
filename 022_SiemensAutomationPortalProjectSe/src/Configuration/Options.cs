/*
 * Declares the server's command-line switches as properties that the CommandLine parser fills from
 * the process arguments, and adapts access-control resource limits to project resource limits.
 * Other parts of the server read the parsed Options instance: the log provider reads the debug
 * flag, and the performance-monitoring classes read the debug flag and the project name.
 */
namespace Siemens.Automation.Portal.Project.Server.Configuration
{
    using CommandLine;
    using CommandLine.Text;
    using Siemens.Automation.Multiuser.Communication.Common.Binding;
    using Siemens.Automation.Multiuser.Communication.Common.PerformanceMonitoring;
    using Siemens.Automation.Multiuser.Server.DataAccess;

    public class Options
    {
        /// <summary>
        /// Each Option attribute gives the short switch letter and the long name that the parser
        /// matches on the command line.
        /// </summary>
        [Option('r', "repository", DefaultValue = null, HelpText = "Repository location.")]
        public string Repository { get; set; }

        [Option('n', "name", DefaultValue = null, HelpText = "Name of the project this instance of project server is associated with.")]
        public string ProjectName { get; set; }

        [Option('p', "port", DefaultValue = null, HelpText = "Port number to start wcf service on.")]
        public int PortNumber { get; set; }

        [Option('b', "binding", DefaultValue = null, HelpText = "Binding type to be used for wcf service.")]
        public BindingType BindingType { get; set; }

        [Option('d', "debug", Required = false, HelpText = "Specify this option to generate addition debug output to logs.")]
        public bool EnableDebugLog { get; set; }

        // Do not change default value!!! Otherwise timeout setting of existing project will be broken!
        [Option('t', "timeout", Required = false, DefaultValue = PerformanceProfile.Fast, HelpText = "Performance profile to be used for timeout settings. Possoble values are 'Fast', 'Middle', 'Slow'.")]
        public PerformanceProfile PerformanceProfile { get; set; }

        [Option('a', "ack", Required = false, HelpText = "The name of a system event that should be set when host is ready to accept calls.")]
        public string AcknowledgeEventName { get; set; }

        /// <summary>
        /// Only this option is marked Required, so the parser reports a failure when it is absent.
        /// </summary>
        [Option('l', "lifetime", Required = true, HelpText = "The name of a mutes that is owned by parten process and is used to shutdown the project server process.")]
        public string LifetimeMutexName { get; set; }

        [Option('c', "count", Required = false, HelpText = "Maximum number of stored revisions. Possible values are 1-100.")]
        public int MaxRevisionCount { get; set; }

        /// <summary>
        /// OptionArray lets the parser collect several values after this switch into one array; it
        /// has only a long name, with no short letter.
        /// </summary>
        [OptionArray("supportedContractVersions", Required = false, HelpText = "The versions of the communication contract to support")]
        public int[] SupportedContractVersions { get; set; }

        [Option('w', "accesscontrolport", DefaultValue = null, HelpText = "Access Control server Port number to start wcf service on.")]
        public int AccessControlServerPortNumber { get; set; }

        [Option('u', "serveruri", DefaultValue = null, HelpText = " Server uri")]
        public string ServerUri { get; set; }

        /// <summary>
        /// The parser places its own state here, including any parse errors, so the caller can
        /// inspect why parsing failed.
        /// </summary>
        [ParserState]
        public IParserState LastParserState { get; set; }
    }

    /// <summary>
    /// Passes only the workspace allowance of the given ResourceLimits to the base constructor; all
    /// its other values are dropped.
    /// </summary>
    internal class ProjectResourceLimitsConfig : ProjectResourceLimits
    {
        public ProjectResourceLimitsConfig(ResourceLimits resourceLimits)
            : base(resourceLimits.NumberOfAllowedWorkspaces)
        {
        }
    }

}

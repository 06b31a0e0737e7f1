/*
 * Arguments for the project commissioning verb. Server and mode are required; project name and the
 * divergent-data setting are optional.
 */
using CommandLine;

namespace Siemens.Automation.Multiuser.Powertools.Options.Project
{
    internal class CommissioningOptions : ICommandOptions
    {
        [Option('s', "server", Required = true, HelpText = "The URL of the server.")]
        public string ServerUri { get; set; }

        [Option('p', "project", HelpText = "The name of the project.")]
        public string ProjectName { get; set; }

        /// <summary>
        /// Mode and -d are kept as plain strings, so no check on their value happens at parse time.
        /// </summary>
        [Option('m', "mode", Required = true, HelpText = "For enabling or disabling commissioning")]
        public string Mode { get; set; }


        [Option('d', "divergent", HelpText = "For enabling or disabling Check For Divergent Data")]
        public string CheckForDivergentData { get; set; }

    }
}

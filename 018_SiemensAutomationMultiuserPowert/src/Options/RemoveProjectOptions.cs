/*
 * Arguments for removing a project from a server. Server and project name are both required, and
 * -f leaves out the confirmation prompt.
 */
using CommandLine;

namespace Siemens.Automation.Multiuser.Powertools.Options
{
    internal class RemoveProjectOptions : ICommandOptions
    {
        [Option('s', "server", Required = true, HelpText = "The URL of the server.")]
        public string ServerUri { get; set; }

        [Option('p', "project", Required = true, HelpText = "The name of the project.")]
        public string ProjectName { get; set; }

        [Option('f', "force", HelpText = "Forces command without user prompt.")]
        public bool Force { get; set; }
    }
}

/*
 * Arguments for unlocking a server project: the required server URL, an optional project name, and
 * a -f switch that unlocks without prompting.
 */
using CommandLine;

namespace Siemens.Automation.Multiuser.Powertools.Options
{
    internal class UnlockProjectOptions : ICommandOptions
    {
        [Option('s', "server", Required = true, HelpText = "The URL of the server.")]
        public string ServerUri { get; set; }

        [Option('p', "project", HelpText = "The name of the project.")]
        public string ProjectName { get; set; }

        [Option('f', "force", HelpText = "Forces unlock without user prompt.")]
        public bool Force { get; set; }
    }
}

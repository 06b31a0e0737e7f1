/*
 * Arguments for removing one session from a server project, identified by project name and session
 * id. All three are required, and -f skips the prompt.
 */
using CommandLine;

namespace Siemens.Automation.Multiuser.Powertools.Options
{
    internal class RemoveSessionOptions : ICommandOptions
    {
        [Option('s', "server", Required = true, HelpText = "The URL of the server.")]
        public string ServerUri { get; set; }

        [Option('p', "project", Required = true, HelpText = "The name of the project.")]
        public string ProjectName { get; set; }

        [Option('i', "id", Required = true, HelpText = "The session ID.")]
        public int? SessionId { get; set; }

        [Option('f', "force", HelpText = "Forces modification without user prompt.")]
        public bool Force { get; set; }
    }
}

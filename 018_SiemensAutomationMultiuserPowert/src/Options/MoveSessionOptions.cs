/*
 * Arguments for moving a session to a new local path and, optionally, to a new computer name.
 * Server, project, session id and path are required, and -f skips the confirmation prompt.
 */
using CommandLine;

namespace Siemens.Automation.Multiuser.Powertools.Options
{
    internal class MoveSessionOptions : ICommandOptions
    {
        [Option('s', "server", Required = true, HelpText = "The URL of the server.")]
        public string ServerUri { get; set; }

        [Option('p', "project", Required = true, HelpText = "The name of the project.")]
        public string ProjectName { get; set; }

        /// <summary>
        /// Declared nullable, but -i is required, so the parser fails rather than leave it null.
        /// </summary>
        [Option('i', "id", Required = true, HelpText = "The session ID.")]
        public int? SessionId { get; set; }

        [Option('t', "path", Required = true, HelpText = "The new local path for the session.")]
        public string Path { get; set; }

        /// <summary>
        /// Null when -m is not given.
        /// </summary>
        [Option('m', "machine", HelpText = "The new computer name for the session.")]
        public string Machine { get; set; }

        [Option('f', "force", HelpText = "Forces the move operation without user prompt.")]
        public bool Force { get; set; }
    }
}

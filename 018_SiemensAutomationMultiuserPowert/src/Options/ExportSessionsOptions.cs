/*
 * Arguments for exporting sessions of a project found at the given source path. Server and path
 * are required.
 */
using CommandLine;

namespace Siemens.Automation.Multiuser.Powertools.Options
{
    internal class ExportSessionsOptions : ICommandOptions
    {
        [Option('s', "server", Required = true, HelpText = "The URL of the server.")]
        public string ServerUri { get; set; }

        [Option('p', "project", HelpText = "The name of the project.")]
        public string ProjectName { get; set; }

        [Option('t', "path", Required = true, HelpText = "The source path where the project exists.")]
        public string Path { get; set; }

        /// <summary>
        /// Optional and nullable: without -i the value stays null rather than defaulting to 0.
        /// </summary>
        [Option('i', "id", Required = false, HelpText = "The id of session is to be exported.")]
        public int? SessionId { get; set; }
    }
}

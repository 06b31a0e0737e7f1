/*
 * Arguments for exporting a server project to a local path. Server and target path are required;
 * project, revision and the two switches are optional.
 */
using CommandLine;

namespace Siemens.Automation.Multiuser.Powertools.Options
{
    internal class ExportProjectOptions : ICommandOptions
    {
        [Option('s', "server", Required = true, HelpText = "The URL of the server.")]
        public string ServerUri { get; set; }

        [Option('p', "project", HelpText = "The name of the project.")]
        public string ProjectName { get; set; }

        [Option('t', "path", Required = true, HelpText = "The path the project is exported to.")]
        public string Path { get; set; }

        /// <summary>
        /// Nullable, so leaving out -v gives null, which can be told apart from an explicit
        /// revision 0.
        /// </summary>
        [Option('v', "revision", HelpText = "The revision number to export.")]
        public int? Revision { get; set; }

        /// <summary>
        /// Boolean switches such as -f and -m are false unless they appear on the command line.
        /// </summary>
        [Option('f', "force", HelpText = "Forces overwriting of the project folder without user prompt.")]
        public bool Force { get; set; }

        [Option('m', "metadata", HelpText = @"Export complete server project along with History and revisions")]
        public bool MetaData { get; set; }
    }
}

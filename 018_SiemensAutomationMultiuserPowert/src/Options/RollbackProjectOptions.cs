/*
 * Arguments for rolling back a server project: only the server URL is required, while project
 * name, target revision and the -f switch that skips the prompt may be left out.
 */
using CommandLine;

namespace Siemens.Automation.Multiuser.Powertools.Options
{
    internal class RollbackProjectOptions : ICommandOptions
    {
        [Option('s', "server", Required = true, HelpText = "The URL of the server.")]
        public string ServerUri { get; set; }

        [Option('p' , "project", HelpText="The name of the project.")]
        public string ProjectName { get; set; }

        /// <summary>
        /// Nullable, so an omitted -v stays null and can be told apart from an explicit revision 0.
        /// </summary>
        [Option('v', "revision", HelpText="Revision number the project should be rolled back to.")]
        public int? Revision { get; set; }

        [Option('f', "force", HelpText = "Forces rollback without user prompt.")]
        public bool Force { get; set; }
    }
}

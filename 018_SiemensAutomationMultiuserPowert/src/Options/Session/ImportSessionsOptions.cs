/*
 * Arguments for importing sessions from a local source path into a server project. Server and path
 * are required; project and alias are optional.
 */
using CommandLine;

namespace Siemens.Automation.Multiuser.Powertools.Options.Session
{
    internal class ImportSessionsOptions : ICommandOptions
    {
        [Option('s', "server", Required = true, HelpText = "The URL of the server.")]
        public string ServerUri { get; set; }

        [Option('p', "project", HelpText = "The name of the project.")]
        public string ProjectName { get; set; }

        [Option('t', "path", Required = true, HelpText = "The source path where the sessions exists.")]
        public string Path { get; set; }

        /// <summary>
        /// Optional alias of the server as it is named in TIA Portal; null when -a is not given.
        /// </summary>
        [Option('a', "alias", Required = false, HelpText = "The alias of the server as provided in TIA portal(specific to TIA portal ussage)")]
        public string Alias { get; set; }
    }
}

/*
 * Arguments for importing a project from a local folder. Both server and path are required, and
 * the help text says the project name is taken from the last folder of the path.
 */
using CommandLine;

namespace Siemens.Automation.Multiuser.Powertools.Options.Project
{
    internal class ImportProjectOptions : ICommandOptions
    {
        [Option('s', "server", Required = true, HelpText = "The URL of the server.")]
        public string ServerUri { get; set; }

        [Option('t', "path", Required = true, HelpText = "The path the project is imported from. Note : Source path should include project name also . For example if the path = D:\\Project1 then the project name imported will be Project1")]
        public string Path { get; set; }

    }
}

/*
 * Arguments for removing users from a server or, with -p, from one project. Unlike add, no role is
 * taken.
 */
using System.Collections.Generic;
using CommandLine;

namespace Siemens.Automation.Multiuser.Powertools.Options
{
    internal class RemoveUserOptions : ICommandOptions
    {
        [Option('s', "server", Required = true, HelpText = "The URL of the server.")]
        public string ServerUri { get; set; }

        [Option('p', "project", HelpText = "The name of the project.")]
        public string ProjectName { get; set; }

        /// <summary>
        /// Comma-separated, so "-u a,b,c" becomes three entries.
        /// </summary>
        [OptionList('u', "users", Required = true, Separator = ',', HelpText = "The user names, separated by comma.")]
        public IList<string> User { get; set; }

        [Option('f', "force", HelpText = "Forces modification without user prompt.")]
        public bool Force { get; set; }
    }
}

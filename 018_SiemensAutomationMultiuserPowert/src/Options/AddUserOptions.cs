/*
 * Arguments for the user add verb, filled by the command line parser from -s, -p, -u, -r and -f.
 * Parsing fails if the server, users or role is missing, while the project name is optional.
 */
using System.Collections.Generic;
using CommandLine;

namespace Siemens.Automation.Multiuser.Powertools.Options
{
    internal class AddUserOptions : ICommandOptions
    {
        [Option('s', "server", Required = true, HelpText = "The URL of the server.")]
        public string ServerUri { get; set; }

        [Option('p', "project", HelpText = "The name of the project.")]
        public string ProjectName { get; set; }

        /// <summary>
        /// The -u value is split on commas, so "-u a,b" gives a list of two user names.
        /// </summary>
        [OptionList('u', "users", Required = true, Separator = ',', HelpText = "The user names, separated by comma.")]
        public IList<string> User { get; set; }

        [Option('r', "role", Required = true, HelpText = "The user role.")]
        public string Role { get; set; }

        [Option('f', "force", HelpText = "Forces modification without user prompt.")]
        public bool Force { get; set; }
    }
}

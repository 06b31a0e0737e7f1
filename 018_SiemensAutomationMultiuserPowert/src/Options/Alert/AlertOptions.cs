/*
 * Argument sets for removing one alert by name and for showing alerts. Both require the server
 * URL, and removal also requires -a with the alert name.
 */
using CommandLine;

namespace Siemens.Automation.Multiuser.Powertools.Options.Alert
{
    internal class RemoveAlertOptions : ICommandOptions
    {
        [Option('s', "server", Required = true, HelpText = "The URL of the server.")]
        public string ServerUri { get; set; }

        [Option('a', "alert", Required = true, HelpText = "The name of the alert.")]
        public string AlertName { get; set; }
    }
    internal class ShowAlertOptions : ICommandOptions
    {
        [Option('s', "server", Required = true, HelpText = "The URL of the server.")]
        public string ServerUri { get; set; }
    }
}

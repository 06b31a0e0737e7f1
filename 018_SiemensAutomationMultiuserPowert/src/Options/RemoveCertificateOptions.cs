/*
 * Arguments for removing a saved certificate: the required server URL that selects it, and an
 * optional -f switch that skips the prompt.
 */
using CommandLine;

namespace Siemens.Automation.Multiuser.Powertools.Options
{
    internal class RemoveCertificateOptions : ICommandOptions
    {
        [Option('s', "server", Required=true, HelpText = "The URL of the server.")]
        public string ServerUri { get; set; }

        [Option('f', "force", HelpText = "Forces command without user prompt.")]
        public bool Force { get; set; }
    }
}

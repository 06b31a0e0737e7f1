/*
 * Arguments for confirming a server's certificate: the server URL, which the parser requires, and
 * a -f switch that skips the user prompt.
 */
using CommandLine;

namespace Siemens.Automation.Multiuser.Powertools.Options
{
    internal class ConfirmCertificateOptions : ICommandOptions
    {
        [Option('s', "server", Required = true, HelpText = "The URL of the server.")]
        public string ServerUri { get; set; }

        [Option('f', "force", HelpText = "Forces confirmation of the certificate without user prompt.")]
        public bool Force { get; set; }
    }
}

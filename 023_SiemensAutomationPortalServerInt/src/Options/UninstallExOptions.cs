/*
 * Holds the single flag of the uninstall verb.
 */
using CommandLine;
using CommandLine.Text;

namespace Siemens.Automation.Portal.Server.Interactive.Options
{
    internal class UninstallExOptions
    {
        /// <summary>
        /// Defaults to false when the flag is absent.
        /// </summary>
        [Option('f', "force", Required = false, HelpText = "Runs an operation in silent mode without user interaction.")]
        public bool Force { get; set; }
    }
}

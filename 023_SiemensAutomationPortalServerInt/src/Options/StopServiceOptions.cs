/*
 * Holds the single flag of the stop verb.
 */
using CommandLine;
using CommandLine.Text;

namespace Siemens.Automation.Portal.Server.Interactive.Options
{
    internal class StopServiceOptions
    {
        /// <summary>
        /// Defaults to false when the flag is absent.
        /// </summary>
        [Option('f', "force", Required = false, HelpText = "Runs an operation in silent mode without user interaction.")]
        public bool Force { get; set; }
    }
}

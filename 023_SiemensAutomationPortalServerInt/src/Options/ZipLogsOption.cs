/*
 * Holds the options of the ziplogs verb: the name of the output archive and a silent-mode flag.
 */
using CommandLine;
using CommandLine.Text;

namespace Siemens.Automation.Portal.Server.Interactive.Options
{
    internal class ZipLogsOption
    {
        /// <summary>
        /// The parser also uses this as the default for FileName.
        /// </summary>
        public const string DefaultFileName = "logs.zip";

        /// <summary>
        /// If -n is omitted, FileName becomes "logs.zip".
        /// </summary>
        [Option('n', "name", DefaultValue = DefaultFileName, Required = false, HelpText = "Alternative name of the file to zip logs into.")]
        public string FileName { get; set; }

        [Option('f', "force", Required = false, HelpText = "Runs an operation in silent mode without user interaction.")]
        public bool Force { get; set; }
    }
}

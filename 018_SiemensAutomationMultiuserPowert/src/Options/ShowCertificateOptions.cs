/*
 * Output settings for listing saved certificates: whether to print page by page and which of the
 * three display styles to use.
 */
using CommandLine;
using Siemens.Automation.Multiuser.Powertools.Utilities.Printing.Style;

namespace Siemens.Automation.Multiuser.Powertools.Options
{
    internal class ShowCertificateOptions : ICommandOptions
    {
        [Option('l', "page", HelpText = "Shows the results page by page.")]
        public bool IsPagination { get; set; }

        /// <summary>
        /// The -d word is parsed into the ViewStyle enum; when -d is left out, the property keeps
        /// that enum's default value, and -l without a value just sets the flag to true.
        /// </summary>
        [Option('d', "display", HelpText = @"Shows the results in different styles
                                                        USAGE: -d [cascade|short|tab]
                                                              |     * cascade  Shows the output in cascade style.
                                                              |     * short    Shows the output in short style.
                                                              |     * tab      Shows the output in tabulator style.")]
        public ViewStyle Style { get; set; }
    }
}

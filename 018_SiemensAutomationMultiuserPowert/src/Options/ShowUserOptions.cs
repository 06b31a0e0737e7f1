/*
 * Arguments for showing user rights on a server or, with -p, on one project, plus paging and
 * display style. Only the server URL is required.
 */
using CommandLine;
using Siemens.Automation.Multiuser.Powertools.Utilities.Printing.Style;

namespace Siemens.Automation.Multiuser.Powertools.Options
{
    internal class ShowUserOptions : ICommandOptions
    {
        [Option('s', "server", Required = true, HelpText = "The URL of the server.")]
        public string ServerUri { get; set; }

        [Option('p', "project", HelpText = "The name of the project.")]
        public string ProjectName { get; set; }

        /// <summary>
        /// True with -l, asking for page-by-page output.
        /// </summary>
        [Option('l', "page", HelpText = "Shows the results page by page.")]
        public bool IsPagination { get; set; }

        /// <summary>
        /// Converted by the parser from the text after -d into ViewStyle (cascade, short or tab).
        /// Without -d it keeps default(ViewStyle).
        /// </summary>
        [Option('d', "display", HelpText = @"Shows the results in different styles
                                                        USAGE: -d [cascade|short|tab]
                                                              |     * cascade  Shows the output in cascade style.
                                                              |     * short    Shows the output in short style.
                                                              |     * tab      Shows the output in tabulator style.")]
        public ViewStyle Style { get; set; }
    }
}

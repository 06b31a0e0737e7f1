/*
 * Arguments for listing a server project's check-in histories: server URL and project name are
 * required, and an optional session ID narrows the listing, with the same paging and display-style
 * switches as the certificate listing.
 */
using CommandLine;
using Siemens.Automation.Multiuser.Powertools.Utilities.Printing.Style;

namespace Siemens.Automation.Multiuser.Powertools.Options
{
    internal class ShowCheckinOptions : ICommandOptions
    {
        [Option('s', "server", Required = true, HelpText = "The URL of the server.")]
        public string ServerUri { get; set; }

        /// <summary>
        /// Required here, whereas the rollback and unlock commands let the project name be omitted.
        /// </summary>
        [Option('p', "project", Required = true, HelpText = "The name of the project.")]
        public string ProjectName { get; set; }

        /// <summary>
        /// Nullable, so leaving out -i yields null rather than session 0.
        /// </summary>
        [Option('i', "id", HelpText = "The session ID.")]
        public int? SessionId { get; set; }

        [Option('l', "page", HelpText = "Shows the results page by page.")]
        public bool IsPagination { get; set; }

        /// <summary>
        /// Parsed from the word after -d into ViewStyle; if omitted, the enum's default value
        /// applies.
        /// </summary>
        [Option('d', "display", HelpText = @"Shows the results in different styles
                                                        USAGE: -d [cascade|short|tab]
                                                              |     * cascade  Shows the output in cascade style.
                                                              |     * short    Shows the output in short style.
                                                              |     * tab      Shows the output in tabulator style.")]
        public ViewStyle Style { get; set; }
    }
}

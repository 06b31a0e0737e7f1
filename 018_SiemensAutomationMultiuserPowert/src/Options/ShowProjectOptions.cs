/*
 * Arguments for listing projects on a server, narrowed to one project when -p is given. It also
 * has switches for revisions, page-by-page output and display style; only the server URL is
 * required.
 */
using CommandLine;
using Siemens.Automation.Multiuser.Powertools.Utilities.Printing.Style;

namespace Siemens.Automation.Multiuser.Powertools.Options
{
    internal class ShowProjectOptions : ICommandOptions
    {
        [Option('s', "server", Required = true, HelpText = "The URL of the server.")]
        public string ServerUri { get; set; }

        [Option('p', "project", HelpText = "The name of the project.")]
        public string ProjectName { get; set; }

        /// <summary>
        /// A switch despite the singular name: true when -v is given, adding revisions to the
        /// listing of the specified project.
        /// </summary>
        [Option('v', "revisions", HelpText = "Additionally lists revisions of the specified project.")]
        public bool Revision { get; set; }

        [Option('l', "page", HelpText = "Shows the results page by page.")]
        public bool IsPagination { get; set; }

        /// <summary>
        /// The word after -d is converted by the parser to the ViewStyle enum, and the help lists
        /// cascade, short and tab. Without -d the property keeps default(ViewStyle). The verbatim
        /// string keeps its line breaks and leading spaces in the printed help.
        /// </summary>
        [Option('d', "display", HelpText = @"Shows the results in different styles
                                                        USAGE: -d [cascade|short|tab]
                                                              |     * cascade  Shows the output in cascade style.
                                                              |     * short    Shows the output in short style.
                                                              |     * tab      Shows the output in tabulator style.")]
        public ViewStyle Style { get; set; }
    }
}

/*
 * Is the common base for the print styles. It keeps the filter the subclasses apply, and it
 * switches on real pagination only when that is requested and output goes to a window. It ignores
 * empty data before calling the subclass's PrintOutput. It also offers date-time reformatting of
 * cell text and a lazily created PrintHelper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Siemens.Automation.Multiuser.Powertools.Utilities.Printing.Beautifier;
using Siemens.Automation.Multiuser.Powertools.Utilities.Printing.Pagination;

namespace Siemens.Automation.Multiuser.Powertools.Utilities.Printing.Style
{
    internal abstract class Style
    {
        protected Filter Filter { get; private set; }
        private PrintHelper m_PrintHelper;

        /// <summary>
        /// Defaults to the NullPaginator, which stays in place unless the constructor swaps in a
        /// real Paginator.
        /// </summary>
        protected IPaginator Paginator { get; private set; } = new NullPaginator();

        internal Style(Filter filter, bool isPaginationEnabled)
        {
            Filter = filter;
            // Output redirected to a file has no window to fill page by page (Mono reports a window
            // height of 0 there), so it is printed at once.
            if (isPaginationEnabled && !Console.IsOutputRedirected)
                Paginator = new Paginator();
        }

        internal virtual void Print(IEnumerable<Dictionary<string, string>> printData)
        {
            // Empty input ends here, so subclasses are only called with at least one record.
            if (!printData.Any())
                return;

            PrintOutput(printData);
        }

        protected string IfDatetimeGetFormattedValue(string cellValue)
        {
            if (string.IsNullOrEmpty(cellValue))
                return string.Empty;

            // Matches three digit groups split by -, . or /, then one word character, then three
            // colon-separated digit groups.
            const string datetimeFormat = "(\\d+)[-.\\/](\\d+)[-.\\/](\\d+)\\w(\\d+):(\\d+):(\\d+)";
            var regex = new Regex(datetimeFormat);
            var dateMatch = regex.Match(cellValue);
            if (dateMatch.Success)
            {
                // Returns only the matched part, with each capital letter turned into a space, so
                // a letter separator between date and time becomes a space. Any text before or
                // after the match is dropped.
                return Regex.Replace(dateMatch.Value, "[A-Z]", " ");
            }
            // A value with no such pattern is returned unchanged.
            return cellValue;
        }

        protected PrintHelper PrintHelper => m_PrintHelper ?? (m_PrintHelper = new PrintHelper());

        protected abstract void PrintOutput(IEnumerable<Dictionary<string, string>> rowsToBePrinted);
    }
}

/*
 * Prints all rows at once in gray with trailing whitespace trimmed, ignoring the header line count
 * that the paged printer needs, and creates its print helper on first use.
 */
using System;
using System.Collections.Generic;

namespace Siemens.Automation.Multiuser.Powertools.Utilities.Printing.Pagination
{
    internal class NullPaginator : IPaginator
    {
        private PrintHelper m_PrintHelper;
        public PrintHelper PrintHelper => m_PrintHelper ?? (m_PrintHelper = new PrintHelper());

        public void Print(IList<string> rows, int numberOfSkippedLines)
        {
            foreach (var row in rows)
            {
                PrintHelper.PrintRow(row.TrimEnd(), ConsoleColor.Gray);
            }
        }
    }
}

using System.Collections.Generic;

namespace Siemens.Automation.Multiuser.Powertools.Utilities.Printing.Pagination
{
    internal interface IPaginator
    {
        /// <summary>
        /// Prints the rows; numberOfSkippedLines is the height of what was printed above them
        /// (the header) on the first page.
        /// </summary>
        void Print(IList<string> rows, int numberOfSkippedLines);
    }
}

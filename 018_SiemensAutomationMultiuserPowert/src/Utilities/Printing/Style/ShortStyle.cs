/*
 * Prints data as semicolon-separated lines: rows pass through the filter's short-style step,
 * column headers come from the row with the most keys, the header is printed at once, and the row
 * lines go to the paginator together with the header's line count. Empty data after filtering
 * prints nothing, not even a header.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Siemens.Automation.Multiuser.Powertools.Utilities.Printing.Beautifier;

namespace Siemens.Automation.Multiuser.Powertools.Utilities.Printing.Style
{
    internal class ShortStyle : Style
    {
        private readonly Column m_Column;
        private static string ColumnSeparator => ";";

        public ShortStyle(Filter filter, bool isPaginationEnabled) : base(filter, isPaginationEnabled)
        {
            m_Column = new Column();
        }

        private IEnumerable<Dictionary<string, string>> GetFilteredData(IEnumerable<Dictionary<string, string>> printData)
        {
            return Filter.GetFilteredDataForShortStyle(printData);
        }       

        protected override void PrintOutput(IEnumerable<Dictionary<string, string>> printData)
        {
            var filteredData = GetFilteredData(printData);

            OrganizeOutput(filteredData);
        }

        private void OrganizeOutput(IEnumerable<Dictionary<string, string>> printData)
        {
            if (!printData.Any())
            {
                return;
            }

            CreateColumnDefinitions(printData);

            var header = GetHeader();

            PrintHelper.PrintHeader(header, ConsoleColor.Gray);

            var rows = printData.Select(GetRowsAsString).ToList();
            var numberOfSkippedLines = GetHeaderHight(header);

            Paginator.Print(rows, numberOfSkippedLines);
        }

        private void CreateColumnDefinitions(IEnumerable<Dictionary<string, string>> printData)
        {
            var columns = GetLongestColumnList(printData);

            foreach (var column in columns)
            {
                // Columns are added to the same Column instance on every call, and the header is
                // read from all of them.
                m_Column.CreateColumn(Alignment.Center, column);
            }
        }

        private static Dictionary<string, string>.KeyCollection GetLongestColumnList(
            IEnumerable<Dictionary<string, string>> printData)
        {
            // The Where condition reads the captured variable as it changes, so it yields the
            // first row with the most keys: key counts 3, 5, 4, 6 pick the 5-key row, skip 4, then
            // pick 6. Ties keep the earlier row.
            var columns = printData.First().Keys;

            foreach (var data in printData.Where(data => data.Keys.Count > columns.Count))
            {
                columns = data.Keys;
            }

            return columns;
        }

        private string GetHeader()
        {
            var cells = m_Column.GetColumns().Select(x => x.Header).ToArray();
            return string.Join(ColumnSeparator, cells);
        }

        private string GetRowsAsString(Dictionary<string, string> row)
        {
            // Each row is joined from its own values in its own order, not matched to the header,
            // so a row with fewer keys yields fewer fields; each value first passes through
            // IfDatetimeGetFormattedValue.
            var cells = row.Select(x => IfDatetimeGetFormattedValue(x.Value)).ToArray();
            return string.Join(ColumnSeparator, cells);
        }

        private static int GetHeaderHight(string header)
        {
            // Lines taken by the header, so the paginator can subtract them from the first page:
            // no '\n' counts as 1.
            return header.Count(c => c == '\n') + 1;
        }
    }
}

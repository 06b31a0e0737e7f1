/*
 * Prints records as a table. It filters the data by the tabular rules and stops when nothing
 * remains. It then sizes one centered column per key of the widest record and prints an
 * underscore-ruled header through PrintHelper. Each record becomes one line of padded cells, and
 * the paginator receives these lines together with the header's line count.
 */
using System;
using System.Collections.Generic;

using System.Linq;
using System.Text;

using Siemens.Automation.Multiuser.Powertools.Commands.Beautifier;
using Siemens.Automation.Multiuser.Powertools.Utilities.Printing.Beautifier;

namespace Siemens.Automation.Multiuser.Powertools.Utilities.Printing.Style
{
    internal class TabularStyle : Style
    {
        /// <summary>
        /// Definitions are matched to row entries by position in GetRowsAsString, so the key order
        /// of every record must follow the widest record.
        /// </summary>
        private readonly Column m_Column;

        public TabularStyle(Filter filter, bool isPaginationEnabled): base(filter, isPaginationEnabled)
        {
            m_Column = new Column();
        }

        protected override void PrintOutput(IEnumerable<Dictionary<string, string>> printData)
        {
            var transformedData = GetFilteredData(printData);
            OrganizeOutput(transformedData);
        }

        private IEnumerable<Dictionary<string, string>> GetFilteredData(
            IEnumerable<Dictionary<string, string>> printData)
        {
            return Filter.GetFilteredDataForTabularStyle(printData);
        }

        private void OrganizeOutput(IEnumerable<Dictionary<string, string>> printData)
        {
            if (!printData.Any())
                return;

            CreateColumnDefinitions(printData);
            var header = GetHeader();
            PrintHelper.PrintHeader(header);
            // Passes the header height so the paginator can allow for the lines already printed
            // above the rows.
            Paginator.Print(printData.Select(GetRowsAsString).ToList(), GetHeaderHeight(header));
        }

        private void CreateColumnDefinitions(IEnumerable<Dictionary<string, string>> printData)
        {
            var columnWithActualColumnWidth = GetColumnsWithActualColumnWidth(printData);
            var subFormat = new TabularFormat();

            foreach (var column in columnWithActualColumnWidth)
            {
                // The width is the smaller of TabularFormat.MaxWidth and the longest key or value,
                // raised to the title header's length.
                m_Column.CreateColumn(column.Key, subFormat.MaxWidth, column.Value);
            }
        }

        private string GetHeader()
        {
            var buffer = new StringBuilder();
            // A mask of { 1 } marks every position, so the rule is a solid line of underscores.
            buffer.Append(AddRowSeperator('_', new byte[] { 1 }) + "\n");
            foreach (var columnDefinition in m_Column.GetColumns())
            {
                buffer.Append(GetCellValue(columnDefinition.Header, columnDefinition.Width, columnDefinition.Alignment));
            }
            buffer.Append("\n" + AddRowSeperator('_', new byte[] { 1 }) + "\n");
            return buffer.ToString();
        }

        private static Dictionary<string, int> GetColumnsWithActualColumnWidth(IEnumerable<Dictionary<string, string>> printData)
        {
            // Every column of the widest record starts at width 0.
            var columnWithActualColumnWidth = GetLongestColumnList(printData).ToDictionary(column => column, column => 0);

            foreach (var data in printData)
            {
                var values = data.Select(item => item.Value);
                var keys = data.Select(item => item.Key);

                for (var j = 0; j < data.Count; j++)
                {
                    // Null values and keys count as empty strings.
                    var value = values.ElementAt(j) == null ? string.Empty : values.ElementAt(j);
                    var header = keys.ElementAt(j) == null ? string.Empty : keys.ElementAt(j);
                    // Takes the longer of key and value. For example, key "Name" (4) and value
                    // "abcdef" (6) give 6.
                    var stringLength = header.Length > value.Length ? header.Length : value.Length;
                    // The current width is read by position but stored by key name. This relies on
                    // each record keeping the widest record's key order.
                    if (columnWithActualColumnWidth.Values.ElementAt(j) < stringLength)
                        columnWithActualColumnWidth[header] = stringLength;
                }
            }
            return columnWithActualColumnWidth;
        }

        private static Dictionary<string, string>.KeyCollection GetLongestColumnList(IEnumerable<Dictionary<string, string>> printData)
        {
            // The Where clause is lazy and reads the current value of columns, so the result is
            // the first record with the most keys. The caller has already checked that the data is
            // not empty.
            var columns = printData.First().Keys;
            var filteredLists = printData.Where(data => data.Keys.Count > columns.Count);
            foreach (var columnList in filteredLists)
            {
                columns = columnList.Keys;
            }
            return columns;
        }

        private string GetRowsAsString(Dictionary<string, string> rows)
        {
            var enumerableRows = GetEnumerableRows(rows);

            var result = string.Empty;
            var index = 0;
            foreach (var columnValue in enumerableRows)
            {
                var columnDefinition = m_Column.ColumnDefinitions[index];
                // Concatenates cells with no separator. Spacing between columns comes only from
                // the padding in GetCellValue.
                result += GetCellValue(columnValue, columnDefinition.Width, columnDefinition.Alignment);
                index++;
            }
            return result;
        }

        private static string GetCellValue(string text, int width, Alignment alignment)
        {
            // Whitespace-only text prints as a blank cell.
            if (string.IsNullOrWhiteSpace(text))
                text = string.Empty;

            switch (alignment)
            {
                case Alignment.Left:
                    return text.PadRight(width);
                case Alignment.Right:
                    return text.PadLeft(width);
                case Alignment.Center:
                    // Text longer than the width is cut to width − 3 and given "...". For example,
                    // width 9 and 12 characters give 6 characters plus "...".
                    text = text.Length > width ? text.Substring(0, width - 3) + "..." : text;
                    // Produces width + 2 characters. For example, width 9 and "abc" give (9 − 3) /
                    // 2 = 3, then PadRight(8) and PadLeft(11): 3 spaces, "abc", 5 spaces.
                    return text.PadRight((width + 2) - (width - text.Length) / 2).PadLeft(width + 2);
            }
            // Reached only for an alignment value not listed above, which then prints as nothing.
            return string.Empty;
        }

        private IEnumerable<string> GetEnumerableRows(Dictionary<string, string> row)
        {
            // Empty values stay empty, and all others go through date-time reformatting. ToList
            // fixes the result before it is enumerated.
            return row.Select(item => string.IsNullOrEmpty(item.Value) ? string.Empty : IfDatetimeGetFormattedValue(item.Value)).ToList();
        }

        private string AddRowSeperator(char key, byte[] mask)
        {
            // Each column adds its width plus half the column count. For example, 3 columns of
            // widths 9, 5 and 6 add 1 each, giving 10 + 6 + 7 = 23 characters.
            var sum = m_Column.GetColumns().Sum(c => c.Width + m_Column.GetColumns().Count / 2);
            var ret = new char[sum];

            for (int i = 0; i < sum; i++)
            {
                // The mask repeats along the line. A 1 places the key character, and anything else
                // places a space.
                if (mask[i % mask.Length] == 1)
                {
                    ret[i] = key;
                }
                else
                {
                    ret[i] = ' ';
                }
            }

            return new string(ret.ToArray());
        }

        private static int GetHeaderHeight(string header)
        {
            // Counts lines as newlines plus one. The header built by GetHeader holds 3 newlines,
            // so this returns 4.
            return header.Count(c => c == '\n') + 1;
        }
    }
}

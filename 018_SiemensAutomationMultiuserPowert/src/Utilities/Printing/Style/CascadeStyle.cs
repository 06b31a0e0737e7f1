/*
 * Prints each record as a block of "Header: value" lines. The data is first narrowed by the
 * filter's cascade rules, and nothing is printed when no records remain. Column definitions come
 * from the keys of the record with the most keys. The indent is the widest column, so every colon
 * lines up. Each record becomes one string, ending in a blank line, and the list goes to the
 * paginator with no header lines reserved.
 */
using Siemens.Automation.Multiuser.Powertools.Commands.Beautifier;
using Siemens.Automation.Multiuser.Powertools.Utilities.Printing.Beautifier;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Siemens.Automation.Multiuser.Powertools.Utilities.Printing.Style
{
    internal class CascadeStyle : Style
    {
        /// <summary>
        /// Filled by CreateColumnDefinitions and read by position in GetRowsAsStringList, so the
        /// definition order must match each record's key order.
        /// </summary>
        private readonly Column m_Column;

        public CascadeStyle(Filter filter,bool isPaginationEnabled) : base(filter, isPaginationEnabled)
        {
            m_Column = new Column();
        }

        protected override void PrintOutput(IEnumerable<Dictionary<string, string>> printData)
        {
            var transformedData = GetFilteredData(printData);
            OrganizeOutput(transformedData);
        }

        private IEnumerable<Dictionary<string, string>> GetFilteredData(IEnumerable<Dictionary<string, string>> printData)
        {
            return Filter.GetFilteredDataForCascadeStyle(printData);
        }

        private void OrganizeOutput(IEnumerable<Dictionary<string, string>> printData)
        {
            // The filter may drop every record, and GetLongestColumnList calls First, so this
            // check must come before it.
            if (!printData.Any())
                return;

            CreateColumnDefinitions(printData);
            int maxLengthOfHeaderText = GetIndentSize();
            // The header height is 0 because cascade output has no table header above the records.
            Paginator.Print(GetRowsAsStringList(printData, maxLengthOfHeaderText), 0);
        }

        private void CreateColumnDefinitions(IEnumerable<Dictionary<string, string>> printData)
        {
            var subFormat = new CascadeFormat();
            var longestColumnList = GetLongestColumnList(printData);

            foreach (var column in longestColumnList)
            {
                // The width is the smaller of CascadeFormat.MaxWidth and the raw key length,
                // raised to the title header's length. For example, key "UserName" gives header
                // "User Name", and the width becomes 9.
                m_Column.CreateColumn(column, subFormat.MaxWidth, column.Length);
            }
        }

        /// <summary>
        /// Returns the largest column width, or 0 when there are no columns. For example, widths 4,
        /// 9 and 6 give 9, so every header is padded to 9 characters before the colon.
        /// </summary>
        private int GetIndentSize()
        {
            int indentSizeAfterHeader = 0;
            var filteredColumnDefinitions = m_Column.GetColumns().Where(columnDefinition => columnDefinition.Width > indentSizeAfterHeader);

            foreach (var columnDefinition in filteredColumnDefinitions)
            {
                if (columnDefinition.Width > indentSizeAfterHeader)
                    indentSizeAfterHeader = columnDefinition.Width;
            }
            return indentSizeAfterHeader;
        }

        /// <summary>
        /// The Where clause is lazy and reads the current value of columns. Each match therefore
        /// must beat the best count found so far, and the result is the first record with the most
        /// keys. The data must not be empty.
        /// </summary>
        private static Dictionary<string, string>.KeyCollection GetLongestColumnList(IEnumerable<Dictionary<string, string>> printData)
        {
            var columns = printData.First().Keys;
            var filteredLists = printData.Where(data => data.Keys.Count > columns.Count);
            foreach (var columnList in filteredLists)
            {
                columns = columnList.Keys;
            }
            return columns;
        }

        private List<string> GetRowsAsStringList(IEnumerable<Dictionary<string, string>> listToBePrinted, int indentSizeAfterHeader)
        {
            var list = new List<string>();
            var buffer = new StringBuilder();

            foreach (var row in listToBePrinted)
            {
                // Entry j of the record is paired with definition j. The definitions come from the
                // record with the most keys, so j stays within them.
                for (var j = 0; j < row.Count; j++)
                {
                    var column = m_Column.GetColumns().ElementAt(j);
                    // Pads the header up to the indent. For example, an indent of 9 and header
                    // "Name" give 5 spaces, so the colons align.
                    var indentation = indentSizeAfterHeader - column.Header.Length;
                    var columnValue = row.ElementAt(j).Value;

                    buffer.Append(column.Header);
                    buffer.Append(Indent(indentation));
                    buffer.Append(":\t");
                    // A null value prints as nothing. Other values go through date-time
                    // reformatting.
                    buffer.Append(columnValue == null ? string.Empty : IfDatetimeGetFormattedValue(columnValue));
                    buffer.AppendLine(string.Empty);
                }
                // The trailing blank line separates records. Each record, with all its lines, is
                // one entry for the paginator.
                buffer.AppendLine(string.Empty);
                list.Add(buffer.ToString());
                buffer.Clear();
            }
            return list;
        }

        private static string Indent(int count)
        {
            // Returns count spaces. The count is not negative here, because each header is no
            // longer than its width and the indent covers every width.
            return "".PadRight(count);
        }
    }
}

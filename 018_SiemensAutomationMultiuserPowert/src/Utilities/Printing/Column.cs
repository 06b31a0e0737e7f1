/*
 * Builds the ordered list of column definitions that the style printers read back by position.
 * Each column header is made from a key name split at its capital letters and title-cased. Its
 * width is either the header length or a capped data width that is never narrower than the header.
 */
using System.Collections.Generic;

using System.Globalization;
using System.Text.RegularExpressions;

namespace Siemens.Automation.Multiuser.Powertools.Utilities.Printing
{
    internal class Column
    {
        internal List<ColumnDefinition> ColumnDefinitions { get; set; }

        public Column()
        {
            ColumnDefinitions = new List<ColumnDefinition>();
        }

        internal List<ColumnDefinition> GetColumns()
        {
            return ColumnDefinitions;
        }

        internal void CreateColumn(Alignment alignment, string columnHeader)
        {
            var formattedColumnHeader = GetTitleText(columnHeader);
            // The width equals the title text's length exactly, so the header fills its column.
            CreateColumn(alignment, formattedColumnHeader, formattedColumnHeader.Length);
        }

        internal void CreateColumn(string columnHeader, int allowedMaxWidth, int actualMaxWidth)
        {
            var formattedColumnHeader = GetTitleText(columnHeader);

            // Takes the smaller of the cap and the measured data width. Its result is then raised
            // to the header length if needed. For example, a cap of 30, data width 5 and header
            // "User Name" give a width of 9. These columns are always centered.
            var suitableColumnWidth = GetSuitableColumnWidth(allowedMaxWidth, actualMaxWidth);
            CreateColumn(Alignment.Center, formattedColumnHeader, formattedColumnHeader.Length > suitableColumnWidth ? formattedColumnHeader.Length : suitableColumnWidth);
        }

        private void CreateColumn(Alignment alignment, string header, int width)
        {
            ColumnDefinitions.Add(new ColumnDefinition { Alignment = alignment, Header = header, Width = width });
        }

        private static string GetTitleText(string columnName)
        {
            var textInfo = CultureInfo.CurrentCulture.TextInfo;
            // Puts a space before each capital A to Z, then trims the leading one. For example,
            // "userName" becomes "user Name", and ToTitleCase turns it into "User Name".
            var spacedColumnName = Regex.Replace(columnName, "([A-Z])", " $1").Trim();
            return textInfo.ToTitleCase(spacedColumnName);
        }

        /// <summary>
        /// Returns the minimum of the two widths; when they are equal, that value.
        /// </summary>
        private static int GetSuitableColumnWidth(int allowedMaxWidth, int actualMaxWidth)
        {
            if (allowedMaxWidth > actualMaxWidth)
                return actualMaxWidth;

            return allowedMaxWidth;
        }
    }
}

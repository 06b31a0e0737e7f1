/*
 * Supplies the checkin-history output with one column-name map and one value-formatter map, and
 * hands both back unchanged for the tabular, cascade and short styles. The map keys are the row
 * keys of the printed data. The formatter rewrites the "dateTime" value through the inherited
 * FormatDateTime, so a timestamp that parses appears in local time and current-culture format,
 * while any other text passes through as is.
 */
using System;
using System.Collections.Generic;

namespace Siemens.Automation.Multiuser.Powertools.Commands.Beautifier
{
    internal class ShowCheckinHistoryFilter : DateTimeFormattingFilter
    {
        protected override Dictionary<string, string> ColumnMapperForTabularStyle()
        {
            return s_ColumnMapper;
        }

        protected override Dictionary<string, string> ColumnMapperForCascadeStyle()
        {
            return s_ColumnMapper;
        }

        protected override Dictionary<string, string> ColumnMapperForShortStyle()
        {
            return s_ColumnMapper;
        }

        protected override Dictionary<string, Func<string, string>> CustomFormattersForTabluarStyle()
        {
            return s_CustomFormatters;
        }

        protected override Dictionary<string, Func<string, string>> CustomFormattersForCascadeStyle()
        {
            return s_CustomFormatters;
        }

        protected override Dictionary<string, Func<string, string>> CustomFormattersForShortStyle()
        {
            return s_CustomFormatters;
        }

        /// <summary>
        /// Static, so every instance and all three styles share these same dictionary objects.
        /// Example: a dateTime value that DateTime.TryParse accepts is converted with ToLocalTime
        /// and printed in the current culture, while "n/a" fails to parse and stays "n/a".
        /// </summary>
        private static readonly Dictionary<string, Func<string, string>> s_CustomFormatters = new Dictionary<string, Func<string, string>>()
                                                                                {
                                                                                        { "dateTime", FormatDateTime }
                                                                                };

        /// <summary>
        /// Maps raw row keys to display headings. "Revision" keeps its own name and "text" is shown
        /// as "Comment".
        /// </summary>
        private static readonly Dictionary<string, string> s_ColumnMapper = new Dictionary<string, string>
                                                                                {
                                                                                        { "WorkspaceId", "Workspace Id" },
                                                                                        { "Revision", "Revision" },
                                                                                        { "userName", "User Name" },
                                                                                        { "dateTime", "Date Time" },
                                                                                        { "text", "Comment" }
                                                                                };
    }
}

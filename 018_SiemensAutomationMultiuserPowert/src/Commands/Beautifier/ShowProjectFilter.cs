/*
 * Gives the project listing an empty column-name map and a formatter map for the "lastModified"
 * and "created" values. It returns the same two static dictionaries for all three view styles.
 */
using System;
using System.Collections.Generic;

namespace Siemens.Automation.Multiuser.Powertools.Commands.Beautifier
{
    internal class ShowProjectFilter : DateTimeFormattingFilter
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
        /// Left empty, so this filter's map renames no heading. Both dictionaries are shared by
        /// every instance.
        /// </summary>
        private static readonly Dictionary<string, string>               s_ColumnMapper     = new Dictionary<string, string>();
        /// <summary>
        /// Both timestamp keys go through the inherited FormatDateTime. A value that
        /// DateTime.TryParse accepts is shown in local time and the current culture, and anything
        /// else is returned unchanged.
        /// </summary>
        private static readonly Dictionary<string, Func<string, string>> s_CustomFormatters = new Dictionary<string, Func<string, string>>
                                                                                {
                                                                                        { "lastModified", FormatDateTime },
                                                                                        { "created", FormatDateTime }
                                                                                };
    }
}

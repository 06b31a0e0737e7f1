using System;
using System.Collections.Generic;

namespace Siemens.Automation.Multiuser.Powertools.Commands.Beautifier
{
    /// <summary>
    /// The session rows are flattened workspace data (Address.WorkspaceId, InitData.ComputerName,
    /// ..., and the entries of the custom data, such as UserName). All three view styles show the
    /// same columns. The column names are written as one word; the styles put a space before each
    /// capital (SessionId is shown as "Session Id").
    /// </summary>
    internal class ShowSessionFilter : DateTimeFormattingFilter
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

        private static readonly Dictionary<string, Func<string, string>> s_CustomFormatters = new Dictionary<string, Func<string, string>>();

        private static readonly Dictionary<string, string> s_ColumnMapper = new Dictionary<string, string>
                                                                                {
                                                                                        { "Address.WorkspaceId", "SessionId" },
                                                                                        { "UserName", "UserName" },
                                                                                        { "InitData.ComputerName", "ComputerName" },
                                                                                        { "InitData.LocalDirectoryPath", "LocalPath" },
                                                                                        { "Revision", "Revision" }
                                                                                };
    }
}

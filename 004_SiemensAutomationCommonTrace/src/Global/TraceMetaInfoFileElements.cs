/*
 * Element and attribute names, plus the namespace URI, of the trace meta info XML file.
 * TraceMetaInfoReader compares node and attribute names against these with exact, case-sensitive
 * string equality, so each value must match the file's spelling. RootNode and Namespace are the
 * values it passes to IsStartElement.
 */
namespace Siemens.Automation.CommonTrace.Global
{
    using System;
    using Siemens.Automation.ComponentContracts;

    /// <summary>
    /// Manages all the META XML-file elements.
    /// </summary>
    [InternalUse]
    public static class TraceMetaInfoFileElements
    {
        public const string RootNode = @"TraceMetaInfo";
        public const string VersionAttribute = @"Version";

        public const string TraceMessage = @"TraceMessage";
        public const string ProfileMessage = @"ProfileMessage";
        public const string FormatStyleAttribute = @"FormatStyle";
        public const string MessageElement = @"Element";
        public const string IdentifierAttribute = @"Id";
        public const string RawTypeAttribute = @"RawType";
        public const string ColumnNameAttribute = @"ColumnName";
        public const string DisplayTypeAttribute = @"DisplayType";

        public const string Namespace = @"http://www.siemens.com/Automation/2004/03/CommonTrace/TraceMetaInfo";
    }
}

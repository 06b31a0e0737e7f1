/*
 * Fully qualified XNames for finding elements in a report document. A bare local name such as
 * "Item" would match no element here, because every element name carries the namespace.
 */
using System.Xml.Linq;

namespace Siemens.Automation.Diagnostics.Report.Transform.Model.Private
{
    /// <summary>
    /// Element names of the diagnostics report XML (ErrorReport.xml).
    /// </summary>
    internal static class XmlNames
    {
        /// <summary>
        /// All five names share this one namespace, so an element written without it matches none
        /// of them.
        /// </summary>
        private static readonly XNamespace s_ReportNamespace =
            XNamespace.Get("http://www.siemens.com/Automation/2004/09/Diagnostics/Report");

        public static readonly XName Report = s_ReportNamespace.GetName("Report");
        public static readonly XName Product = s_ReportNamespace.GetName("Product");
        public static readonly XName PlugIn = s_ReportNamespace.GetName("PlugIn");
        public static readonly XName Item = s_ReportNamespace.GetName("Item");
        public static readonly XName Property = s_ReportNamespace.GetName("Property");
    }
}

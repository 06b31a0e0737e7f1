using System.Xml.Linq;

namespace Siemens.Automation.Diagnostics.Report.Transform.Model.Private
{
    /// <summary>
    /// Attribute lookups the report reader uses on the elements of a report document.
    /// </summary>
    internal static class XElementExtensions
    {
        public static bool HasAttribute(this XElement element, XName name)
        {
            return element.Attribute(name) != null;
        }

        /// <summary>
        /// The attribute's value, or null when the element has no such attribute.
        /// </summary>
        public static string GetAttributeValueOrDefault(this XElement element, XName name)
        {
            XAttribute attribute = element.Attribute(name);
            return attribute == null ? null : attribute.Value;
        }

        /// <summary>
        /// The attribute's value; a missing attribute fails the report.
        /// </summary>
        public static string RequireAttributeValue(this XElement element, XName name)
        {
            XAttribute attribute = element.Attribute(name);
            if (attribute == null)
            {
                throw new DiagnosticsReportReaderException($"Missing attribute '{name}' on element '{element.Name.LocalName}'");
            }
            return attribute.Value;
        }
    }
}

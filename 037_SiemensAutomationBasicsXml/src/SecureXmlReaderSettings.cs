using System.Xml;
using System.Xml.Schema;

namespace Siemens.Automation.Basics.Xml
{
    /// <summary>
    /// Creates reader settings that process no DTD and resolve nothing outside the document.
    /// </summary>
    public static class SecureXmlReaderSettings
    {
        /// <summary>
        /// Settings for schema validation with an empty schema set: the caller adds the schemas,
        /// inline schemas and schema locations named in the document are ignored.
        /// </summary>
        public static XmlReaderSettings CreateXmlReaderSettings()
        {
            var settings = new XmlReaderSettings
            {
                Schemas = new XmlSchemaSet(),
                DtdProcessing = DtdProcessing.Prohibit,
                XmlResolver = null,
                ValidationType = ValidationType.Schema
            };
            settings.ValidationFlags &= ~XmlSchemaValidationFlags.ProcessInlineSchema;
            settings.ValidationFlags &= ~XmlSchemaValidationFlags.ProcessSchemaLocation;
            return settings;
        }

        /// <summary>
        /// Settings for plain reading: no DTD, no resolver.
        /// </summary>
        internal static XmlReaderSettings CreatePlain()
        {
            return new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
        }
    }
}

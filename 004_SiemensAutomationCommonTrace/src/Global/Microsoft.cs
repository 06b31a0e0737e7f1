namespace Siemens.Automation.CommonTrace.Global
{
    using System.Xml;

    using System.Xml.Schema;
    using Siemens.Automation.ComponentContracts;

    /// <summary>
    /// Helper class for secure XML handling.
    /// </summary>
    /// <remarks>
    /// <p>Class XmlTextReader and XmlValidatingReader has the following security vulnerabilities:</p>
    /// <p>Default behavior is to read topmost DTD if present even if a schema 
    /// for XML document is already supplied (XmlSchemaSet). Reason: DTD 
    /// XmlSchemaSet are combined. Also all pre-registered schemas specified
    /// in XML documut are loaded and validated. Possible damage to machine who 
    /// runs this code: Resources.</p>
    /// <p>The methods encapsulate the create methods of XML reader classes.</p>
    /// </remarks>
    static class TracingSecureXml
    {
        /// <summary>
        /// This factory method creates object of class <b>XmlTextReader</b> 
        /// with security applied. Ensures no DTD is processed and no external resources are resolved.
        /// </summary>
        /// <param name="url">URL of text stream to be read by XmlTextReader</param>
        /// <returns>XmlTextReader</returns>
        internal static XmlTextReader CreateXmlTextReader(string url)
        {
            // Prohibit makes the reader throw when it meets a DTD. A null resolver stops external
            // entities and schemas from being loaded.
            XmlTextReader reader = 
                new XmlTextReader(url) 
                { 
                    XmlResolver = null, 

                    // prohibit DTD since implementations around read unsecured DTD
                    DtdProcessing = DtdProcessing.Prohibit
                };

            return reader;
        }
      
        /// <summary>
        /// This factory creates object of class <b>XmlReaderSettings</b> with security applied.
        /// Ensures no DTD is processed and no further XSDs are read whilst validation.
        /// </summary>
        /// <returns>XmlReaderSettings</returns>
        internal static XmlReaderSettings CreateXmlReaderSettings()
        {
            // The returned settings start with an empty schema set. Callers must add the schemas
            // to validate against, otherwise schema validation has nothing to check.
            XmlReaderSettings settings = 
                new XmlReaderSettings() 
                { 
                    Schemas = new XmlSchemaSet(), 
                    DtdProcessing = DtdProcessing.Prohibit,
                    ValidationType = ValidationType.Schema
                };

            // Remove processing of inline schemas and schema locations 
            // from default settings
            settings.ValidationFlags = 
                settings.ValidationFlags & 
                ~XmlSchemaValidationFlags.ProcessInlineSchema;
            // With both flags cleared, only the supplied schemas are used; schemas named inside
            // the document are never loaded.
            settings.ValidationFlags = 
                settings.ValidationFlags & 
                ~XmlSchemaValidationFlags.ProcessSchemaLocation;

            return settings;
        }
    }


#region Exceptions

    /// <summary>
    /// The exception that is thrown when there's an error by processing the Deployment XML file found or provided.
    /// </summary>
	[System.Serializable]
    [InternalUseAttribute()]
	public class DeploymentXmlException : System.Exception
	{
        /// <summary>
        /// The exception message.
        /// </summary>
        private const string m_ExceptionDescriptionText = 
            "Error by reading Deployment XML file occured. ";

        #region Constructors

        /// <summary>
        /// Default constructor.
        /// </summary>
        public DeploymentXmlException() 
            : base() 
        { }

        /// <summary>
        /// Parameterized constructor.
        /// </summary>
        public DeploymentXmlException(string message) 
            : base(m_ExceptionDescriptionText + message) 
        { }

        /// <summary>
        /// Parameterized constructor.
        /// </summary>
        public DeploymentXmlException(string message, 
            System.Exception innerException) 
            : base(m_ExceptionDescriptionText + message, innerException) 
        { }

        /// <summary>
        /// Parameterized constructor.
        /// </summary>
        protected DeploymentXmlException(
            System.Runtime.Serialization.SerializationInfo serializationInfo  , 
            System.Runtime.Serialization.StreamingContext streamingContext) 
            : base(serializationInfo, streamingContext) 
        { }

        #endregion
	}

#endregion
}

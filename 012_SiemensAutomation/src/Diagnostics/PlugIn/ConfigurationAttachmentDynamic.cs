using System;
using System.Resources;

namespace Siemens.Automation.Diagnostics.PlugIn
{
    /// <summary>
    /// Description of the files the report generates as configured (for example its HTML pages). The report adds these files itself; like UserAttachment this
    /// plug-in cannot be configured in the adr.xml.
    /// </summary>
    public class ConfigurationAttachmentDynamic : PlugInBaseReport
    {
        #region override methods
        /// <summary>
        /// Initializes the ConfigurationAttachmentDynamic plug-in instance.
        /// </summary>
        /// <param name="plugInConfiguration">Information about the <c>PlugIn</c> processed by the <c>AddOn</c></param>
        /// <param name="globalConfiguration">Information about the product report to process</param>
        /// <param name="reportConfiguration">AddOn settings for the product report to process</param>
        protected override void InternalInitialize(IPlugInConfiguration plugInConfiguration, IGlobalConfiguration globalConfiguration, IReportConfiguration reportConfiguration)
        {
            throw new InvalidOperationException("ConfigurationAttachmentDynamic must not be configured in adr file");
        }

        /// <summary>
        /// Gets the resource manager of the assembly to retrieve messages in all languages.
        /// </summary>
        protected override ResourceManager ResourceManager { get { return Properties.ConfigurationAttachmentDynamic.ResourceManager; } }
        #endregion

        #region construction
        /// <summary>
        /// Constructor of the ConfigurationAttachmentDynamic plug-in
        /// </summary>
        public ConfigurationAttachmentDynamic()
        {
        }
        #endregion
    }
}

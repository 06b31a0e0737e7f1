using System;
using System.Resources;
using System.Xml.XPath;

namespace Siemens.Automation.Diagnostics.PlugIn
{
    /// <summary>
    /// Plug-in for getting attachments. It is a passive plug-in for future enhancements. This plug-in cannot be configured in the adr.xml
    /// </summary>
    public class UserAttachment : PlugInBaseReport
    {
        #region override methods
        /// <summary>
        /// Initializes the UserAttachment plug-in instance.
        /// </summary>
        /// <param name="plugInConfiguration">Information about the <c>PlugIn</c> processed by the <c>AddOn</c></param>
        /// <param name="globalConfiguration">Information about the product report to process</param>
        /// <param name="reportConfiguration">AddOn settings for the product report to process</param>
        protected override void InternalInitialize(IPlugInConfiguration plugInConfiguration, IGlobalConfiguration globalConfiguration, IReportConfiguration reportConfiguration)
        {
            // Initialization always throws, so this plug-in fails whenever it is configured in the
            // adr file.
            throw new InvalidOperationException("UserAttachment must not be configured in adr file");
        }

        /// <summary>
        /// Gets the resource manager of the assembly to retrieve messages in all languages.
        /// </summary>
        protected override ResourceManager ResourceManager { get { return Properties.UserAttachment.ResourceManager; } }
        #endregion

        #region construction
        /// <summary>
        /// Constructor of the UserAttachment plug-in
        /// </summary>
        public UserAttachment()
        {
        }
        #endregion
    }
}

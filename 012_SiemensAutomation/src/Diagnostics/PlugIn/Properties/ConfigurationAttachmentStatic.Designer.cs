namespace Siemens.Automation.Diagnostics.PlugIn.Properties
{
    /// <summary>
    /// The strings of the ConfigurationAttachmentStatic plug-in (display name, tooltip, descriptions), from ConfigurationAttachmentStatic.resx.
    /// </summary>
    internal class ConfigurationAttachmentStatic
    {
        private static global::System.Resources.ResourceManager s_ResourceManager;

        /// <summary>
        /// Gets the resource manager of these strings.
        /// </summary>
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (s_ResourceManager == null)
                {
                    s_ResourceManager = new global::System.Resources.ResourceManager("Siemens.Automation.Diagnostics.PlugIn.Properties.ConfigurationAttachmentStatic", typeof(ConfigurationAttachmentStatic).Assembly);
                }
                return s_ResourceManager;
            }
        }
    }
}

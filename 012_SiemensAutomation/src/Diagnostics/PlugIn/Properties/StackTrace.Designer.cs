namespace Siemens.Automation.Diagnostics.PlugIn.Properties
{
    /// <summary>
    /// The strings of the StackTrace plug-in (display name, tooltip, descriptions), from StackTrace.resx.
    /// </summary>
    internal class StackTrace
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
                    s_ResourceManager = new global::System.Resources.ResourceManager("Siemens.Automation.Diagnostics.PlugIn.Properties.StackTrace", typeof(StackTrace).Assembly);
                }
                return s_ResourceManager;
            }
        }
    }
}

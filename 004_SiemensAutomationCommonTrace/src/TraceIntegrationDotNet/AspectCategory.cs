namespace Siemens.Automation.CommonTrace.TraceIntegrationDotNet
{
    using Siemens.Automation.ComponentContracts;
    
    /// <summary>
    /// Unknown is the first member and so the default value, 0.
    /// </summary>
    [InternalUse]
    public enum AspectCategory
    {
        /// <summary>
        /// Default category, if not specified.
        /// </summary>
        Unknown,
        /// <summary>
        /// Clipboarding functionality.
        /// </summary>
        Clipboarding,
        /// <summary>
        /// Command handling functionality.
        /// </summary>
        Commanding,
        /// <summary>
        /// Common services functionality.
        /// </summary>
        /// <remarks>
        /// See also <see cref="ServiceBase"/>.
        /// </remarks>
        Services,
        /// <summary>
        /// Services functionality used for browsing in model data.
        /// </summary>
        /// <remarks>
        /// See also <see cref="ServiceBase"/> and
        /// <see cref="BrowserServiceBase"/>.
        /// </remarks>
        Browsing
    }
}

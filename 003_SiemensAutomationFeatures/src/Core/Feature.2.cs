namespace Siemens.Automation.Features.Core
{
    /// <summary>
    /// Pool of licences handed out per application id and version.
    /// </summary>
    internal interface ILicensePool
    {
        /// <summary>
        /// Returns false when no licence could be granted for this application and version.
        /// </summary>
        bool TryGrantLicense(string appId, string appVersion);

        void FreeLicense(string appId, string appVersion);
    }

    internal enum FeatureState
    {
        Disabled,
        Enabled
    }

    /// <summary>
    /// Product and Diagnostic come from this file; Core and Optional are the kinds Feature
    /// names, and Optional is what FeatureParser gives a feature without a kind.
    /// </summary>
    internal enum FeatureKind
    {
        Product,
        Diagnostic,
        Core,
        Optional
    }
}

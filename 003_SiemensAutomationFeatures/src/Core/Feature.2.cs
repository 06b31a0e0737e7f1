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

    internal enum FeatureKind
    {
        Product,
        Diagnostic
    }
}

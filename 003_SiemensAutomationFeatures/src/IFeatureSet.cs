using Siemens.Automation.ComponentContracts;

namespace Siemens.Automation.Features
{
    /// <summary>
    /// Allows to decide if a certain feature is enabled for the current license or not.
    /// </summary>
    [PublicUse]
    public interface IFeatureSet
    {
        /// <summary>
        /// Decides if a certain feature is enabled for the current license or not.
        /// </summary>
        bool IsEnabled(string featureId);
    }
}

/*
 * Wraps one PerformanceProfile value for display by giving it a localized name and a flag for
 * whether it is the default profile. DisplayName is worked out again on each read from the UITexts
 * strings. The constructor subscribes to the shared LocalizationSource, so a language change
 * raises a change notification for DisplayName and bound views fetch the new text.
 */
using Siemens.Automation.Multiuser.Communication.Common.PerformanceMonitoring;
using Siemens.Automation.Portal.Server.Configuration.Localization;
using Siemens.Automation.Portal.Server.Configuration.Resources;
using Siemens.Automation.UI.Common.ViewModel;

namespace Siemens.Automation.Portal.Server.Configuration.UI.ViewModel
{
    public class PerformanceProfileViewModel : NotifyObject
    {
        #region Properties

        public PerformanceProfile Value { get; }

        /// <summary>
        /// Display name of the profile
        /// </summary>
        public string DisplayName
        {
            get
            {
                switch (Value)
                {
                    case PerformanceProfile.Fast:
                        return UITexts.PerformanceProfile_Fast;
                    case PerformanceProfile.Middle:
                        return UITexts.PerformanceProfile_Middle;
                    case PerformanceProfile.Slow:
                        return UITexts.PerformanceProfile_Slow;
                    default:
                        // Values other than the three named profiles fall back to the enum's own
                        // text, or to its number if that value has no name.
                        return Value.ToString();
                }
            }
        }

        /// <summary>
        /// Indicate whether the profile is the default one.
        /// </summary>
        public bool IsDefault => Value == PerformanceProfile.Fast; // So far the default profile is always "Fast"

        #endregion

        #region Ctors

        public PerformanceProfileViewModel(PerformanceProfile value)
        {
            Value = value;
            // Any PropertyChanged on the localization source re-raises DisplayName, whichever
            // property it names.
            LocalizationSource.Instance.PropertyChanged += (s, e) => OnPropertyChanged(nameof(DisplayName));
        }

        #endregion
    }
}

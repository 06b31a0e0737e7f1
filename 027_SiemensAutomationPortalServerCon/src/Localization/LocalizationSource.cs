using Siemens.Automation.UI.Common.ViewModel;

namespace Siemens.Automation.Portal.Server.Configuration.Localization
{
    /// <summary>
    /// The one source of the configuration UI's texts (missing from the first commit); bound texts
    /// listen to its PropertyChanged to be read again in a new language.
    /// </summary>
    public sealed class LocalizationSource : NotifyObject
    {
        public static LocalizationSource Instance { get; } = new LocalizationSource();

        private LocalizationSource()
        {
        }
    }
}

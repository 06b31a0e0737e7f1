/*
 * Offers the interface languages and passes the chosen one to the injected language settings. The
 * list is built once, in the constructor, and keeps English first. A language change made anywhere
 * raises SelectedLanguage's change, so bound controls read it again.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Siemens.Automation.Portal.Server.Administration;

namespace Siemens.Automation.Multiuser.Administration.UI.ViewModel
{
    /// <summary>
    /// The language of the user interface: English (the texts built in) and every language whose
    /// texts are installed beside this assembly.
    /// </summary>
    public class LanguageSettingsViewModel : ViewModelBase
    {
        private readonly ILanguageSettings m_LanguageSettings;

        public LanguageSettingsViewModel(ILanguageSettings languageSettings)
        {
            if (languageSettings == null)
                throw new ArgumentNullException(nameof(languageSettings));

            m_LanguageSettings = languageSettings;
            // The setter only writes to the settings, and the settings' LanguageChanged event is
            // what reports SelectedLanguage as changed.
            m_LanguageSettings.LanguageChanged += (s, e) => OnPropertyChanged(nameof(SelectedLanguage));
            AvailableLanguages = FindAvailableLanguages();
        }

        public IEnumerable<CultureInfo> AvailableLanguages { get; }

        public CultureInfo SelectedLanguage
        {
            get { return m_LanguageSettings.Language; }
            set { m_LanguageSettings.Language = value; }
        }

        private static IEnumerable<CultureInfo> FindAvailableLanguages()
        {
            var assembly = typeof(LanguageSettingsViewModel).Assembly;
            // If the folder is empty, Path.Combine gives relative paths, so File.Exists checks
            // below the current directory.
            var folder = Path.GetDirectoryName(assembly.Location) ?? string.Empty;
            var satellite = Path.GetFileNameWithoutExtension(assembly.Location) + ".resources.dll";
            // The invariant culture has an empty Name and is skipped; otherwise the check would
            // look for the satellite file in the main folder itself.
            var installed = CultureInfo.GetCultures(CultureTypes.AllCultures)
                .Where(culture => !string.IsNullOrEmpty(culture.Name) && File.Exists(Path.Combine(folder, culture.Name, satellite)));
            // Distinct drops a second "en" when an en satellite folder exists, so folders de and
            // fr give en, de, fr; ToList fixes the list at construction.
            return new[] { CultureInfo.GetCultureInfo("en") }.Concat(installed).Distinct().ToList();
        }
    }
}

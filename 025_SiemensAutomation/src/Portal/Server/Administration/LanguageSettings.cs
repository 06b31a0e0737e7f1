using System;
using System.Globalization;
using System.Linq;

using Siemens.Automation.Portal.Server.Administration._Internal;

namespace Siemens.Automation.Portal.Server.Administration
{
    /// <summary>
    /// The language of the user interface, kept by its culture name in a settings file; without a
    /// saved one it is the culture of the user interface at start. The host applies it (it
    /// follows LanguageChanged).
    /// </summary>
    internal class LanguageSettings : JsonFileStore<string>, ILanguageSettings
    {
        private readonly object m_Lock = new object();
        private CultureInfo m_Language;

        public LanguageSettings(SettingsFile settingsFile) : base(settingsFile)
        {
        }

        public event EventHandler LanguageChanged;

        public CultureInfo Language
        {
            get
            {
                lock (m_Lock)
                {
                    if (m_Language == null)
                    {
                        var name = LoadItems()?.FirstOrDefault();
                        m_Language = string.IsNullOrEmpty(name) ? CultureInfo.CurrentUICulture : CultureInfo.GetCultureInfo(name);
                    }
                    return m_Language;
                }
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException(nameof(value));
                }

                lock (m_Lock)
                {
                    if (value.Equals(m_Language))
                    {
                        return;
                    }
                    m_Language = value;
                    SaveItems(new[] { value.Name });
                }
                LanguageChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}

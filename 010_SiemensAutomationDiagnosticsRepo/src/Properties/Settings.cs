/*
 * The viewer's per-user settings. Each property reads and writes the base indexer under its own
 * name. A value never saved comes from its DefaultSettingValue, converted to the property's type.
 * All access goes through the one synchronized instance that Default returns.
 */
using System.Configuration;

namespace Siemens.Automation.Diagnostics.Report.Viewer.Properties
{
    /// <summary>
    /// The viewer's user settings, kept by the application settings store between sessions.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized marks the instance so that the base class locks its indexer access; the
        /// cast is needed because it is typed as SettingsBase.
        /// </summary>
        private static readonly Settings s_DefaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return s_DefaultInstance; }
        }

        /// <summary>
        /// User-scoped, so the value can be set at run time and is kept per user once Save is
        /// called.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool ViewFullReport
        {
            // The key must equal the property name: the base class finds the setting's attributes
            // through the property of that name and throws SettingsPropertyNotFoundException for
            // any other key.
            get { return (bool)this["ViewFullReport"]; }
            set { this["ViewFullReport"] = value; }
        }

        /// <summary>
        /// 0 until a size is saved; the window then keeps its own default size.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public int MainWindowWidth
        {
            // The unboxing cast holds because the stored value is converted to the property's
            // type, int.
            get { return (int)this["MainWindowWidth"]; }
            set { this["MainWindowWidth"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public int MainWindowHeight
        {
            get { return (int)this["MainWindowHeight"]; }
            set { this["MainWindowHeight"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool MainWindowMaximized
        {
            get { return (bool)this["MainWindowMaximized"]; }
            set { this["MainWindowMaximized"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool ReportListExpanded
        {
            get { return (bool)this["ReportListExpanded"]; }
            set { this["ReportListExpanded"] = value; }
        }
    }
}

namespace Siemens.Automation.Diagnostics.Common
{
    /// <summary>
    /// Constants used for the Windows Error Reporting callback.
    /// </summary>
    public static class WERCallbackConstants
    {
        /// <summary>
        /// WER Key.
        /// </summary>        
        public const string WerDumpsKey = @"SOFTWARE\Microsoft\Windows\Windows Error Reporting\LocalDumps\";

        /// <summary>
        /// WER Registry key.
        /// </summary>        
        public const string WerRegistrySettingsKey = @"Software\Wow6432Node\Siemens\Automation\Global";

        /// <summary>
        /// WER Registry value.
        /// </summary>        
        public const string WerRegistryEnablerSettingName = @"EnableWER";

        /// <summary>
        /// HKLM short.
        /// </summary>
        public const string HklmKey = @"HKEY_LOCAL_MACHINE\";

        /// <summary>
        /// HKCU short.
        /// </summary>
        public const string HkcuKey = @"HKEY_CURRENT_USER\";

        /// <summary>
        /// Report Process Name.
        /// </summary>        
        public const string ReportProcess = "Siemens.Automation.Diagnostics.Report.exe";

        /// <summary>
        /// Dump file.
        /// </summary>        
        public const string DumpFolderValue = "DumpFolder";

    }
}

namespace Siemens.Automation.Portal.Server.Configuration.Resources
{
    /// <summary>
    /// The texts of the configuration UI. No resource file was shipped; these are the plain words
    /// their names give.
    /// </summary>
    public static class UITexts
    {
        public static string PerformanceProfile_Fast => "Fast";
        public static string PerformanceProfile_Middle => "Middle";
        public static string PerformanceProfile_Slow => "Slow";
    }
}

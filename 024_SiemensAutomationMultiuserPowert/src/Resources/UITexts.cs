namespace Siemens.Automation.Portal.Server.Administration.Resources
{
    /// <summary>
    /// The project state texts of the administration views. No resource file was shipped; these
    /// are the plain words their names give.
    /// </summary>
    public static class UITexts
    {
        public static string Unlocked => "Unlocked";
        public static string Locked => "Locked";
        public static string LockedBy => "Locked by";
        public static string InSession => "in session";
    }
}

namespace Siemens.Automation.UI.Common.WPF.Resources
{
    /// <summary>
    /// The button captions of the message box. No resource file was shipped; these are the plain
    /// words their names give.
    /// </summary>
    public static class UITexts
    {
        public static string OK => "OK";
        public static string Cancel => "Cancel";
        public static string Yes => "Yes";
        public static string No => "No";
    }
}

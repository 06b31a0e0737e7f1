namespace Siemens.Automation.UI.Common.WPF.View
{
    /// <summary>
    /// The footer style of a view.
    /// </summary>
    public enum FooterStyle
    {
        /// <summary>
        /// Default
        /// </summary>
        Regular,

        /// <summary>
        /// When the view show in Dialog mode
        /// </summary>
        Dialog,

        /// <summary>
        /// When a dialog with hidden view is open
        /// </summary>
        Hidden
    }
}

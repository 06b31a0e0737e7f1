namespace Siemens.Automation.Diagnostics
{
    /// <summary>
    /// This class contains constants used for HTML rendering
    /// </summary>
    public static class HtmlHelper
    {
        /// <summary>
        /// Non-breaking space entity
        /// </summary>
        public const string Space = "&nbsp;";

        /// <summary>
        /// Copyright sign entity
        /// </summary>
        public const string Copy = "&copy;";

        /// <summary>
        /// Alignment value "center"
        /// </summary>
        public const string Center = "center";

        /// <summary>
        /// Alignment value "left"
        /// </summary>
        public const string Left = "left";

        /// <summary>
        /// Alignment value "right"
        /// </summary>
        public const string Right = "right";

        /// <summary>
        /// Vertical alignment value "middle"
        /// </summary>
        public const string Middle = "middle";

        /// <summary>
        /// Vertical alignment value "top"
        /// </summary>
        public const string Top = "top";

        /// <summary>
        /// Anchor name of the document begin
        /// </summary>
        public const string DocBegin = "DocBegin";

        /// <summary>
        /// Style to hide an element
        /// </summary>
        public const string DisplayNone = "display:none";

        /// <summary>
        /// Link target for a new window
        /// </summary>
        public const string UnderBlank = "_blank";
    }
}

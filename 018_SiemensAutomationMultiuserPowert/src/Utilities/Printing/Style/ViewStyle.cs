namespace Siemens.Automation.Multiuser.Powertools.Utilities.Printing.Style
{
    /// <summary>
    /// The display styles of "-d": cascade (one "name: value" line per field, the default),
    /// short (one line per record, fields separated by semicolons) and tab (a table).
    /// </summary>
    internal enum ViewStyle
    {
        Cascade,
        Short,
        Tab,
    }
}

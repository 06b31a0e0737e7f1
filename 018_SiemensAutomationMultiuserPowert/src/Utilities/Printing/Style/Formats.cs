namespace Siemens.Automation.Multiuser.Powertools.Utilities.Printing.Style
{
    /// <summary>
    /// The widest a column of the table may grow; longer values are cut and end in "...".
    /// </summary>
    internal class TabularFormat
    {
        internal int MaxWidth => 40;
    }

    /// <summary>
    /// The widest a field name of the cascade style may be; the values are aligned after it.
    /// </summary>
    internal class CascadeFormat
    {
        internal int MaxWidth => 30;
    }
}

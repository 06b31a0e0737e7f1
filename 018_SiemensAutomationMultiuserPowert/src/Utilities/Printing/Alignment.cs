namespace Siemens.Automation.Multiuser.Powertools.Utilities.Printing
{
    /// <summary>
    /// How a cell's text is placed in its column.
    /// </summary>
    internal enum Alignment
    {
        Left,
        Center,
        Right,
    }
}

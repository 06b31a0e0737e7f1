/*
 * Holds one column's header text, its width in characters and its alignment.
 */
namespace Siemens.Automation.Multiuser.Powertools.Utilities.Printing
{
    internal class ColumnDefinition
    {
        internal int Width { get; set; }

        internal string Header { get; set; }

        internal Alignment Alignment { get; set; }
    }
}

/*
 * Builds the display Style from a view style, a filter and a pagination switch.
 */
using Siemens.Automation.Multiuser.Powertools.Utilities.Printing.Beautifier;

namespace Siemens.Automation.Multiuser.Powertools.Utilities.Printing.Style
{
    internal interface IStyleFactory
    {
        Style CreateStyle(ViewStyle style, Filter filter, bool isPaginationEnabled);
    }
}

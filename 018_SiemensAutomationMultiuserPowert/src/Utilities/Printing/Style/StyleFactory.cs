/*
 * Maps a view style to a printer. Cascade and Short get their own styles, and every other value
 * falls back to the tabular style. All of them receive the same filter and pagination flag.
 */
using Siemens.Automation.Multiuser.Powertools.Utilities.Printing.Beautifier;

namespace Siemens.Automation.Multiuser.Powertools.Utilities.Printing.Style
{
    internal class StyleFactory : IStyleFactory
    {
        public Style CreateStyle(ViewStyle style, Filter filter, bool isPaginationEnabled)
        {
            switch (style)
            {
                case ViewStyle.Cascade:
                    return new CascadeStyle(filter, isPaginationEnabled);
                case ViewStyle.Short:
                    return new ShortStyle(filter, isPaginationEnabled); 
                default:
                    return new TabularStyle(filter, isPaginationEnabled);
            }
        }
    }
}

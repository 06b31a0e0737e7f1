/*
 * Defines two animated indicators on the timed base. BarProgress moves a # across a 9-cell bar and
 * back, and ColumnProgress cycles three glyphs up and down.
 */
using System;

namespace Siemens.Automation.Multiuser.Powertools.Utilities.Progress
{
    internal sealed class BarProgress : BaseProgress
    {
        public BarProgress() : base(GetPhases())
        { }

        private static System.Collections.Generic.IEnumerable<string> GetPhases()
        {
            var phases = GetPhasesOneDirection();
            // Ten frames forward followed by the same ten reversed give a 20-frame back-and-forth
            // cycle.
            return System.Linq.Enumerable.Concat(phases, System.Linq.Enumerable.Reverse(GetPhasesOneDirection()));
        }

        private static System.Collections.Generic.IEnumerable<string> GetPhasesOneDirection()
        {
            const int barLength = 9;

            for (int i = 0; i < 10; ++i)
                yield return GetString(i, barLength);
        }

        private static string GetString(int i, int barLength)
        {
            // For example, i = 2 gives "-#" and the bar "[-#-------]", while i = 9 gives
            // "[--------#]".
            var filled = "#".PadLeft(i, '-');

            return "[" + filled.PadRight(barLength, '-') + "]";
        }
    }

    internal sealed class ColumnProgress : BaseProgress
    {
        public ColumnProgress() : base(GetPhases())
        { }

        private static System.Collections.Generic.IEnumerable<string> GetPhases()
        {
            string[] phases = { "[_]", "[-]", "[¯]" };
            // Six frames: three forward, then the same three in reverse.
            return System.Linq.Enumerable.Concat(phases, System.Linq.Enumerable.Reverse(phases));
        }
    }
}

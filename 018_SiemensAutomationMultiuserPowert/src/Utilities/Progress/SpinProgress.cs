/*
 * A spinner that cycles four frames (slash, dash, backslash, bar) through the base class's timed
 * redraw.
 */
using System.Collections.Generic;

namespace Siemens.Automation.Multiuser.Powertools.Utilities.Progress
{
    internal sealed class SpinProgress : BaseProgress
    {
        public SpinProgress() : base(GetPhases())
        { }

        private static IEnumerable<string> GetPhases()
        {
            return new[] { "[/]", "[-]", @"[\]", "[|]" };
        }
    }
}

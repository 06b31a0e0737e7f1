/*
 * Orders reports by Reason, case-insensitively in the invariant culture. A null report ranks
 * lowest, equal reasons compare as 0, and a reason equal to "Portal" ranks above every other
 * reason. Remaining pairs use plain case-insensitive order, e.g. "assert" < "Crash", while "Crash"
 * against "portal" makes "portal" greater.
 */
using System;
using System.Collections.Generic;
using Siemens.Automation.Diagnostics.Report.Viewer.Common.ViewModel;

namespace Siemens.Automation.Diagnostics.Report.Viewer.ViewModel
{
    public class ReportViewModelReasonComparer : IComparer<ReportViewModel>
    {
        private static readonly StringComparer s_StringComparer = StringComparer.InvariantCultureIgnoreCase;

        private const string s_Portal = "Portal";

        public int Compare(ReportViewModel x, ReportViewModel y)
        {
            if (ReferenceEquals(x, y))
            {
                return 0;
            }

            if (x == null)
            {
                return -1;
            }

            if (y == null)
            {
                return 1;
            }

            // Checked first so that two Portal reasons give 0 instead of 1.
            if (s_StringComparer.Equals(x.Reason, y.Reason))
            {
                return 0;
            }

            if (s_StringComparer.Equals(x.Reason, s_Portal))
            {
                return 1;
            }

            if (s_StringComparer.Equals(y.Reason, s_Portal))
            {
                return -1;
            }

            return s_StringComparer.Compare(x.Reason, y.Reason);
        }
    }
}

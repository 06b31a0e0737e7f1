/*
 * Settable IDiagnosticsReportBundle whose Reports stays null, not empty, until it is assigned.
 */
using System;
using System.Collections.Generic;

namespace Siemens.Automation.Diagnostics.Report.Transform.Model
{
    public class DiagnosticsReportBundle : IDiagnosticsReportBundle
    {
        public Guid BundleId { get; set; }

        public IEnumerable<IDiagnosticsReport> Reports { get; set; }
    }
}

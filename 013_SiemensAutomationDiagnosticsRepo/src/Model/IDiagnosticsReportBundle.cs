using System;
using System.Collections.Generic;

namespace Siemens.Automation.Diagnostics.Report.Transform.Model
{
    /// <summary>
    /// The reports read from one archive.
    /// </summary>
    public interface IDiagnosticsReportBundle
    {
        Guid BundleId { get; }

        IEnumerable<IDiagnosticsReport> Reports { get; }
    }
}

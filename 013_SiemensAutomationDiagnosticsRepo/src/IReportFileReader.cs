using System.IO;

namespace Siemens.Automation.Diagnostics.Report.Transform
{
    /// <summary>
    /// An opened report archive: its report entries and the error report of each entry.
    /// </summary>
    public interface IReportFileReader
    {
        DiagnosticsReportEntry[] Entries { get; }

        /// <summary>
        /// The error report XML of the entry, read from the start; the caller disposes it.
        /// </summary>
        Stream GetErrorReportStream(DiagnosticsReportEntry entry);
    }
}

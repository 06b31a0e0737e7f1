using System.IO;

namespace Siemens.Automation.Diagnostics.Report.Transform.Model
{
    /// <summary>
    /// Reads a diagnostics report archive (.dr) into a report bundle.
    /// </summary>
    public interface IDiagnosticsReportReader
    {
        IDiagnosticsReportBundle ReadDiagnosticsReportFile(Stream drFileStream);

        IDiagnosticsReportBundle ReadDiagnosticsReportFile(IReportFileReader fileReader);
    }
}

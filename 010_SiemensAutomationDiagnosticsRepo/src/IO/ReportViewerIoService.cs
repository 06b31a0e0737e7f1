/*
 * Puts temporary file paths in a viewer folder under the user's temp directory, creating that
 * folder first if it is absent.
 */
namespace Siemens.Automation.Diagnostics.Report.Viewer.IO
{
    internal class ReportViewerIoService : AbstractIoService
    {
        public override string GetTempFilePath(string extension)
        {
            string tempDirectory = PathCombine(PathGetTempPath(), Constants.ViewerTempDirectoryName);
            EnsureDirectoryExists(tempDirectory);

            // Only a path is returned; no file is created.
            return PathCombine(tempDirectory, PathChangeExtension(PathGetRandomFileName(), extension));
        }
    }
}

/*
 * Starts an executable with all three standard streams redirected and returns it wrapped in
 * SystemProcess, which begins reading output and error at once.
 */
using System.Diagnostics;
using System.IO;

namespace Siemens.Automation.Diagnostics.Client.Utilities
{
    /// <summary>
    /// Implementation of <see cref="IProcessStarter"/> with <see cref="System.Diagnostics.Process"/>.
    /// </summary>
    internal sealed class SystemProcessStarter : IProcessStarter
    {
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Siemens.Usage", "USA1013:AssemblySystemForbidddenParts",
            Justification = "We need to start the ADIAG report process.")]
        public Utilities.IProcess Start(string fileName, string arguments)
        {
            // Redirection requires UseShellExecute to be false. The working directory is the
            // executable's folder, so tools\app.exe runs in tools. A null directory falls back to
            // empty, and null arguments become an empty string.
            var startInfo = new ProcessStartInfo
            {
                FileName = fileName,
                Arguments = arguments ?? string.Empty,
                WorkingDirectory = Path.GetDirectoryName(fileName) ?? string.Empty,
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };

            Process process = new Process { StartInfo = startInfo };
            process.Start();

            return new SystemProcess(process);
        }
    }
}

using System;
using System.IO;
using System.IO.Packaging;
using System.Linq;

namespace Siemens.Automation.Diagnostics.Utilities
{
    /// <summary>
    /// Represents a <see langword="class"/> for creating a zip file if trace files exist. 
    /// </summary>
    internal class BinaryTraceFileHelper
    {
        #region // Members

        /// <summary>
        /// The allowed file pattern for trace files.
        /// </summary>
        private const string TraceFilePattern = "TraceFile_";

        /// <summary>
        /// The allowed file extension for trace files.
        /// </summary>
        private const string TraceFileExtension = "*.btf";

        /// <summary>
        /// The uri to save the binary trace files inside the diagnostics report file.
        /// </summary>
        private const string BinaryTraceFileUri = "/{0}/Attachments/BinaryTraces.zip";

        /// <summary>
        /// The file to save the binary traces on file system.
        /// </summary>
        private const string BinaryTraceZipFile = "BinaryTraces.zip";

        /// <summary>
        /// The path to binary trace files in the common application data folder.
        /// </summary>
        private const string BinaryTracesPath = @"Siemens\Automation\TraceEngine\BinaryTraces";

        /// <summary>
        /// The buffer size for copy streams.
        /// </summary>
        private const int BufferSize = 16 * 1024;

        /// <summary>
        /// Represents the parent directory of the BinaryTraceFiles directory, where the trace files exists.
        /// </summary>
        private readonly string m_BinaryTraceFilePath;

        /// <summary>
        /// The member bool variable indicates if the user used the Feature Switch.
        /// </summary>
        private readonly bool m_FeatureSwitch;
        #endregion

        #region // Ctor
        
        /// <summary>
        /// Initializes a new instance of the <see cref="BinaryTraceFileHelper"/> class. 
        /// </summary>
        /// <param name="featureSwitch">
        /// Indicates if Feature Switch API was used.
        /// </param>
        /// <param name="binaryTraceFilePath">
        /// Path to binary trace files on disk.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// Binary trace file path is empty or null.
        /// </exception>
        internal BinaryTraceFileHelper(bool featureSwitch, string binaryTraceFilePath)
        {
            // An empty path is rejected with the same ArgumentNullException as a null one.
            if (string.IsNullOrEmpty(binaryTraceFilePath))
            {
                throw new ArgumentNullException("binaryTraceFilePath", "The paramter is null or empty.");
            }

            // Save collaborators.
            m_FeatureSwitch = featureSwitch;
            m_BinaryTraceFilePath = binaryTraceFilePath;
        }
        #endregion

        #region // Public members
        
        /// <summary>
        /// Enroll the binary trace files into diagnostics report.
        /// </summary>
        /// <param name="zipFile">The file zipFile.</param>
        /// <param name="crashGuid">The crash guid.</param>
        /// <remarks>
        /// Reduces the indentation by applying the early return principle,
        /// creates package parts as needed and adds them to the archive.
        /// </remarks>
        internal void AddBinaryTraceFilesToDiagnosticsReport(string zipFile, string crashGuid)
        {
            // Return if the user did not use Feature Switch or the binary trace file path does not exist.
            if (!m_FeatureSwitch)
            {
                return;
            }

            // The folder must exist before GetFiles is called, because GetFiles throws on a
            // missing directory.
            if (!Directory.Exists(m_BinaryTraceFilePath))
            {
                return;
            }

            // Create binary trace files to be saved later in the zip file if there are some trace files.
            string[] binaryTraceFilesFromFileSystem = GetFilesFromFileSystem();
            // With no matching trace files no temporary archive is written and the report is left
            // untouched.
            if (0 == binaryTraceFilesFromFileSystem.Length)
            {
                return;
            }

            // Save the binary trace files in the temp folder, later copied into diagnostics report.
            var binaryTracesFilePath = Path.GetTempPath() + BinaryTraceZipFile;
            // The archive always goes to the same fixed name in the temp folder, so concurrent
            // runs in one user session write to the same file.
            ZipHelper.CreateZip(binaryTracesFilePath, m_BinaryTraceFilePath, binaryTraceFilesFromFileSystem);
            // The report package is only opened after the temporary archive is complete.
            AddBinraryTraceFileToZip(zipFile, crashGuid, binaryTracesFilePath);
        }
        
        /// <summary>
        /// Gets the binary trace files path.
        /// </summary>
        /// <returns>
        /// The path to the location of binary traces in the common application data folder.
        /// </returns>
        static internal string GetBinaryTracePath()
        {
            // This is a static default location; instances use whatever path was passed to the
            // constructor.
            return
              Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), BinaryTracesPath);
        }

        #endregion

        #region // Private members
        
        /// <summary>
        /// Adds the binarytrace file to zip.
        /// </summary>
        /// <param name="zipFile">The file zipFile.</param>
        /// <param name="crashGuid">The crash guid.</param>
        /// <param name="fileToAdd">The file to add.</param>
        private void AddBinraryTraceFileToZip(string zipFile, string crashGuid, string fileToAdd)
        {
            // We need to open the MSUA file in order to be able to read from it without having to output it first.
            using (FileStream zipFileStream = File.Open(zipFile, FileMode.Open, FileAccess.ReadWrite))
            {
                // Open the Open XML file.
                using (Package package = Package.Open(zipFileStream, FileMode.Open, FileAccess.ReadWrite))
                {
                    // Create a new part in the extracted .msua file.
                    PackagePart binaryTraceFilesPart = package.CreatePart(new Uri(string.Format(BinaryTraceFileUri, crashGuid), UriKind.Relative),
                    "application/octet-stream", CompressionOption.Maximum);
                    // The part is created before its content is copied, so if this open fails the
                    // disposed package still keeps an empty part.
                    using (Stream fileToAddStream = File.Open(fileToAdd, FileMode.Open, FileAccess.Read))
                    {
                        // Copy the file content in the new part.
                        using (Stream binaryTraceStream = binaryTraceFilesPart.GetStream())
                        {
                            // Closing the part stream and then the package is what commits the
                            // compressed data to the report file.
                            CopyStream(fileToAddStream, binaryTraceStream);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Copies the contents of input to output. Doesn't close either stream.
        /// </summary>
        /// <param name="source">The source param.</param>
        /// <param name="target">The target param.</param>
        private static void CopyStream(Stream source, Stream target)
        {
            // Filetransfer by copying content in a buffer with the predefined size.
            byte[] buffer = new byte[BufferSize];
            int read;
            // Read may return fewer bytes than requested, so only the count actually read is
            // written; zero marks the end of the source.
            while ((read = source.Read(buffer, 0, BufferSize)) > 0)
            {
                target.Write(buffer, 0, read);
            }
        }

        /// <summary>
        /// Gets all filenames which follow certain patterns.
        /// </summary>
        /// <returns>
        /// List of full paths of trace files.
        /// </returns>
        private string[] GetFilesFromFileSystem()
        {
            // The extension filter alone can also match longer extensions beginning with .btf, and
            // the name prefix check is case-sensitive, so only names starting exactly with
            // TraceFile_ pass.
            return Directory.GetFiles(m_BinaryTraceFilePath, TraceFileExtension)
                .Select(file => new { file, fileName = Path.GetFileNameWithoutExtension(file) })
                .Where(e => e.fileName.StartsWith(TraceFilePattern))
                .Select(e => e.file)
                .ToArray();
        }
        #endregion
    }
}

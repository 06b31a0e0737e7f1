/*
 * Builds a validated description of the program being reported on, from either an ADR file on disk
 * or a live process id taken from the command line. The constructor chooses the mode, resolves the
 * process name and image path, and lets an executable given with /pe: override both. It then reads
 * file version info, decides validity and writes either a summary or a failure line to the event
 * log. Most failed checks throw from the constructor. Validity is decided once and never changes,
 * and the process getters throw while it is false.
 */
using System;
using System.Globalization;
using System.IO;
using System.Diagnostics;
using System.Text;

namespace Siemens.Automation.Diagnostics
{
    /// <summary>
    /// Summary description for GlobalConfiguration.
    /// </summary>
    public class GlobalConfiguration
    {
        /// <summary>
        /// Returned by ProductName, ProductVersion and FileVersion when no version info was read or
        /// the matching field is null.
        /// </summary>
        private const string m_UnknownPropertyValue = "unknown";

        private string m_ProcessName;
        private string m_ProcessPath;
        private int m_ProcessId;
        /// <summary>
        /// Set only at the end of the constructor. ProcessId, ProcessName, ProcessPath,
        /// DirectInvocation and IsProcessRunning throw InvalidOperationException while it is false.
        /// </summary>
        private bool m_IsValid;
        /// <summary>
        /// True only in running-process mode when the target id equals this process's own id. It is
        /// never assigned in ADR file mode, so it keeps its default of false there.
        /// </summary>
        private bool m_DirectInvocation;
        private bool m_IsProcessRunning;
        /// <summary>
        /// Stays null when no name or path was resolved, or when the image file could not be found
        /// while reading version info.
        /// </summary>
        private FileVersionInfo m_FileVersionInfo;

        public int ProcessId
        {
            get
            {
                if (!IsValid)
                    throw new InvalidOperationException("Object not initialized properly!");

                return m_ProcessId;
            }
        }

        public string ProcessName
        {
            get
            {
                if (!IsValid)
                    throw new InvalidOperationException("Object not initialized properly!");

                return m_ProcessName;
            }
        }

        public string ProcessPath
        {
            get
            {
                if (!IsValid)
                    throw new InvalidOperationException("Object not initialized properly!");

                return m_ProcessPath;
            }
        }

        public bool DirectInvocation
        {
            get
            {
                if (!IsValid)
                    throw new InvalidOperationException("Object not initialized properly!");

                return m_DirectInvocation;
            }
        }

        public bool IsProcessRunning
        {
            get
            {
                if (!IsValid)
                    throw new InvalidOperationException("Object not initialized properly!");

                return m_IsProcessRunning;
            }
        }
        
        public bool IsValid
        {
            get
            {
                return m_IsValid;
            }
        }

        /// <summary>
        /// Unlike the process properties above, this property and the three version properties
        /// below do not check IsValid, so they can be read on an invalid object.
        /// </summary>
        public FileVersionInfo FileVersionInfo
        {
            get { return m_FileVersionInfo; }
        }

        public string ProductName
        {
            get
            {
                if (m_FileVersionInfo != null)
                {
                    if (m_FileVersionInfo.ProductName != null)
                        return m_FileVersionInfo.ProductName;
                }

                return m_UnknownPropertyValue;
            }
        }

        public string ProductVersion
        {
            get
            {
                if (m_FileVersionInfo != null)
                {
                    if (m_FileVersionInfo.ProductVersion != null)
                        return m_FileVersionInfo.ProductVersion;
                }

                return m_UnknownPropertyValue;
            }
        }

        public string FileVersion
        {
            get
            {
                if (m_FileVersionInfo != null)
                {
                    if (m_FileVersionInfo.FileVersion != null)
                        return m_FileVersionInfo.FileVersion;
                }

                return m_UnknownPropertyValue;
            }
        }

        public GlobalConfiguration(CommandLineParameters commandLineParameters)
        {
            if (commandLineParameters == null)
                throw new ArgumentNullException("commandLineParameters", "Value must not be null.");

            m_IsValid = false;

            // Read in both modes. In ADR file mode it is only used in the event log text.
            m_ProcessId = commandLineParameters.ProcessId;

            string adrFile = null;

            if (commandLineParameters.HasAdrFile)
            {
                adrFile = commandLineParameters.AdrFile;
            }

            // A given ADR file selects offline mode. The program is described from files on disk
            // rather than from a running process.
            if (adrFile != null)
            {
                if(adrFile.Length <= 0)
                    throw new InvalidOperationException("ADR file must not be an empty string!");

                if(!File.Exists(adrFile))
                    throw new InvalidOperationException("ADR file does not exist!");

                if (commandLineParameters.HasProcessExecutable)
                {
                    m_ProcessName = Path.GetFileNameWithoutExtension(commandLineParameters.ProcessExecutable);
                    m_ProcessPath = commandLineParameters.ProcessExecutable;
                }
                else
                {
                    // The image is taken to sit next to the ADR file under the ADR name minus its
                    // last extension, e.g. "D:\dumps\Tool.exe.adr" gives name "Tool.exe" and path
                    // "D:\dumps\Tool.exe".
                    m_ProcessName = Path.GetFileNameWithoutExtension(adrFile);
                    m_ProcessPath = Path.Combine(Path.GetDirectoryName(adrFile), m_ProcessName);
                }

                // Checked for both naming sources, so a /pe: path that does not exist also ends
                // construction here.
                if(!File.Exists(m_ProcessPath))
                    throw new FileNotFoundException(string.Format(CultureInfo.InvariantCulture, "Specified module {0} in {1} does not exist!", m_ProcessName, m_ProcessPath));

                m_IsProcessRunning = false;
            }
            else
            {
                // Zero is rejected here because, without an ADR file, the id is the only way to
                // find the target.
                if (m_ProcessId == 0)
                    throw new InvalidOperationException("Process id of 0 is not valid!");

                Process p = null;

                // GetProcessById throws ArgumentException when no process has this id, so a
                // process that has already exited stops construction here.
                p = Process.GetProcessById(m_ProcessId);

                if (p == null)
                    throw new ArgumentNullException("p", "Cannot connect to process");

                // Disposing the Process releases its handle once the name and main module path
                // have been copied out.
                using (p)
                {
                    m_ProcessName = p.ProcessName;
                    // If no main module is returned the path stays null, and the object ends up
                    // invalid unless /pe: supplies one below.
                    if (p.MainModule != null)
                        m_ProcessPath = p.MainModule.FileName;
                }

                // The executable named by /pe: wins over the process's main module, which is the
                // runtime host where the program runs in one.
                if (commandLineParameters.HasProcessExecutable)
                {
                    m_ProcessName = Path.GetFileNameWithoutExtension(commandLineParameters.ProcessExecutable);
                    m_ProcessPath = commandLineParameters.ProcessExecutable;
                }
                p = null;
                
                // Compares with this process's own id to tell whether the program is reporting on
                // itself.
                if (Process.GetCurrentProcess().Id == m_ProcessId)
                {
                    m_DirectInvocation = true;
                }
                else
                {
                    m_DirectInvocation = false;
                }

                m_IsProcessRunning = true;
            }

            // Only a FileNotFoundException is swallowed, leaving version info null and the version
            // properties at "unknown". Any other exception from reading version info propagates
            // out of the constructor.
            if (m_ProcessName != null && m_ProcessPath != null)
            {
                try
                {
                    m_FileVersionInfo = FileVersionInfo.GetVersionInfo(m_ProcessPath);
                }
                catch (FileNotFoundException)
                {
                    Trace.WriteLine("Cannot retrieve FileInfoVersion");
                }
            }

            if (m_ProcessName != null && m_ProcessPath != null)
            {
                // In running mode the id is already known to be nonzero here, so validity rests on
                // both strings being set. In ADR file mode the id is not checked at all.
                if (m_ProcessId != 0 || !m_IsProcessRunning)
                {
                    m_IsValid = true;
                }
            }

            if (m_IsValid)
            {
                StringBuilder info = new StringBuilder();
                info.Append("Reporting for process ");
                info.Append(m_ProcessName);
                info.Append(" (ID = ");
                info.Append(m_ProcessId.ToString(CultureInfo.InvariantCulture));
                info.Append(", image file = ");
                info.Append(m_ProcessPath);
                info.Append(", general report = ");
                info.Append(m_DirectInvocation.ToString(CultureInfo.InvariantCulture));
                info.Append(", IsRunning = ");
                info.Append(m_IsProcessRunning.ToString(CultureInfo.InvariantCulture));
                info.Append(Environment.NewLine);
                info.Append("Command line arguments:");
                info.Append(Environment.NewLine);
                info.Append(commandLineParameters.ToString());

                EventLogHelper.WriteInformation(info.ToString());
            }
            else
            {
                // adrFile is null in running-process mode, so the file part of this message is
                // blank then.
                EventLogHelper.WriteInformation(string.Format(CultureInfo.InvariantCulture, "Initialization for process with ID {0} and config file {1} failed!",
                    m_ProcessId, adrFile));
            }
        }
    }
}

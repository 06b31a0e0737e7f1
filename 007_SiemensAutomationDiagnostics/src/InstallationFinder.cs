#pragma warning disable 1591
using System;
using System.IO;
using System.Reflection;


namespace Siemens.Automation.Diagnostics
{
    /// <summary>
    /// Finds the installation of the report executable.
    /// </summary>
    public static class InstallationFinder
    {

        #region Private fields
        private const string m_CodebasePathReplacement = @"file:\";

        #endregion

        #region Public Const

   
        /// <summary>File name of the report executable.</summary>
        public const string ProcessName = @"Siemens.Automation.Diagnostics.Report.exe";
        #endregion //Public Const

        /// <summary>
        /// Gets the absolute installation path.
        /// </summary>
        /// <returns>Full path of the report executable; only the executable name if the installation path can not be determined.</returns>
        public static string GetAbsoluteInstallationPath()
        {
            // Any failure leaves an empty folder, so the result falls back to the bare executable
            // name.
            string exePath = string.Empty;

            try
            {
                // With shadow copying, Location points at the copy cache, so the folder is taken
                // from the code base instead.
                if (AppDomain.CurrentDomain.ShadowCopyFiles)
                {
                    exePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().CodeBase);
                    // Only a code base of the "file:\" form is turned into a plain folder; any
                    // other form gives the bare executable name.
                    if (exePath.StartsWith(m_CodebasePathReplacement))
                    {
                        exePath = exePath.Replace(m_CodebasePathReplacement, String.Empty);
                    }
                    else
                    {
                        exePath = string.Empty;
                    }
                }
                else
                {
                    exePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                }
            }
            catch (Exception)
            {
                exePath = string.Empty;
            }


            return Path.Combine(exePath, InstallationFinder.ProcessName);
        }
    }
}

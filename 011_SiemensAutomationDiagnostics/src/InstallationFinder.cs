using System;
using System.Reflection;
using System.IO;

namespace Siemens.Automation.Diagnostics
{
    /// <summary>
    /// Helper class to find the installation path of the report application.
    /// </summary>
    public static class InstallationFinder
    {
        #region Constants
        /// <summary>
        /// Name of the process of the report application.
        /// </summary>
        public const string ProcessName = "Siemens.Automation.Diagnostics.Report.exe";

        private const string m_CodebasePathReplacement = @"file:\";
        #endregion

        #region Methods
        /// <summary>
        /// Looks for the installation path of the report application on the assembly calling this method.
        /// </summary>
        public static string GetAbsoluteInstallationPath()
        {
            string path = string.Empty;

            try
            {
                // Under shadow copying, Location points at the shadow copy cache, so the original
                // folder is taken from CodeBase instead.
                if (AppDomain.CurrentDomain.ShadowCopyFiles)
                {
                    path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().CodeBase);
                    // The directory name of a file URI keeps the scheme prefix, e.g.
                    // "file:\C:\App"; stripping it leaves "C:\App". Any other CodeBase form falls
                    // back to an empty path.
                    if (path.StartsWith(m_CodebasePathReplacement))
                    {
                        path = path.Replace(m_CodebasePathReplacement, string.Empty);
                    }
                    else
                    {
                        path = string.Empty;
                    }
                }
                else
                {
                    path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                }
            }
            catch (Exception)
            {
                path = string.Empty;
            }

            // On failure the path is empty, so only the bare executable name is returned.
            return Path.Combine(path, ProcessName);
        }
        #endregion
    }
}

using System.IO;

namespace Siemens.Automation.Diagnostics
{
    /// <summary>
    /// Collection of static help functions for application startup.
    /// </summary>
    static internal class StartUpHelper
    {
        #region Internal methods

        /// <summary>
        /// Determines whether a debug option is active or not.
        /// Debug options are represented by text files that reside in the program folder.
        /// </summary>
        internal static bool IsDebugOptionActive(string optionName)
        {
            // Check if the file exists - the existence of the file represents the debug option
            if (File.Exists(Path.Combine(GetRootPath(), "Siemens.Automation.Diagnostics.Report.exe." + optionName)))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Gets the installation path of the currently executed reporting application.
        /// </summary>
        /// <returns>The root path.</returns>
        private static string GetRootPath()
        {
            return Path.GetDirectoryName(System.Reflection.Assembly.GetCallingAssembly().CodeBase).Replace("file:\\", "");
        }

        /// <summary>
        /// Determines whether the drive identified by <paramref name="absolutePath"/> 
        /// has enough free space to save a report.
        /// </summary>
        /// <param name="absolutePath">Absolute path of the current report folder or file.</param>
        /// <param name="driveInfo">Provides access to information on a drive, out parameter will not be null.</param>
        /// <returns>Returns <c>True</c> if there is enough disk space for a report else <c>False</c>.</returns>
        internal static bool IsEnoughDiskSpaceAvailable(string absolutePath, out DriveInfo driveInfo)
        {
            driveInfo = new DriveInfo(absolutePath);
            return driveInfo.AvailableFreeSpace >= 512000L;
        }        

        #endregion
    }
}

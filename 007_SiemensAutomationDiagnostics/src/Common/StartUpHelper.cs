#pragma warning disable 1591
using System;
using System.Reflection;
using System.IO;

namespace Siemens.Automation.Diagnostics.Common
{
    /// <summary>
    /// Class to help when executing start up.
    /// </summary>
    public static class StartUpHelper
    {
        /// <summary>
        /// Finds out if the given debug option is active.
        /// </summary>
        /// <param name="assemblyName">Assembly name.</param>
        /// <param name="optionName">Option name.</param>
        /// <returns>True if the option is active.</returns>
        public static bool IsDebugOptionActive(string assemblyName, string optionName)
        {
            // A debug option is on when a marker file named "assembly.option" exists next to the
            // calling assembly, for example "Tool.Trace".
            string filePath = Path.Combine(GetRootPath(), assemblyName + "." + optionName);
            

            return File.Exists(filePath);
        }

        /// <summary>
        /// Gets the root path.
        /// </summary>
        /// <returns>The folder of the calling assembly.</returns>
        private static string GetRootPath()
        {
            // The caller is whoever called GetRootPath, which is always this class, so the folder
            // is this assembly's; the "file:\" prefix is stripped from the code base.
            return Path.GetDirectoryName(Assembly.GetCallingAssembly().CodeBase).Replace(@"file:\", "");
        }

        /// <summary>
        /// Informs if there is enough space on the disk where absolutePath is.
        /// </summary>
        /// <param name="absolutePath">Absolute path.</param>
        /// <param name="driveInfo">Information about disk related to absolutePath.</param>
        /// <returns>True if there is enough free space.</returns>
        public static bool IsEnoughDiskSpaceAvailable(string absolutePath, out DriveInfo driveInfo)
        {
            // DriveInfo takes only the root of the path; a UNC path makes the constructor throw.
            driveInfo = new DriveInfo(absolutePath);

            // The threshold is 512,000 bytes, just under 500 KB.
            return (driveInfo.AvailableFreeSpace >= 512000L);
        }
    }
}

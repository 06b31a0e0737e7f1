namespace Siemens.Automation.FileIO.Private.Utilities
{
    using System;
    using System.IO;
    using System.Reflection;
    using Siemens.Automation.FileIO.Private.Deployment;

    /// <summary>
    /// Class to provide basic functionality for accessing path from asseblies or by an valid deployment identifier
    /// </summary>
    internal static class BasePath
    {
        /// <summary>
        /// Method for get the path of the given assembly
        /// </summary>
        /// <param name="assembly"></param>
        /// <returns></returns>
        internal static string GetAssemblyDirectory(Assembly assembly)
        {
            if (assembly == null)
            {
                throw new ArgumentNullException("assembly", "The parameter 'assembly' is null");
            }

            // '#' would end the path at a URI fragment, so it is escaped before parsing; otherwise
            // a folder with '#' in its name is cut short.
            Uri assemblyUri = new Uri(assembly.CodeBase.Replace("#", "%23"));
            return Path.GetDirectoryName(assemblyUri.LocalPath);
        }

        /// <summary>
        /// Method for get the current install root. the install root is the path from FileIO.dll without "bin"
        /// </summary>
        /// <returns></returns>
        internal static string GetInstallRoot()
        {
            // The parent of this assembly's folder, e.g. "C:\Tool\bin\FileIO.dll" gives "C:\Tool".
            return Path.GetDirectoryName(BasePath.GetAssemblyDirectory(Assembly.GetExecutingAssembly()));
        }

        /// <summary>
        /// Method for get the current user path of application data.
        /// </summary>
        /// <returns></returns>
        internal static string GetCurrentUserPath()
        {
            const string FileNameUserDeploymentIdentifier = "Automation-Global-DeploymentIdentifier.xml";
            const string DeploymentIdentifierUserPath = "PersonalAppDataPath";
            try
            {
                DeploymentXmlFile _deploymentFile = new DeploymentXmlFile();
                _deploymentFile.ReadXmlFile(FileNameUserDeploymentIdentifier);
                return BasePath.GetDeploymentPath(_deploymentFile, DeploymentIdentifierUserPath);
            }
            catch (DeploymentXmlException)
            {
                // Without a usable deployment file the documented default applies, the user's
                // roaming application data (...\AppData\Roaming\Siemens\Automation).
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Siemens", "Automation");
            }
        }

        /// <summary>
        /// Method for get the path to the application data which all users have access
        /// </summary>
        /// <returns></returns>
        internal static string GetAllUserPath()
        {
            const string FileNameAllUserDeploymentIdentifier = "Automation-LocalFileService-DeploymentIdentifier.xml";
            const string DeploymentIdentifierAllUserPath = "LocalFileStrategy_AllUserInstallation";
            try
            {
                DeploymentXmlFile _deploymentFile = new DeploymentXmlFile();
                _deploymentFile.ReadXmlFile(FileNameAllUserDeploymentIdentifier);
                return BasePath.GetDeploymentPath(_deploymentFile, DeploymentIdentifierAllUserPath);
            }
            catch (DeploymentXmlException)
            {
                // Without a usable deployment file the documented default applies, the common
                // application data (C:\ProgramData\Siemens\Automation).
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Siemens", "Automation");
            }
        }

        /// <summary>
        /// Return the path to the temporary folder for temporary files
        /// </summary>
        /// <returns></returns>
        internal static string GetTempPath()
        {
            return Path.GetTempPath();
        }

        /// <summary>
        /// Method to get and validation of the path from an deployment file
        /// </summary>
        /// <param name="deploymentFile"></param>
        /// <param name="deploymentIdentifier"></param>
        /// <returns></returns>
        private static string GetDeploymentPath(DeploymentXmlFile deploymentFile, string deploymentIdentifier)
        {
            string deploymentPath = deploymentFile.GetPath(deploymentIdentifier);
            if (string.IsNullOrEmpty(deploymentPath))
            {
                // Turns a missing entry into the same exception the callers catch, so they return
                // null for it too.
                throw new DeploymentXmlException("The deploymentPath is null or empty.");
            }

            // normally this program runs in a similar environment as ie agent and window explorer
            // that means for getting the match relative paths, it is requred that absolute paths have to be normalized like "C:\path\file.txt"
            return Path.GetFullPath(deploymentPath);
        }
    }
}

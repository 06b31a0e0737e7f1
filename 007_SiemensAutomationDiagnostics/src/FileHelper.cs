#define CODE_ANALYSIS
#pragma warning disable 1591
using System;
using System.IO;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

using System.Text;
using System.Globalization;
using System.Security;
using System.Text.RegularExpressions;
using System.Xml.XPath;
using Siemens.Automation.Diagnostics.Common;

namespace Siemens.Automation.Diagnostics
{
    /// <summary>
    /// Provides file related functionalities
    /// </summary>
    public static class FileHelper
    {
        #region Public Const


        /// <summary>Name of the node attribute holding a special folder.</summary>
        public const string SpecialFolder = "SpecialFolder";

        /// <summary>Name of the node attribute holding an environment variable.</summary>
        public const string EnvironmentVariable = "EnvironmentVariable";

        /// <summary>Name of the node attribute holding a registry key.</summary>
        public const string RegistryKey = "RegistryKey";

        /// <summary>Name of the node attribute holding a registry value.</summary>
        public const string RegistryValue = "RegistryValue";


        #endregion Public Const

        #region Public Methods

        /// <summary>
        /// Gets a relative attachment path out of an absolute attachment path string.
        /// </summary>
        /// <param name="attachmentPath">The absolute attachment path.</param>
        /// <param name="baseFolder">Base folder for relative attachment paths.</param>
        /// <returns>A relative attachment path.</returns>
        public static string GetRelativeAttachmentFilePath(string attachmentPath, string baseFolder)
        {
            // The base-folder prefix test ignores case, so "C:\Data\x.txt" under base "c:\data"
            // yields "x.txt"; paths outside the base, or null or empty input, come back unchanged.
            string returnValue = attachmentPath;
            if (null != attachmentPath && attachmentPath.Length > 0 &&
                (null != baseFolder && baseFolder.Length > 0) &&
                (attachmentPath.ToUpperInvariant().StartsWith(baseFolder.ToUpperInvariant())))
            {
                // The prefix is cut by the base folder's length, so a base such as "C:\Data" also
                // matches "C:\Database\x.txt" and returns "base\x.txt".
                returnValue = attachmentPath.Substring(baseFolder.Length);

                // A base folder given without a trailing separator leaves one at the front of the
                // remainder; dropping it keeps the result relative instead of rooted.
                if (returnValue.Length > 0 && Path.DirectorySeparatorChar == returnValue[0])
                {
                    returnValue = returnValue.Remove(0, 1);
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Gets a filename out of an full filename.
        /// </summary>
        /// <param name="fileName">A full filename.</param>
        /// <param name="defaultFileName">A default filename.</param>
        /// <returns>A filename or - if an error occurs - the defaultname given.</returns>
        [SuppressMessage("Siemens.Usage", "USA1026",
             Justification = "Methods of .Net Framework throw arguments exceptions which are catched and passed on by return values")]
        public static string GetFileName(string fileName, string defaultFileName)
        {
            // Null or empty input returns the default name without calling the framework at all.
            string returnValue = defaultFileName;
            try
            {
                if (null != fileName && fileName.Length > 0)
                {
                    returnValue = System.IO.Path.GetFileName(fileName);
                }
            }
            catch (ArgumentException)
            {
                returnValue = defaultFileName;
            }

            return returnValue;
        }

        /// <summary>
        /// Reads a path from the inner text of a node.
        /// </summary>
        /// <remarks>
        /// In case of catching an <see cref="ArgumentException"/> this method
        /// returns null. 
        /// </remarks>
        /// <param name="node">The node.</param>
        /// <returns>The path or null if an error occured.</returns>
        [SuppressMessage("Siemens.Usage", "USA1026",
             Justification = "Methods of .Net Framework throw arguments exceptions which are catched and passed on by return values")]
        public static string GetPathFromInnerText(IXPathNavigable node)
        {
            string returnValue = null;
            if (null != node)
            {
                // The node's full text value is taken as the path, with no trimming.
                returnValue = node.CreateNavigator().Value;
                try
                {
                    // The call is used only for its exception on invalid path characters; its
                    // result is discarded and an invalid path turns into null.
                    if (null != returnValue && returnValue.Length > 0)
                    {
                        // just trigger it, to determine whether expception is thrown
                        Path.IsPathRooted(returnValue);
                    }
                }
                catch (ArgumentException)
                {
                    returnValue = null;
                }
            }

            return returnValue;
        }

        
        /// <summary>
        /// Gets a unique file name from a file name with the given destination folder.
        /// </summary>
        /// <param name="file">File.</param>
        /// <param name="destinationFolder">Destination folder for the file to be copied.</param>
        /// <returns>A unique file path.</returns>
        public static string GetUniqueFileName(string file, string destinationFolder)
        {
            // A fresh builder per call keeps the recursive renaming free of shared state between
            // callers.
            StringBuilder builder = new StringBuilder();
            return GetUniqueFileNameInternal(file, destinationFolder, builder);
        }

        /// <summary>
        /// Get the Special folder path.
        /// </summary>
        /// <remarks>
        /// folderName must be one of:
        /// enum member name of 'SpecialFolder' http://msdn.microsoft.com/en-us/library/system.environment.specialfolder.aspx
        /// </remarks>
        /// <param name="folderName">The folder.</param>
        /// <returns>A folder path or null if an exception occurred.</returns>
        [SuppressMessage("Siemens.Usage", "USA1026",
             Justification = "Methods of .Net Framework throw arguments exceptions which are catched and passed on by return values")]
        public static string GetSpecialFolder(string folderName)
        {
            string returnValue = null;

            try
            {
                // Parsing ignores case, so "documents" and "Documents" name the same folder; a
                // name that is not a SpecialFolder member gives null.
                if (null != folderName && folderName.Length > 0)
                {
                    returnValue = Environment.GetFolderPath((System.Environment.SpecialFolder) Enum.Parse(typeof(System.Environment.SpecialFolder), folderName, true));
                }
            }
            catch (ArgumentNullException)
            {
                returnValue = null;
            }
            catch (ArgumentException)
            {
                returnValue = null;
            }

            return returnValue;
        }

        /// <summary>
        /// Gets a path out of an environment definition.
        /// </summary>
        /// <param name="environmentVariable">Environment variable.</param>
        /// <returns>A path or null if an exception accours.</returns>
        [SuppressMessage("Siemens.Usage", "USA1026",
             Justification = "Methods of .Net Framework throw arguments exceptions which are catched and passed on by return values")]
        public static string GetFolderFromEnvironment(string environmentVariable)
        {
            string returnValue = null;

            try
            {
                if (null != environmentVariable && environmentVariable.Length > 0)
                {
                    // A variable that is not set gives null, which leaves the caller's path
                    // uncombined.
                    returnValue = Environment.GetEnvironmentVariable(environmentVariable);
                    if (null != returnValue)
                    {
                        // Percent references inside the variable's value are expanded once, so
                        // "%ProgramData%\x" becomes a full folder path.
                        returnValue = Environment.ExpandEnvironmentVariables(returnValue);
                    }
                }
            }
            catch (ArgumentNullException)
            {
                returnValue = null;
            }

            return returnValue;
        }

        /// <summary>
        /// Gets a path out of a registry key.
        /// </summary>
        /// <param name="registryKey">Registry key.</param>
        /// <param name="registryValue">Registry value.</param>
        /// <returns>Key or null if no key found.</returns>
        public static string GetFolderFromRegistry(string registryKey, string registryValue)
        {
            // Only the registry can supply this folder; any ArgumentNullException from null input
            // is not caught here.
            return RegistryHelper.GetStringValue(registryKey, registryValue);
        }

        /// <summary>
        /// Gets the full path information.
        /// </summary>
        /// <remarks>
        /// Baseindolder is used for following node specifications
        /// <list type="bullet">
        /// <item>
        /// <description>
        ///   <ExportFunctions SpecialFolder='Documents'>SuiteIntegration\exp\ExportFunctionSample.exe</ExportFunctions>         
        /// </description>
        /// </item>
        /// <item>
        /// <description>
        ///   <ExportFunctions EnvironmentVariable='anotherdir'>SuiteIntegration\exp\ExportFunctionSample.exe</ExportFunctions>
        /// </description>
        /// </item>
        /// <item>
        /// <description>
        ///   <ExportFunctions RegistryKey='SOFTWARE\Path' RegistryValue='REGVAL'>SuiteIntegration\exp\ExportFunctionSample.exe</ExportFunctions>
        /// </description>
        /// </item>
        /// </list>
        /// </remarks>
        /// <param name="baseDir">Base directory for not rooted paths.</param>
        /// <param name="node">Configuration node containing a path and optionally a special name.</param>
        /// <returns>The path, combined with its folder where one is found; null if the node holds no valid path.</returns>
        [SuppressMessage("Siemens.Usage", "USA1026",
            Justification = "Methods of .Net Framework throw arguments exceptions which are catched and passed on by return values")]
        public static string GetPathInformation(string baseDir, IXPathNavigable node)
        {
            // Rooted paths are returned as written; only relative paths are combined with a
            // folder.
            string returnValue = null;
            string folder = null;
            if (null != node)
            {
                // A null or invalid inner text leaves returnValue null, and IsPathRooted(null)
                // then returns false without throwing.
                returnValue = FileHelper.GetPathFromInnerText(node);

                bool isPathRooted = false;

                try
                {
                    isPathRooted = Path.IsPathRooted(returnValue);
                }
                catch (ArgumentException)
                {
                    returnValue = null;
                }


                // The attributes are checked in a fixed order: a special folder wins over an
                // environment variable, and that wins over a registry key, even when several are
                // given.
                if (null != returnValue && false == isPathRooted)
                {
                    // With no attribute the base directory is used; a named source that resolves
                    // to null leaves the relative path uncombined instead of falling back to
                    // baseDir.
                    folder = baseDir;

                    //we need special folder or environment variable or registry key
                    string attribute = null;
                    XPathNavigator navigator = node.CreateNavigator();

                    attribute = navigator.GetAttribute(FileHelper.SpecialFolder, string.Empty);
                    if (attribute.Length > 0)
                    {
                        folder = FileHelper.GetSpecialFolder(attribute);
                    }
                    else
                    {
                        attribute = navigator.GetAttribute(FileHelper.EnvironmentVariable, string.Empty);
                        if (attribute.Length > 0)
                        {
                            folder = FileHelper.GetFolderFromEnvironment(attribute);
                        }
                        else
                        {
                            attribute = navigator.GetAttribute(FileHelper.RegistryKey, string.Empty);
                            // A missing RegistryValue attribute reads as an empty string, which
                            // selects the key's default value.
                            string valueName = navigator.GetAttribute(FileHelper.RegistryValue, string.Empty);
                            if (attribute.Length > 0)
                            {
                                folder = FileHelper.GetFolderFromRegistry(attribute, valueName);
                            }
                        }
                    }

                    if (null != folder)
                    {
                        returnValue = Path.Combine(folder, returnValue);
                    }
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Gets all files recursively from a given directory.
        /// </summary>
        /// <param name="directory">A directory to be searched.</param>
        /// <returns>A string array containing all files of teh directory as well as all files of the subdirectories.</returns>
        public static List<string> GetFiles(string directory)
        {
            List<string> list = new List<string>();
            string[] files = GetFilesInternal(directory);
            list.AddRange(files);
            return list;
        }

        /// <summary>
        /// Files come first, then each subdirectory depth-first, so a parent's files always precede
        /// those of its children.
        /// </summary>
        private static string[] GetFilesInternal(string directory)
        {
            List<string> list = new List<string>();

            //files
            string[] files = Directory.GetFiles(directory);
            list.AddRange(files);

            //recursion
            string[] directories = Directory.GetDirectories(directory);
            foreach (string dir in directories)
            {
                files = GetFilesInternal(dir);
                list.AddRange(files);
            }

            files = new string[list.Count];
            list.CopyTo(files, 0);
            return files;
        }

        /// <summary>
        /// Returns all files of the given path and with the given searchpattern.
        /// </summary>
        /// <param name="path">Path where to look fpr files.</param>
        /// <param name="searchPattern">Searchpattern.</param>
        /// <param name="files">List of files found. May be null.</param>
        /// <returns>True if the method completed successfull, false otherwise.</returns>
        [SuppressMessage("Siemens.Usage", "USA1026",
             Justification = "Methods of .Net Framework throw arguments exceptions which are catched and passed on by return values")]
        public static bool GetFiles(string path, string searchPattern, out string[] files)
        {
            bool returnValue = false;
            
            files = null;
            if (null != path)
            {
                try
                {
                    if (null != searchPattern)
                    {
                        files = Directory.GetFiles(path, searchPattern);
                        // An empty folder reports false just like an error; the caller tells them
                        // apart only by the empty array compared with null.
                        if (null == files || files.Length == 0)
                        {
                            returnValue = false;
                        }
                        else
                        {
                            returnValue = true;
                        }
                    }
                    else
                    {
                        files = Directory.GetFiles(path);
                        if (null == files || files.Length == 0)
                        {
                            returnValue = false;
                        }
                        else
                        {
                            returnValue = true;
                        }
                    }
                }
                catch (UnauthorizedAccessException)
                {
                    returnValue = false;
                }
                catch (ArgumentException)
                {
                    returnValue = false;
                }
                catch (DirectoryNotFoundException)
                {
                    returnValue = false;
                }
                catch (PathTooLongException)
                {
                    returnValue = false;
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Gets all subdirectories of a given path and with the given search pattern.
        /// </summary>
        /// <param name="path">Path where to search.</param>
        /// <param name="searchPattern">Search pattern.</param>
        /// <param name="directories">Array of directories.</param>
        /// <returns>True if the method completed successfull, false otherwise.</returns>
        [SuppressMessage("Siemens.Usage", "USA1026",
             Justification = "Methods of .Net Framework throw arguments exceptions which are catched and passed on by return values")]
        public static bool GetDirectories(string path, string searchPattern, out string[] directories)
        {
            bool returnValue = false;

            directories = null;
            if (null != path)
            {
                try
                {
                    if (null != searchPattern)
                    {
                        // Unlike GetFiles, an empty result still counts as success here.
                        directories = Directory.GetDirectories(path, searchPattern);
                        returnValue = true;
                    }
                    else
                    {
                        directories = Directory.GetDirectories(path);
                        returnValue = true;
                    }
                }
                catch (UnauthorizedAccessException)
                {
                    returnValue = false;
                }
                catch (ArgumentException)
                {
                    returnValue = false;
                }
                catch (IOException)
                {
                    returnValue = false;
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Gets the information tihin a FileInfo object.
        /// </summary>
        /// <param name="fileName">A file name.</param>
        /// <param name="fileInfo">The FileInfo object. May be null.</param>
        /// <returns>True if the method completed successfull, false otherwise.</returns>
        [SuppressMessage("Siemens.Usage", "USA1026",
             Justification = "Methods of .Net Framework throw arguments exceptions which are catched and passed on by return values")]
        public static bool GetFileInfo(string fileName, out FileInfo fileInfo)
        {
            bool returnValue = false;

            fileInfo = null;

            try
            {
                // Constructing a FileInfo does not touch the disk, so success does not mean the
                // file exists.
                fileInfo = new FileInfo(fileName);
                returnValue = true;
            }
            catch (SecurityException)
            {
                returnValue = false;
            }
            catch (ArgumentException)
            {
                returnValue = false;
            }
            catch (UnauthorizedAccessException)
            {
                returnValue = false;
            }
            catch (PathTooLongException)
            {
                returnValue = false;
            }
            catch (NotSupportedException)
            {
                returnValue = false;
            }

            return returnValue;
        }

        /// <summary>
        /// Gets the information of a DirectoryInfo object.
        /// </summary>
        /// <param name="path">Path for searching the directory.</param>
        /// <param name="directoryInfo">The DirectoryInfo object.</param>
        /// <returns>True if the method completed successfull, false otherwise.</returns>
        [SuppressMessage("Siemens.Usage", "USA1026",
             Justification = "Methods of .Net Framework throw arguments exceptions which are catched and passed on by return values")]
        public static bool GetDirectoryInfo(string path, out DirectoryInfo directoryInfo)
        {
            bool returnValue = false;

            directoryInfo = null;

            try
            {
                // Only the path is validated; the directory need not exist for this to return
                // true.
                directoryInfo = new DirectoryInfo(path);
                returnValue = true;
            }
            catch (SecurityException)
            {
                returnValue = false;
            }
            catch (ArgumentException)
            {
                returnValue = false;
            }
            catch (PathTooLongException)
            {
                returnValue = false;
            }
            return returnValue;
        }

        /// <summary>
        /// Copies a file.
        /// </summary>
        /// <param name="sourceFileName">Source file.</param>
        /// <param name="destinationFileName">Destination file.</param>
        /// <param name="overwrite">Overwrite, if destination file already exists.</param>
        /// <param name="errorMessage">Exception Message in case of error.</param>
        /// <returns>True if the method completed successfull, false otherwise. status of error message cannot be predicted in all cases;</returns>
        [SuppressMessage("Siemens.Usage", "USA1026",
             Justification = "Methods of .Net Framework throw arguments exceptions which are catched and passed on by return values")]
        public static bool FileCopy(string sourceFileName, string destinationFileName, bool overwrite, out string errorMessage)
        {
            bool returnValue = false;
            // The message stays empty on success and when an argument is null, since that case
            // returns false without an exception.
            errorMessage = string.Empty;
            
            if (null != sourceFileName && null != destinationFileName)
            {
                try
                {
                    File.Copy(sourceFileName, destinationFileName, overwrite);
                    returnValue = true;
                }
                catch (ArgumentException e)
                {
                    returnValue = false;
                    errorMessage = e.Message;
                }
                catch (UnauthorizedAccessException e)
                {
                    returnValue = false;
                    errorMessage = e.Message;
                }
                catch (NotSupportedException e)
                {
                    returnValue = false;
                    errorMessage = e.Message;
                }
                catch (IOException e)
                {
                    returnValue = false;
                    errorMessage = e.Message;
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Creates a directory.
        /// </summary>
        /// <param name="path">Directory to be created.</param>
        /// <param name="directoryInfo">Info of the new created directory.</param>
        /// <returns>True if the method completed successfull, false otherwise.</returns>
        [SuppressMessage("Siemens.Usage", "USA1026",
             Justification = "Methods of .Net Framework throw arguments exceptions which are catched and passed on by return values")]
        public static bool CreateDirectory(string path, out DirectoryInfo directoryInfo)
        {
            bool returnValue = false;

            directoryInfo = null;
            if (null != path)
            {
                try
                {
                    directoryInfo = Directory.CreateDirectory(path);
                    returnValue = true;
                }
                catch (ArgumentException)
                {
                    returnValue = false;
                }
                catch (UnauthorizedAccessException)
                {
                    returnValue = false;
                }
                catch (NotSupportedException)
                {
                    returnValue = false;
                }
                catch (IOException)
                {
                    returnValue = false;
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Deletes a directory specified by the path.
        /// </summary>
        /// <param name="path">Full path.</param>
        /// <param name="recursive">Indicates whether the deletion is done recursive. A danger to delete all directories on your PC.</param>
        /// <returns>True if the method completed successfull, false otherwise.</returns>
        [SuppressMessage("Siemens.Usage", "USA1026",
             Justification = "Methods of .Net Framework throw arguments exceptions which are catched and passed on by return values")]
        public static bool DeleteDirectory(string path, bool recursive)
        {
            bool returnValue = false;

            if (null != path)
            {
                try
                {
                    // Attributes are reset first so that read-only entries do not make the delete
                    // fail; its own result is ignored because a missing folder then fails in
                    // Delete.
                    SetFileAttributes(path, FileAttributes.Normal, true);
                    Directory.Delete(path, recursive);
                    returnValue = true;
                }
                catch (ArgumentException)
                {
                    returnValue = false;
                }
                catch (UnauthorizedAccessException)
                {
                    returnValue = false;
                }
                catch (NotSupportedException)
                {
                    returnValue = false;
                }
                catch (IOException)
                {
                    returnValue = false;
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Deletes all files of the given directory and all subdirectories.
        /// </summary>
        /// <param name="path">Directory to be cleared.</param>
        /// <returns>True if the method completed successfull, false otherwise.</returns>
        [SuppressMessage("Siemens.Usage", "USA1026",
             Justification = "Methods of .Net Framework throw arguments exceptions which are catched and passed on by return values")]
        public static bool ClearDirectory(string path)
        {
            bool returnValue = false;

            if (null != path)
            {
                try
                {
                    // Each delete is combined into the flag, so any failed file or subdirectory
                    // makes the result false.
                    returnValue = true;
                    string[] files = Directory.GetFiles(path);
                    foreach (string file in files)
                    {
                        returnValue &= FileDelete(file);
                    }
                    string[] directories = Directory.GetDirectories(path);
                    foreach (string directory in directories)
                    {
                        returnValue &= DeleteDirectory(directory, true);
                    }
                }
                catch (ArgumentException)
                {
                    returnValue = false;
                }
                catch (UnauthorizedAccessException)
                {
                    returnValue = false;
                }
                catch (NotSupportedException)
                {
                    returnValue = false;
                }
                catch (IOException)
                {
                    returnValue = false;
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Deletes the specified file.
        /// </summary>
        /// <param name="file">Full path.</param>
        /// <returns>True if the method completed successfull, false otherwise.</returns>
        [SuppressMessage("Siemens.Usage", "USA1026",
             Justification = "Methods of .Net Framework throw arguments exceptions which are catched and passed on by return values")]
        public static bool FileDelete(string file)
        {
            bool returnValue = false;

            try
            {
                File.Delete(file);
                returnValue = true;
            }
            catch (ArgumentException)
            {
                returnValue = false;
            }
            catch (UnauthorizedAccessException)
            {
                returnValue = false;
            }
            catch (NotSupportedException)
            {
                returnValue = false;
            }
            catch (IOException)
            {
                returnValue = false;
            }

            return returnValue;
        }

        /// <summary>
        /// Copies a directory.
        /// </summary>
        /// <param name="sourceDirectory">The source directory.</param>
        /// <param name="destinationDirectory">The destination directory.</param>
        /// <param name="deep">Indicates whether the copying is deep recoursive.</param>
        /// <returns>True if the method completed successfull, false otherwise.</returns>
        [SuppressMessage("Siemens.Usage", "USA1026",
             Justification = "Methods of .Net Framework throw arguments exceptions which are catched and passed on by return values")]
        public static bool CopyDirectory(string sourceDirectory, string destinationDirectory, bool deep)
        {
            // A missing source or empty destination returns false without creating anything.
            bool returnValue = true;

            if (null != sourceDirectory && Directory.Exists(sourceDirectory) && 
                null != destinationDirectory && destinationDirectory.Length > 0)
            {
                try
                {
                    if (false == Directory.Exists(destinationDirectory))
                    {
                        // CreateDirectory also builds any missing parent folders of the
                        // destination.
                        Directory.CreateDirectory(destinationDirectory);
                    }

                    string[] fileNames = Directory.GetFiles(sourceDirectory);

                    foreach (string file in fileNames)
                    {
                        string name = Path.GetFileName(file);

                        string destFile = Path.Combine(destinationDirectory, name);
                        // Existing destination files are always overwritten.
                        File.Copy(file, destFile, true);
                    }

                    if (deep)
                    {
                        string[] sourceDirectories = Directory.GetDirectories(sourceDirectory);
                        foreach (string directory in sourceDirectories)
                        {
                            string name = Path.GetFileName(directory);
                            name = Path.Combine(destinationDirectory, name);

                            // The recursive result is combined, so a failure in a subdirectory
                            // turns this call's result to false.
                            returnValue &= CopyDirectory(directory, name, deep);
                        }
                    }
                }
                catch (ArgumentException)
                {
                    returnValue = false;
                }
                catch (UnauthorizedAccessException)
                {
                    returnValue = false;
                }
                catch (NotSupportedException)
                {
                    returnValue = false;
                }
                catch (IOException)
                {
                    returnValue = false;
                }
            }
            else
            {
                returnValue = false;
            }

            return returnValue;
        }

        /// <summary>
        /// Sets the file attributes for all file of the given directory and all subdirectories.
        /// </summary>
        /// <param name="directory">Directory for setting attributes.</param>
        /// <param name="attribute">The file attributes.</param>
        /// <param name="deep">Indicates if the setting is done deeply in all subfolders.</param>
        /// <returns>True if the method completed successfull, false otherwise.</returns>
        [SuppressMessage("Siemens.Usage", "USA1026",
             Justification = "Methods of .Net Framework throw arguments exceptions which are catched and passed on by return values")]
        public static bool SetFileAttributes(string directory, FileAttributes attribute, bool deep)
        {
            bool returnValue = true;

            try
            {
                // A missing directory gives false, which callers such as DeleteDirectory ignore.
                if (null != directory && Directory.Exists(directory))
                {
                    string[] files = Directory.GetFiles(directory);
                    foreach (string file in files)
                    {
                        File.SetAttributes(file, attribute);
                    }

                    if (deep)
                    {
                        string[] directories = Directory.GetDirectories(directory);
                        foreach (string dir in directories)
                        {
                            // Contents are handled before the folder itself, so the folder's own
                            // attributes are set last.
                            SetFileAttributes(dir, attribute, deep);
                            File.SetAttributes(dir, attribute);
                        }
                    }
                }
                else
                {
                    returnValue = false;
                }
            }
            catch (ArgumentException)
            {
                returnValue = false;
            }
            catch (UnauthorizedAccessException)
            {
                returnValue = false;
            }
            catch (NotSupportedException)
            {
                returnValue = false;
            }
            catch (IOException)
            {
                returnValue = false;
            }

            return returnValue;
        }

        #endregion Public Methods

        #region Internal Methods

        /// <summary>
        /// Gets a unique file name from a file name with the given destination folder.
        /// </summary>
        /// <param name="file">File.</param>
        /// <param name="destinationFolder">Destination folder for the file to be copied.</param>
        /// <param name="builder">A string builder supporting a fast building of names combining old name and added numbers.</param>
        /// <returns>A unique file path.</returns>
        private static string GetUniqueFileNameInternal(string file, string destinationFolder, StringBuilder builder)
        {
            // Only the file name is kept, so the check is made against the destination folder and
            // never the source location.
            string fileName = Path.GetFileName(file);

            string destinationFile = Path.Combine(destinationFolder, fileName);
            if (File.Exists(destinationFile))
            {
                //rename by exchanging the last number inside brackets ()
                string ext = Path.GetExtension(fileName);

                fileName = Path.GetFileNameWithoutExtension(fileName);

                string insertExt = string.Empty;
                //security EDGE: found filename with length 1
                int startPos = -1;

                // Names of two characters or fewer skip the bracket search and always get "(1)"
                // appended.
                if (fileName.Length > 2)
                    startPos = fileName.LastIndexOf("(");

                if (-1 != startPos)
                {
                    //find brackets
                    insertExt = fileName.Substring(startPos, fileName.Length - startPos);
                }

                // Only a trailing "(digits)" is incremented, for example "report(3).txt" becomes
                // "report(4).txt"; any other name, such as "a(b)", gets "(1)" appended, giving
                // "a(b)(1)".
                if (System.Text.RegularExpressions.Regex.Match(insertExt, @"^[(][0-9]+[)]$").Success)
                {
                    builder.Remove(0, builder.Length);
                    string pureFileName = fileName.Substring(0, startPos);
                    // A number too large for Int32 makes the parse or the increment fail; the
                    // increment overflows silently unless checked arithmetic is on.
                    int newNumber = int.Parse(insertExt.Replace("(", "").Replace(")", ""), CultureInfo.InvariantCulture);
                    ++newNumber;

                    builder.Append(pureFileName);
                    builder.Append("(");
                    builder.Append(newNumber.ToString(CultureInfo.InvariantCulture));
                    builder.Append(")");
                    builder.Append(ext);

                    destinationFile = Path.Combine(destinationFolder, builder.ToString());
                    builder.Remove(0, builder.Length);
                }
                else
                {
                    //append "(1)"
                    destinationFile = Path.Combine(destinationFolder, fileName + "(1)" + ext);
                }

                // Recursion repeats until a name is free, so ten existing copies mean ten more
                // File.Exists probes; the result may be taken by another process before it is
                // used.
                return GetUniqueFileNameInternal(destinationFile, destinationFolder, builder);
            }
            else
            {
                return destinationFile;
            }
        }

        #endregion Internal Methods
    }
}

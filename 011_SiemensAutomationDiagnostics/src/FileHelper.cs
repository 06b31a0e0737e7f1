namespace Siemens.Automation.Diagnostics
{
    using System;
    using System.IO;
    using System.Xml.XPath;
    using System.Collections.Generic;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Globalization;

    /// <summary>
    /// The class provides file system functionality for the error report.
    /// </summary>
    public static class FileHelper
    {
        #region Constants for special path operations

        // Attributes used to describe special folders based on environment
        // variables or specified with the constants inside the "Environment.SpecialFolder" enum.
        public const string SpecialFolder = "SpecialFolder";

        // Name of the environment variable, which we should lookup, if a value is required
        // in order to find the folder, which contains the "search path".
        public const string EnvironmentVariable = "EnvironmentVariable";

        // Name of the registry key, which we should lookup, if a folder must be determined for searching.
        // This value is used in RegistryKey and RegistryValue.
        public const string RegistryKey = "RegistryKey";

        // Name of the registry value, which we should lookup, if a folder in the registry must be read.
        public const string RegistryValue = "RegistryValue";

        #endregion Constants for special path operations

        /// <summary>
        /// Gets the relative file path related to the given base folder. If the parameters are
        /// wrong (e.g. null values) or if the basefolder does not match to the path, the
        /// original path is returned.
        /// </summary>
        /// <param name="attachmentPath">Path to an attachment including the basedirectory.</param>
        /// <param name="baseFolder">The given folder, which is the basis of the attachment path</param>
        /// <returns>
        /// The relative folder. In case of an error or an invalid path, the original file path
        /// is returned.
        /// </returns>
        public static string GetRelativeAttachmentFilePath(string attachmentPath, string baseFolder)
        {
            // Starting from the input means null, empty or non-matching input comes back
            // unchanged, and null stays null.
            String returnValue = attachmentPath;
            // The prefix test ignores case because both sides are upper-cased with the invariant
            // culture. Example: base "C:\Report" and path "c:\report\logs\a.txt" give
            // "logs\a.txt".
            if (attachmentPath != null && attachmentPath.Length > 0 && baseFolder != null && baseFolder.Length > 0 && attachmentPath.ToUpperInvariant().StartsWith(baseFolder.ToUpperInvariant()))
            {
                // The remainder keeps the casing of attachmentPath, not of baseFolder.
                returnValue = attachmentPath.Substring(baseFolder.Length);
                // Remove a leading backslash or slash
                if (returnValue.Length > 0 && Path.DirectorySeparatorChar == returnValue[0])
                {
                    // At most one leading character is removed, and only when it equals
                    // Path.DirectorySeparatorChar; any other separator character is kept.
                    returnValue = returnValue.Remove(0, 1);
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Gets a filename from a path reference without any further check for existence
        /// In order to determine error cases, we return an empty name in case of an error.
        /// </summary>
        /// <param name="fileName">The path to a file.</param>
        /// <param name="defaultFileName">The filename use in an error case.</param>
        /// <returns>The filename without directory name if ok, otherwise an empty string.</returns>
        public static string GetFileName(string fileName, string defaultFileName)
        {
            // Null or empty input returns defaultFileName. A path ending in a separator yields an
            // empty name, not the default: "C:\logs\" gives "".
            string returnValue = defaultFileName;
            try
            {
                if (fileName != null && fileName.Length > 0)
                {
                    // Invalid path characters raise ArgumentException, which falls back to the
                    // default below.
                    returnValue = Path.GetFileName(fileName);
                }
            }
            catch (ArgumentException)
            {
                // There are illegal characters in the path
                returnValue = defaultFileName;
            }

            return returnValue;
        }

        /// <summary>
        /// Gets the path value from a XML node and checks, if the value of that node contains
        /// a valid path value (including rooted path).
        /// </summary>
        /// <param name="node">The node containing the path information value.</param>
        /// <returns>The path information value</returns>
        public static string GetPathFromInnerText(IXPathNavigable node)
        {
            // A null node gives null.
            string result = null;

            if (node != null)
            {
                // Get the name of the file.
                result = node.CreateNavigator().Value;

                try
                {
                    // Check, if we found a rooted path
                    if (result != null && result.Length > 0)
                    {
                        // The result of IsPathRooted is thrown away. The call is made only for its
                        // ArgumentException on invalid path characters, which turns the result
                        // into null. An empty value is returned as it is.
                        Path.IsPathRooted(result);
                    }
                }
                catch (ArgumentException)
                {
                    result = null;
                }
            }

            return result;
        }

        /// <summary>
        /// This function generate a unique file name.it will check whether file is already exist in destination
        /// directory then append count to duplicate file name eg. filename.txt then unique file name will be filename(1).txt
        /// and will check again same process until unique file name is found.
        /// </summary>
        /// <param name="file">The file path with filename.</param>
        /// <param name="destinationFolder">The destination folder.</param>
        /// <returns>Unique file name with path</returns>
        public static string GetUniqueFileName(string file, string destinationFolder)
        {
            // create the chache object for string
            StringBuilder builder = new StringBuilder();

            // call internal method
            return GetUniqueFileNameInternal(file, destinationFolder, builder);
        }

        /// <summary>
        /// This is internal function which will do actual chacking of path for appending count for duplicate
        /// file name eg. filename.txt then unique file name will be filename(1).txt.
        /// It will check path  recursively until unique file name is found.
        /// </summary>
        /// <param name="file">The file path with filename.</param>
        /// <param name="destinationFolder">The destination folder.</param>
        /// <param name="builder">string builder object for storing the string.</param>
        /// <returns>Unique file name with path.</returns>
        private static string GetUniqueFileNameInternal(string file, string destinationFolder, StringBuilder builder)
        {
            // Only the file name part of file is used and the folder part is replaced by
            // destinationFolder. The recursive call passes the candidate path back in, and it is
            // stripped here again.
            string fileName = Path.GetFileName(file);
            string destinationFile = Path.Combine(destinationFolder, fileName);

            // if destination file already exits then process file name
            if (File.Exists(destinationFile))
            {
                // get file extention & File name without extention for addding count at the end of file name
                string ext = Path.GetExtension(fileName);
                // The extension keeps its dot and only the last extension is split off: "a.tar.gz"
                // becomes "a.tar(1).gz".
                string onlyFilename = Path.GetFileNameWithoutExtension(fileName);
                // While this stays empty the pattern below cannot match, so names without "(" get
                // "(1)" appended.
                string bracketString = string.Empty;

                // skip if file length <2 as it will create logic exception
                int numericalBracketIndex = -1;
                // Names of two or fewer characters are never searched for a counter, so "ab.txt"
                // becomes "ab(1).txt".
                if (onlyFilename.Length > 2)
                {
                    // check and find the position of ()-(because that will create problem if its not there eg filen()ame.txt)
                    numericalBracketIndex = onlyFilename.LastIndexOf("(");

                    // process filename only if start index is found (excluding no value(-1))
                    if (numericalBracketIndex != -1)
                    {
                        // fetch the last index string of ( eg for filename(1) fetch (1)
                        bracketString = onlyFilename.Substring(numericalBracketIndex, onlyFilename.Length - numericalBracketIndex);
                    }
                }

                // checking for numeric brackets () means if the file name has () with numeric eg filename(1)
                Match match = Regex.Match(bracketString, "^[(][0-9]+[)]$");

                // Only a trailing "(digits)" counts as a counter. "report(x).txt" becomes
                // "report(x)(1).txt", and "log(2)a.txt" becomes "log(2)a(1).txt".
                if (match.Success)
                {
                    // The shared builder is emptied before and after use, so text from an earlier
                    // recursion level never leaks into a later name.
                    builder.Remove(0, builder.Length);

                    // find file name without brackets & get bracket value
                    string fileNameString = onlyFilename.Substring(0, numericalBracketIndex);
                    // Both brackets are stripped, leaving only the digits that the pattern
                    // matched.
                    string brNum = bracketString.Replace("(", "").Replace(")", "");

                    // parse and increament the count then compound it
                    int intStrVal = int.Parse(brNum, CultureInfo.InvariantCulture);
                    // The counter continues from the existing number rather than restarting at 1.
                    // If "log(9).txt" exists the next candidate is "log(10).txt", even when
                    // "log(1).txt" is free.
                    intStrVal++;

                    builder.Append(fileNameString);
                    builder.Append("(");
                    builder.Append(intStrVal.ToString(CultureInfo.InvariantCulture));
                    builder.Append(")");
                    builder.Append(ext);

                    // create compleet file path with new file name
                    destinationFile = Path.Combine(destinationFolder, builder.ToString());
                    // This leaves the builder empty for the next recursion level.
                    builder.Remove(0, builder.Length);
                }
                else
                {
                    // if count is not present then append with 1
                    destinationFile = Path.Combine(destinationFolder, onlyFilename + "(1)" + ext);
                }

                // recursive method call until no other duplicate file is present in destination folder.
                return GetUniqueFileNameInternal(destinationFile, destinationFolder, builder);
            }
            else
            {
                // This is the first candidate that does not exist at the moment of the check.
                // Another process can still create that file before the caller writes it.
                return destinationFile;
            }
        }

        /// <summary>
        /// Gets the directory of a special folder.
        /// </summary>
        /// <param name="folderName">The name of the folder (case insensitive).</param>
        /// <returns>The physical path of the folder if everything went fine, otherwise the return value is null.</returns>
        public static string GetSpecialFolder(string folderName)
        {
            string result = null;

            try
            {
                if (folderName != null && folderName.Length > 0)
                {
                    // The name is matched ignoring case. Enum.Parse also accepts numeric text and
                    // comma-separated names. Unknown names throw ArgumentException, which gives
                    // null.
                    Environment.SpecialFolder specialFolder = (Environment.SpecialFolder)Enum.Parse(typeof(Environment.SpecialFolder), folderName, true);
                    // GetFolderPath can return an empty string rather than null when the folder
                    // does not exist on this system.
                    result = Environment.GetFolderPath(specialFolder);
                }
            }
            catch (ArgumentNullException)
            {
                // ArgumentNullException derives from ArgumentException, so this catch has to come
                // before the general one.
                result = null;
            }
            catch (ArgumentException)
            {
                result = null;
            }

            return result;
        }

        /// <summary>
        /// Gets the directory of a folder based on an environment variable.
        /// </summary>
        /// <param name="environmentVariable">The environment variable, of the folder (case insensitive).</param>
        /// <returns>The physical path of the folder if everything went fine, otherwise the return value is null.</returns>
        public static string GetFolderFromEnvironment(string environmentVariable)
        {
            string result = null;

            try
            {
                if (environmentVariable != null && environmentVariable.Length > 0)
                {
                    // An unset variable gives null.
                    result = Environment.GetEnvironmentVariable(environmentVariable);

                    // Expand environment variables
                    if (result != null)
                    {
                        // The variable's value may itself contain %NAME% references. They are
                        // expanded one level here.
                        result = Environment.ExpandEnvironmentVariables(result);
                    }
                }
            }
            catch (ArgumentNullException)
            {
                // Null or empty names never reach the lookup and simply give null.
                result = null;
            }

            return result;
        }

        /// <summary>
        /// Gets the directory of a folder based on a registry key.
        /// </summary>
        /// <param name="registryKey">The key, where the registry value can be found.</param>
        /// <param name="registryValue">The value, which contains the folder path.</param>
        /// <returns>The path value within the registry, or null in case of an error.</returns>
        public static string GetFolderFromRegistry(string registryKey, string registryValue)
        {
            // GetStringValue throws ArgumentNullException when either argument is null. It returns
            // null when the key is missing or the value is not a string, and expands %NAME%
            // references in string values.
            return RegistryHelper.GetStringValue(registryKey, registryValue);
        }

        /// <summary>
        /// Gets the path of a file based on a sequence of xml node data. If needed, the folder
        /// is determined via the base directory, the unspecified special folder via the current
        /// node directly, or via a registry or environment value.
        /// </summary>
        /// <param name="baseDir">The base directory of the current assembly or simply the current directory.</param>
        /// <param name="node">An xml node containing the configuration of a certain value.</param>
        /// <returns>The path to the attachment or other file (possibly incomplete).</returns>
        public static string GetPathInformation(string baseDir, IXPathNavigable node)
        {
            // The file path we are going to find.
            string filePath = null;

            // The folder in which we should look for the file if specified (null if path already
            // contains a fully specified path or a rooted path).
            string folder = null;

            // A null node gives null.
            if (node != null)
            {
                // Determines the path contained in the inner text
                filePath = GetPathFromInnerText(node);

                // Check, if we found a rooted path
                Boolean isRooted = false;
                try
                {
                    // A null filePath is not rooted, so it skips the folder lookup below and null
                    // is returned.
                    isRooted = Path.IsPathRooted(filePath);
                }
                catch (ArgumentException)
                {
                    filePath = null;
                }

                // A rooted path is returned as it is; the folder attributes are ignored.
                if (filePath != null && !isRooted)
                {
                    // Determine the source directory
                    folder = baseDir;

                    // We didn't find a fully qualified path, so we have to
                    // determine the folder in which we should look into.
                    string node1 = null;
                    XPathNavigator nav = node.CreateNavigator();
                    // GetAttribute returns an empty string, never null, for a missing attribute,
                    // so the Length checks below cannot throw.
                    node1 = nav.GetAttribute(SpecialFolder, string.Empty);
                    // The first non-empty attribute wins, in this order: SpecialFolder, then
                    // EnvironmentVariable, then RegistryKey. Later ones are ignored even if the
                    // earlier lookup fails.
                    if (node1.Length > 0)
                    {
                        // Path is relative to an special folder
                        folder = FileHelper.GetSpecialFolder(node1);
                    }
                    else
                    {
                        node1 = nav.GetAttribute(EnvironmentVariable, string.Empty);
                        if (node1.Length > 0)
                        {
                            // Path is relative to an environment variable
                            folder = FileHelper.GetFolderFromEnvironment(node1);
                        }
                        else
                        {
                            // get node informations
                            string registryKeyName = nav.GetAttribute(RegistryKey, string.Empty);
                            // An empty RegistryValue reads the key's default value. It is never
                            // null here, which GetStringValue requires.
                            string registryValueName = nav.GetAttribute(RegistryValue, string.Empty);
                            if (registryKeyName.Length > 0)
                            {
                                // Get directory from registry
                                folder = FileHelper.GetFolderFromRegistry(registryKeyName, registryValueName);
                            }
                        }
                    }

                    // Create the full file path of the file to the the attachment
                    if (folder != null)
                    {
                        // When a lookup fails, folder is null and the relative path is returned
                        // unchanged, without baseDir. baseDir is used only when none of the three
                        // attributes is set.
                        filePath = Path.Combine(folder, filePath);
                    }
                }
            }

            return filePath;
        }

        /// <summary>
        /// Fetches all files including files in subdirectoy.
        /// </summary>
        /// <param name="directory">path of the directory.</param>
        /// <returns>List of filenames.</returns>
        public static List<string> GetFiles(string directory)
        {
            // This overload catches nothing. A missing or unreadable directory anywhere in the
            // tree throws to the caller.
            List<string> files = new List<string>();

            // fetch files from subfolder
            string[] fetchedFiles = GetFilesInternal(directory);
            // The order is depth first: the files of a directory come before the files of its
            // subdirectories.
            files.AddRange(fetchedFiles);

            // return the list
            return files;
        }

        /// <summary>
        /// Fetches all files including files in subdirectoy.
        /// </summary>
        /// <param name="directory">path of the directory.</param>
        /// <returns>List of filenames.</returns>
        private static string[] GetFilesInternal(string directory)
        {
            List<string> files = new List<string>();

            // get files from the directory
            string[] fetchedFiles = Directory.GetFiles(directory);
            files.AddRange(fetchedFiles);

            // get all directories and fetch files from each subdirectory.
            string[] subDir = Directory.GetDirectories(directory);
            foreach (string dir in subDir)
            {
                // Each subdirectory is walked completely before the next one is started.
                fetchedFiles = GetFilesInternal(dir);
                files.AddRange(fetchedFiles);
            }

            // The list is copied into an array of the same size for the return value.
            fetchedFiles = new string[files.Count];
            files.CopyTo(fetchedFiles, 0);

            return fetchedFiles;
        }

        /// <summary>
        /// Gets all the files of a directory.
        /// </summary>
        /// <param name="path">directory path.</param>
        /// <param name="searchPattern">pattern to match filename.</param>
        /// <param name="files">return value.</param>
        /// <returns>true if files were found, otherwise false</returns>
        public static bool GetFiles(string path, string searchPattern, out string[] files)
        {
            bool fileFound = false;
            // files stays null for a null path or a caught exception. It is an empty array when
            // nothing matches, and false is returned in both cases.
            files = null;
            if (path != null)
            {
                try
                {
                    // if search pattern is not null search specific pattern
                    if (searchPattern != null)
                    {
                        // Only the top directory is searched; the pattern supports the * and ?
                        // wildcards.
                        files = Directory.GetFiles(path, searchPattern);
                        if (files == null || files.Length == 0)
                        {
                            fileFound = false;
                        }
                        else
                        {
                            fileFound = true;
                        }
                    }
                    else
                    {
                        // get all file of the directory.
                        files = Directory.GetFiles(path);
                        if (files == null || files.Length == 0)
                        {
                            fileFound = false;
                        }
                        else
                        {
                            fileFound = true;
                        }
                    }
                }
                catch (UnauthorizedAccessException)
                {
                    // IOExceptions other than PathTooLongException and DirectoryNotFoundException
                    // are not caught and reach the caller.
                    fileFound = false;
                }
                catch (ArgumentException)
                {
                    fileFound = false;
                }
                catch (PathTooLongException)
                {
                    fileFound = false;
                }
                catch (DirectoryNotFoundException)
                {
                    fileFound = false;
                }
            }

            return fileFound;
        }

        /// <summary>
        /// Gets all the directories by following directory structure using search patterns
        /// where only directories are fetched that follow the search pattern
        /// </summary>
        /// <param name="path">directory path.</param>
        /// <param name="searchPattern">pattern to match dir.</param>
        /// <param name="directories">return value.</param>
        /// <returns>true if successful, otherwise false.</returns>
        public static bool GetDirectories(string path, string searchPattern, out string[] directories)
        {
            bool directoryFound = false;
            directories = null;
            if (path != null)
            {
                try
                {
                    // if search pattern is not null search specific pattern
                    if (searchPattern != null)
                    {
                        directories = Directory.GetDirectories(path, searchPattern);
                        // True is returned even when no directory matches and the array is empty,
                        // unlike GetFiles, which returns false for no matches.
                        directoryFound = true;
                    }
                    else
                    {
                        // get all file of the directory.
                        directories = Directory.GetDirectories(path);
                        directoryFound = true;
                    }
                }
                catch (UnauthorizedAccessException)
                {
                    directoryFound = false;
                }
                catch (ArgumentException)
                {
                    directoryFound = false;
                }
                catch (IOException)
                {
                    // IOException also covers a missing directory and a path that is too long.
                    directoryFound = false;
                }
            }

            return directoryFound;
        }

        /// <summary>
        /// Gets the file information.
        /// </summary>
        /// <param name="fileName">The file name.</param>
        /// <param name="fileInfo">the fileinfo object</param>
        /// <returns>false if the file is not found or no access to file</returns>
        public static bool GetFileInfo(string fileName, out FileInfo fileInfo)
        {
            bool ret = false;
            fileInfo = null;

            try
            {
                // The constructor does not check that the file exists, so true is returned for a
                // nonexistent file; callers check fileInfo.Exists. A null name raises
                // ArgumentNullException, caught as ArgumentException.
                fileInfo = new FileInfo(fileName);
                ret = true;
            }
            catch (System.Security.SecurityException)
            {
                ret = false;
            }
            catch (ArgumentException)
            {
                ret = false;
            }
            catch (UnauthorizedAccessException)
            {
                ret = false;
            }
            catch (PathTooLongException)
            {
                ret = false;
            }
            catch (NotSupportedException)
            {
                ret = false;
            }

            return ret;
        }

        /// <summary>
        /// Gets the Directory information.
        /// </summary>
        /// <param name="path">The directory name.</param>
        /// <param name="directoryInfo">the directoryInfo object</param>
        /// <returns>return true if successfull</returns>
        public static bool GetDirectoryInfo(string path, out DirectoryInfo directoryInfo)
        {
            bool ret = false;
            directoryInfo = null;
            try
            {
                // As with FileInfo, true is returned without checking that the directory exists.
                directoryInfo = new DirectoryInfo(path);
                ret = true;
            }
            catch (System.Security.SecurityException)
            {
                ret = false;
            }
            catch (ArgumentException)
            {
                ret = false;
            }
            catch (PathTooLongException)
            {
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// Copies an existing file to a new file. Overwriting a file of the same name is allowed.
        /// </summary>
        /// <param name="sourceFileName">The file to copy.</param>
        /// <param name="destinationFileName">The name of the destination file.</param>
        /// <param name="overwrite">true if the destination file can be overwritten; otherwise, false.</param>
        /// <param name="errorMessage">error message</param>
        /// <returns>true if the file copy is successful else false</returns>
        public static bool FileCopy(string sourceFileName, string destinationFileName, bool overwrite, out string errorMessage)
        {
            bool returnValue = false;
            // The message stays empty on success and also when either name is null, so false with
            // an empty message means a null argument.
            errorMessage = string.Empty;

            if (sourceFileName != null && destinationFileName != null)
            {
                try
                {
                    // Copy the attachment to the report folder.
                    File.Copy(sourceFileName, destinationFileName, overwrite);
                    // IOException covers a missing source or folder and an existing destination
                    // when overwrite is false.
                    returnValue = true;
                }
                catch (ArgumentException argEx)
                {
                    returnValue = false;
                    errorMessage = argEx.Message;
                }
                catch (UnauthorizedAccessException unEx)
                {
                    returnValue = false;
                    errorMessage = unEx.Message;
                }
                catch (NotSupportedException notEx)
                {
                    returnValue = false;
                    errorMessage = notEx.Message;
                }
                catch (IOException ioEx)
                {
                    returnValue = false;
                    errorMessage = ioEx.Message;
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Creates all directories and subdirectories specified in the path unless they already exist.
        /// </summary>
        /// <param name="path">The directory to create.</param>
        /// <param name="directoryInfo">The information object of the created directory.</param>
        /// <returns>has processed successfully</returns>
        public static bool CreateDirectory(string path, out DirectoryInfo directoryInfo)
        {
            bool ret = false;
            directoryInfo = null;

            if (path != null)
            {
                try
                {
                    // An existing directory is not an error; its info is returned. A path naming
                    // an existing file raises IOException, which gives false.
                    directoryInfo = Directory.CreateDirectory(path);
                    ret = true;
                }
                catch (ArgumentException)
                {
                    ret = false;
                }
                catch (UnauthorizedAccessException)
                {
                    ret = false;
                }
                catch (NotSupportedException)
                {
                    ret = false;
                }
                catch (IOException)
                {
                    ret = false;
                }
            }

            return ret;
        }

        /// <summary>
        /// deletes the directory path.
        /// </summary>
        /// <param name="path">the directory path.</param>
        /// <param name="recursive">if folder is empty then it can be deleted only pass true.</param>
        /// <returns>operation succeeded or not.</returns>
        public static bool DeleteDirectory(string path, bool recursive)
        {
            bool returnValue = false;
            if (path != null)
            {
                try
                {
                    // Attributes are reset on every file and subdirectory, whatever the value of
                    // recursive, because a read-only entry blocks Directory.Delete. The result is
                    // ignored; a missing directory then fails in Delete with
                    // DirectoryNotFoundException.
                    SetFileAttributes(path, System.IO.FileAttributes.Normal, true);
                    // With recursive false a non-empty directory raises IOException, which gives
                    // false.
                    System.IO.Directory.Delete(path, recursive);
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
        /// Delete only actual folders and not the base directory.
        /// </summary>
        /// <param name="path">the path of base folder.</param>
        /// <returns>operation succeeded or not.</returns>
        public static bool ClearDirectory(string path)
        {
            bool returnValue = false;
            if (path != null)
            {
                try
                {
                    // The result starts as true and any single failure turns it false. The loops
                    // continue after a failure, so as many entries as possible are removed.
                    returnValue = true;
                    // cleanup other existing files in the directory.
                    string[] filePaths = Directory.GetFiles(path);
                    foreach (string file in filePaths)
                    {
                        try
                        {
                            // Attributes are not reset here, so read-only files fail with
                            // UnauthorizedAccessException and are left in place.
                            File.Delete(file);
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

                    // delete the subfolders.
                    string[] dirFolders = Directory.GetDirectories(path);
                    foreach (string delDir in dirFolders)
                    {
                        try
                        {
                            // delete the subfoders
                            Directory.Delete(delDir, true);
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
                }
                catch (ArgumentException)
                {
                    // These outer handlers cover failures when listing the base directory itself.
                    // The base directory is never deleted.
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
        /// Copy all files and folders from source directory to destination directory.
        /// </summary>
        /// <param name="sourceDirectory">The source directory.</param>
        /// <param name="destinationDirectory">The destination directory.</param>
        /// <param name="deep">Indicates whether subfolders should also be copied.</param>
        /// <returns>operation success or not.</returns>
        public static bool CopyDirectory(string sourceDirectory, string destinationDirectory, bool deep)
        {
            // A failure in any subtree turns this false.
            bool ret = true;
            // A missing source or a null or empty destination returns false without touching the
            // disk.
            if (sourceDirectory != null && Directory.Exists(sourceDirectory) && destinationDirectory != null && destinationDirectory.Length > 0)
            {
                try
                {
                    if (!Directory.Exists(destinationDirectory))
                    {
                        // CreateDirectory also creates any missing parent folders.
                        Directory.CreateDirectory(destinationDirectory);
                    }

                    string[] files = Directory.GetFiles(sourceDirectory);
                    foreach (String file in files)
                    {
                        String filename = Path.Combine(destinationDirectory, Path.GetFileName(file));

                        // Existing files in the destination are overwritten. An exception here
                        // stops the remaining files and subfolders of this level.
                        File.Copy(file, filename, true);
                    }

                    if (deep)
                    {
                        String[] dirs = Directory.GetDirectories(sourceDirectory);
                        foreach (String subdirsrc in dirs)
                        {
                            // For a directory path this gives its last segment, which becomes the
                            // name of the matching destination subfolder.
                            String subname = Path.GetFileName(subdirsrc);
                            subname = Path.Combine(destinationDirectory, subname);

                            // Because of &= one failed subtree makes the overall result false,
                            // while the sibling subtrees are still copied.
                            ret &= CopyDirectory(subdirsrc, subname, deep);
                        }
                    }
                }
                catch (ArgumentException)
                {
                    ret = false;
                }
                catch (UnauthorizedAccessException)
                {
                    ret = false;
                }
                catch (NotSupportedException)
                {
                    ret = false;
                }
                catch (IOException)
                {
                    ret = false;
                }
            }
            else
            {
                ret = false;
            }

            return ret;
        }

        /// <summary>
        /// Sets the file attributes.
        /// </summary>
        /// <param name="directory">The directory.</param>
        /// <param name="attribute">attributes to be set. View FileAttributes class.</param>
        /// <param name="deep">indicates whether to seta attributes to subfolders as well.</param>
        /// <returns>true if successful, otherwise false.</returns>
        public static bool SetFileAttributes(string directory, FileAttributes attribute, bool deep)
        {
            bool bRetValue = true;
            try
            {
                if (directory != null && Directory.Exists(directory))
                {
                    // Only this directory's files are set here; the directory itself is never
                    // given the attribute.
                    foreach (String file in Directory.GetFiles(directory))
                    {
                        // The attributes are replaced, not added: Normal clears ReadOnly, Hidden
                        // and the others.
                        File.SetAttributes(file, attribute);
                    }

                    if (deep)
                    {
                        foreach (String subdirectory in Directory.GetDirectories(directory))
                        {
                            // The subtree is handled before its folder's own attributes change.
                            // The nested call's return value is not used.
                            SetFileAttributes(subdirectory, attribute, deep);
                            File.SetAttributes(subdirectory, attribute);
                        }
                    }
                }
                else
                {
                    bRetValue = false;
                }
            }
            catch (ArgumentException)
            {
                bRetValue = false;
            }
            catch (UnauthorizedAccessException)
            {
                bRetValue = false;
            }
            catch (NotSupportedException)
            {
                bRetValue = false;
            }
            catch (IOException)
            {
                bRetValue = false;
            }

            return bRetValue;
        }
    }
}

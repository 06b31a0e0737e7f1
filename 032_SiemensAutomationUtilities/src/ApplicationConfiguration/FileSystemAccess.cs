using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using Siemens.Automation.Cryptography;
using Siemens.Automation.Utilities.IO;
using Siemens.Automation.Utilities.PackagingService;
using TypeForwarder.ApplicationConfiguration.Integrity;
#if !FORCE_NAMESPACES
using TypeForwarder.ComponentContracts;
#endif

namespace Siemens.Automation.Utilities.ApplicationConfiguration
{
	/// <summary>
	/// Represents a file system access object. The file system access object tries to map a virtual directory to concrete file system paths.
	/// </summary>
	[PublicUse]
	public sealed class FileSystemAccess : IFileSystemInternalAccess
	{
		private static class Error
		{
			internal static Exception FileExists(string relativeFilePath)
			{
				return new IOException("File '" + relativeFilePath + "' already exists.");
			}

			internal static Exception FileNotFound(string relativeFilePath)
			{
				return new FileNotFoundException("File '" + relativeFilePath + "' not found in any of the configured directories.");
			}

			internal static Exception FileNotFoundOrNotWriteable(string relativeFilePath)
			{
				return new FileNotFoundException("File '" + relativeFilePath + "' not found, or none of the configured directories is writable.");
			}

			internal static Exception FileExistsOrDirectoryNotWritable(string relativeFilePath)
			{
				return new IOException("File '" + relativeFilePath + "' already exists, or none of the configured directories is writable.");
			}

			internal static Exception FolderExists(string relativeFolderPath)
			{
				return new IOException("Folder '" + relativeFolderPath + "' already exists.");
			}

			internal static Exception FolderNotFound(string relativeFolderPath)
			{
				return new DirectoryNotFoundException("Folder '" + relativeFolderPath + "' not found in any of the configured directories.");
			}

			internal static Exception FolderNotFoundOrNotWritable(string relativeFolderPath)
			{
				return new DirectoryNotFoundException("Folder '" + relativeFolderPath + "' not found, or none of the configured directories is writable.");
			}

			internal static Exception FolderExistsOrDirectoryNotWritable(string relativeFolderPath)
			{
				return new IOException("Folder '" + relativeFolderPath + "' already exists, or none of the configured directories is writable.");
			}

			internal static Exception DirectoryNotWritable()
			{
				throw new IOException("None of the configured directories is writable.");
			}

			internal static Exception PackageNotFound(string relativePackagePath)
			{
				return new FileNotFoundException("Package '" + relativePackagePath + "' not found in any of the configured directories.");
			}
		}

		internal FileSystemAccess(string absoluteConfigFilePath, string configName, IEnumerable<ConfigDirectory> directories)
		{
			m_ConfigFilePath = absoluteConfigFilePath;
			m_ConfigName = configName;
			m_Directories = new List<ConfigDirectory>(directories);
			m_FileValidator = new Lazy<CatalogValidator>(() => new CatalogValidator(GetFiles("Catalog", "*.cat", GetFilesOptions.NoCache).Select(name => GetAbsolutePath(name)).ToArray()));
		}

		internal string ConfigFilePath
		{
			get
			{
				return m_ConfigFilePath;
			}
		}

		internal string ConfigName
		{
			get
			{
				return m_ConfigName;
			}
		}

		IList<ConfigDirectory> IFileSystemInternalReadAccess.Directories
		{
			get
			{
				using (Lock.ReadLock())
				{
					return m_Directories.AsReadOnly();
				}
			}
		}

		/// <summary>
		/// Translates a relative path to an absolute path.
		/// </summary>
		/// <param name="relativePath">The relative path, must not be rooted.</param>
		/// <returns>The absolute path.</returns>
		/// <exception cref="System.IO.FileNotFoundException">If the relative path doesn't exist in any of the configured directories.</exception>
		public string GetAbsolutePath(string relativePath)
		{
			return GetAbsolutePath(relativePath, false);
		}

		public string GetAbsolutePath(string relativePath, bool allowPathWithinPackage)
		{
			IOUtilities.CheckNotRooted(relativePath);
			using (Lock.ReadLock())
			{
				foreach (ConfigDirectory dir in m_Directories)
				{
					string folderPath = dir.TryGetAbsoluteFolderPath(relativePath);
					if (folderPath != null)
					{
						return folderPath;
					}
					if (dir.Rule.Use(relativePath))
					{
						string result = dir.TryGetAbsoluteFilePath(relativePath, allowPathWithinPackage);
						if (result != null)
						{
							return result;
						}
					}
				}
			}
			throw new FileNotFoundException("File or folder '" + relativePath + "' does not exist.", relativePath);
		}

		/// <summary>
		/// Translates the name of an assembly file to an absolute path in some of the configured directories.
		/// </summary>
		/// <param name="assemblyFileName">The DLL file name of the assembly (without directories).</param>
		/// <param name="relativeAssemblyPath">The path of the directory where the given assembly file is located relative to one of the configured directories.</param>
		/// <returns>The absolute path of the DLL file or null if no matching assembly was found in any of the configured directories.</returns>
		/// <exception cref="ArgumentNullException">If <paramref name="assemblyFileName"/> is null or <paramref name="relativeAssemblyPath"/> is null.</exception>
		/// <exception cref="ArgumentException">If <paramref name="assemblyFileName"/> is not a simple name (e.g. if it contains a path).</exception>
		public string TryGetAbsolutePathForAssembly(string assemblyFileName, string relativeAssemblyPath)
		{
			if (assemblyFileName == null)
			{
				throw new ArgumentNullException("assemblyFileName");
			}
			if (relativeAssemblyPath == null)
			{
				throw new ArgumentNullException("relativeAssemblyPath");
			}
			IOUtilities.CheckIsSimpleName(assemblyFileName);
			string relativeFilePath = Path.Combine(relativeAssemblyPath, assemblyFileName);
			using (Lock.ReadLock())
			{
				ConfigDirectory dir = FindAnyDirectoryContainingFile(relativeFilePath);
				return dir?.TryGetAbsoluteFilePath(relativeFilePath, false);
			}
		}

		public string TryGetAbsolutePathForAssembly(string assemblyFileName)
		{
			if (assemblyFileName == null)
			{
				throw new ArgumentNullException("assemblyFileName");
			}
			IOUtilities.CheckIsSimpleName(assemblyFileName);
			using (Lock.ReadLock())
			{
				return TryGetAbsolutePathForAssembly(assemblyFileName, "bin") ?? TryGetAbsolutePathForAssembly(assemblyFileName, Path.Combine("bin", "PublicAPI"));
			}
		}

		/// <summary>
		/// Checks whether a file with a specific name exists in one of the configured directories.
		/// </summary>
		/// <param name="relativeFilePath">The file name (not rooted).</param>
		/// <returns>True if a file exists, false otherwise.</returns>
		public bool FileExists(string relativeFilePath)
		{
			return FileExists(relativeFilePath, GetFilesOptions.None);
		}

		public bool FileExists(string relativeFilePath, GetFilesOptions options)
		{
			IOUtilities.CheckNotRooted(relativeFilePath);
			using (Lock.ReadLock())
			{
				return FindAnyDirectoryWithUsedAndExistingFile(relativeFilePath, options) != null;
			}
		}

		public long GetFileSize(string relativeFilePath)
		{
			IOUtilities.CheckNotRooted(relativeFilePath);
			using (Lock.ReadLock())
			{
				ConfigDirectory directory = FindAnyDirectoryWithUsedAndExistingFile(relativeFilePath, GetFilesOptions.NoRecurse);
				if (directory != null)
				{
					return directory.GetFileSize(relativeFilePath);
				}
			}
			throw Error.FileNotFound(relativeFilePath);
		}

		public DateTime GetModifiedTime(string relativeFilePath)
		{
			IOUtilities.CheckNotRooted(relativeFilePath);
			using (Lock.ReadLock())
			{
				ConfigDirectory directory = FindAnyDirectoryWithUsedAndExistingFile(relativeFilePath, GetFilesOptions.NoRecurse);
				if (directory != null)
				{
					return directory.GetModifiedTime(relativeFilePath);
				}
			}
			throw Error.FileNotFound(relativeFilePath);
		}

		/// <summary>
		/// Returns a list of all files within a given folder.
		/// </summary>
		/// <param name="relativeFolderPath">The name of the folder, must not be rooted.</param>
		/// <param name="pattern">The file name pattern.</param>
		/// <returns>The list of all files within the folder <paramref name="relativeFolderPath"/> that match the pattern <paramref name="pattern"/>.</returns>
		public IList<string> GetFiles(string relativeFolderPath, string pattern, GetFilesOptions options)
		{
			IOUtilities.CheckNotRooted(relativeFolderPath);
			using (Lock.ReadLock())
			{
				HashSet<string> result = new HashSet<string>();
				foreach (ConfigDirectory dir in m_Directories)
				{
					foreach (string file in dir.Rule.GetFiles(relativeFolderPath, pattern, options))
					{
						result.Add(file);
					}
				}
				return AppConfigUtilities.HashSetToList(result);
			}
		}

		public IIntegrityCheckResult CheckIntegrity(string relativeFolderPath)
		{
			IOUtilities.CheckNotRooted(relativeFolderPath);

			using (Lock.ReadLock())
			{
				var result = new IntegrityCheckResult();
				foreach (var dir in m_Directories)
				{
					result.Merge(dir.ValidateIntegrity(relativeFolderPath, m_FileValidator.Value));
				}
				return result;
			}
		}

		/// <summary>
		/// returns a list of all used model files for the build (FS files and files from packages) in all configuration folders.
		/// </summary>
		/// <returns>a list of all used model files in all configuration folders.</returns>
		public IList<string> GetModelFilesForBuildAbsolute()
		{
			var absoluteFiles = new HashSet<string>();
			using (Lock.ReadLock())
			{
				foreach (var dir in m_Directories)
				{
					IList<string> files = dir.GetAllFiles(BuildGenFolderName, "*.xml", GetFilesOptions.None);

					foreach (var file in files)
					{
						if (dir.Rule.Use($@"{file.Replace(BuildGenFolderName, Path.Combine("Meta", "Model"))}"))
						{
							absoluteFiles.Add(Path.Combine(dir.AbsolutePath, file));
						}
					}
				}
				return AppConfigUtilities.HashSetToList(absoluteFiles);
			}
		}

		/// <summary>
		/// Opens a file for reading.
		/// </summary>
		/// <param name="relativeFilePath">The file name (not rooted).</param>
		/// <returns>A stream.</returns>
		public UtilityStream OpenFileForReading(string relativeFilePath)
		{
			IOUtilities.CheckNotRooted(relativeFilePath);
			using (Lock.ReadLock())
			{
				ConfigDirectory directory = FindAnyDirectoryWithUsedAndExistingFile(relativeFilePath, GetFilesOptions.NoRecurse);
				if (directory != null)
				{
					return directory.OpenFileForReading(relativeFilePath);
				}
			}
			throw Error.FileNotFound(relativeFilePath);
		}

		/// <summary>
		/// Checks whether a folder with a specific name exists in one of the configured directories.
		/// </summary>
		/// <param name="relativeFolderPath">The folder name (not rooted).</param>
		/// <returns>True if a folder exists, false otherwise.</returns>
		public bool FolderExists(string relativeFolderPath)
		{
			IOUtilities.CheckNotRooted(relativeFolderPath);
			using (Lock.ReadLock())
			{
				return FindAnyDirectoryContainingFolder(relativeFolderPath) != null;
			}
		}

		/// <summary>
		/// Gets a list of all folders within a folder.
		/// </summary>
		/// <param name="relativeParentFolderPath">The parent folder name (not rooted).</param>
		/// <param name="searchOption">Whether the returned list should contain only immediate children or should be recursive.</param>
		/// <returns>A list of all folders within <paramref name="relativeParentFolderPath"/> (folder names only, without a leading path).</returns>
		public IList<string> GetFolders(string relativeParentFolderPath, SearchOption searchOption)
		{
			IOUtilities.CheckNotRooted(relativeParentFolderPath);
			using (Lock.ReadLock())
			{
				HashSet<string> result = new HashSet<string>();
				foreach (ConfigDirectory dir in m_Directories)
				{
					foreach (string file in dir.GetFolders(relativeParentFolderPath, searchOption))
					{
						result.Add(file);
					}
				}
				return AppConfigUtilities.HashSetToList(result);
			}
		}

		/// <summary>
		/// Checks whether the file can be opened for writing.
		/// </summary>
		/// <param name="relativeFilePath">The file name (not rooted).</param>
		/// <returns>True if the file is writable, false otherwise.</returns>
		public bool WritabeFileExists(string relativeFilePath)
		{
			IOUtilities.CheckNotRooted(relativeFilePath);
			using (Lock.ReadLock())
			{
				return FindAnyWritableDirectoryWithUsedAndExistingFile(relativeFilePath) != null;
			}
		}

		/// <summary>
		/// Checks whether a folder with a specific name exists in a writable configuration directory.
		/// </summary>
		/// <param name="relativeFolderPath">The folder path (not rooted).</param>
		/// <returns>True if a folder exists, false otherwise.</returns>
		public bool WritableFolderExists(string relativeFolderPath)
		{
			IOUtilities.CheckNotRooted(relativeFolderPath);
			using (Lock.ReadLock())
			{
				return FindAnyWritableDirectoryContainingFolder(relativeFolderPath) != null;
			}
		}

		/// <summary>
		/// Creates a file in any of the configured directories that is marked as writable. The file is not opened.
		/// </summary>
		/// <param name="relativeFilePath">The file name (not rooted).</param>
		/// <param name="packageFileName">Only if the source is a package, identifies the source package (if not null).</param>
		/// <param name="stream">The file content, or null for an empty file</param>
		/// <exception cref="System.IO.IOException">If no file system configuration directory exists, or if the file already exists.</exception>
		public void CreateFile(string relativeFilePath, string packageFileName, Stream stream)
		{
			IOUtilities.CheckNotRooted(relativeFilePath);
			using (Lock.WriteLock())
			{
				var dir = FindAnyWritableDirectory();
				if (dir != null)
				{
					if (dir.FileExists(relativeFilePath))
					{
						throw Error.FileExists(relativeFilePath);
					}
					dir.CreateFile(relativeFilePath, packageFileName, stream);
					return;
				}
			}
			throw Error.DirectoryNotWritable();
		}

		/// <summary>
		/// Opens a new file in any of the configured directories that is marked as writable.
		/// </summary>
		/// <param name="relativeFilePath">The file name (not rooted).</param>
		/// <returns>A file stream.</returns>
		/// <exception cref="System.IO.IOException">If no file system configuration directory exists, or if the file already exists.</exception>
		public Stream CreateFile(string relativeFilePath, string packageFileName)
		{
			IOUtilities.CheckNotRooted(relativeFilePath);
			using (Lock.WriteLock())
			{
				var dir = FindAnyWritableDirectory();
				if (dir != null)
				{
					if (dir.FileExists(relativeFilePath))
					{
						throw Error.FileExists(relativeFilePath);
					}
					return dir.CreateFile(relativeFilePath, packageFileName);
				}
			}
			throw Error.FileExistsOrDirectoryNotWritable(relativeFilePath);
		}

		/// <summary>
		/// Opens an existing file in a configuration directory that is marked as writable.
		/// </summary>
		/// <param name="relativeFilePath">The file name (not rooted).</param>
		/// <returns>A file stream.</returns>
		/// <exception cref="System.IO.FileNotFoundException">If the file does not exist in any of the writable configuration directories.</exception>
		public Stream OpenFileForWriting(string relativeFilePath)
		{
			IOUtilities.CheckNotRooted(relativeFilePath);
			using (Lock.WriteLock())
			{
				ConfigDirectory directory = FindAnyWritableDirectoryWithUsedAndExistingFile(relativeFilePath);
				if (directory != null)
				{
					return directory.OpenFileForWriting(relativeFilePath);
				}
			}
			throw Error.FileNotFoundOrNotWriteable(relativeFilePath);
		}

		public Stream OpenFileForWritingAppend(string relativeFilePath)
		{
			IOUtilities.CheckNotRooted(relativeFilePath);
			using (Lock.WriteLock())
			{
				ConfigDirectory directory =
					FindAnyWritableDirectoryWithUsedAndExistingFile(relativeFilePath);
				if (directory != null)
				{
					return directory.OpenFileForWritingAppend(relativeFilePath);
				}
			}
			throw Error.FileNotFoundOrNotWriteable(relativeFilePath);
		}

		/// <summary>
		/// Deletes a file in a configuration directory that is marked as writable.
		/// </summary>
		/// <param name="relativeFilePath">The file name (not rooted).</param>
		/// <exception cref="System.IO.FileNotFoundException">If the file does not exist in any of the writable configuration directories.</exception>
		public void DeleteFile(string relativeFilePath)
		{
			IOUtilities.CheckNotRooted(relativeFilePath);
			using (Lock.WriteLock())
			{
				ConfigDirectory directory = FindAnyWritableDirectoryWithUsedAndExistingFile(relativeFilePath);
				if (directory != null)
				{
					directory.DeleteFile(relativeFilePath);
					return;
				}
			}
			throw Error.FileNotFoundOrNotWriteable(relativeFilePath);
		}

		/// <summary>
		/// Renames a file in a configuration directory that is marked as writable.
		/// </summary>
		/// <param name="relativeFilePath">The file name (not rooted).</param>
		/// <param name="newFileName">The new file name (not rooted).</param>
		/// <exception cref="System.IO.FileNotFoundException">If the file does not exist in any of the writable configuration directories.</exception>
		public void RenameFile(string relativeFilePath, string newFileName)
		{
			if (relativeFilePath == null)
			{
				throw new ArgumentNullException("relativeFilePath");
			}
			if (newFileName == null)
			{
				throw new ArgumentNullException("newFileName");
			}
			IOUtilities.CheckNotRooted(relativeFilePath);
			IOUtilities.CheckIsSimpleName(newFileName);
			using (Lock.WriteLock())
			{
				ConfigDirectory directory = FindAnyWritableDirectoryWithUsedAndExistingFile(relativeFilePath);
				if (directory != null)
				{
					directory.RenameFile(relativeFilePath, newFileName);
					return;
				}
			}
			throw Error.FileNotFoundOrNotWriteable(relativeFilePath);
		}

		/// <summary>
		/// Moves a file from one location to another.
		/// </summary>
		/// <param name="relativeSourceFilePath">The name of the file to move (not rooted).</param>
		/// <param name="relativeTargetFilePath">The new name of the file (not rooted).</param>
		/// <exception cref="System.IO.FileNotFoundException">If the file does not exist in any of the writable configuration directories.</exception>
		public void MoveFile(string relativeSourceFilePath, string relativeTargetFilePath)
		{
			DoCopyMoveFile(relativeSourceFilePath, relativeTargetFilePath, false, false);
		}

		/// <summary>
		/// Copies a file from one location to another.
		/// </summary>
		/// <param name="relativeSourceFilePath">The name of the file to copy (not rooted).</param>
		/// <param name="relativeTargetFilePath">The name of the new file (not rooted).</param>
		/// <param name="overwrite">Whether overwriting of an existing target file is allowed.</param>
		/// <exception cref="System.IO.FileNotFoundException">If the file does not exist in any of the writable configuration directories.</exception>
		public void CopyFile(string relativeSourceFilePath, string relativeTargetFilePath, bool overwrite)
		{
			DoCopyMoveFile(relativeSourceFilePath, relativeTargetFilePath, true, overwrite);
		}

		/// <summary>
		/// Creates a folder in any of the configured directories that is marked as writable.
		/// </summary>
		/// <param name="relativeFolderPath">The folder path (not rooted).</param>
		/// <exception cref="System.IO.IOException">If no file system configuration directory exists, or if the folder already exists.</exception>
		public void CreateFolder(string relativeFolderPath)
		{
			IOUtilities.CheckNotRooted(relativeFolderPath);
			using (Lock.WriteLock())
			{
				ConfigDirectory directory = FindAnyWritableDirectoryNotContainingFolder(relativeFolderPath);
				if (directory != null)
				{
					directory.CreateFolder(relativeFolderPath);
					return;
				}
			}
			throw Error.FolderExistsOrDirectoryNotWritable(relativeFolderPath);
		}

		/// <summary>
		/// Deletes a folder in a configuration directory that is marked as writable.
		/// </summary>
		/// <param name="relativeFolderPath">The folder path (not rooted).</param>
		/// <exception cref="System.IO.DirectoryNotFoundException">If the folder does not exist in any of the writable configuration directories.</exception>
		public void DeleteFolder(string relativeFolderPath)
		{
			IOUtilities.CheckNotRooted(relativeFolderPath);
			using (Lock.WriteLock())
			{
				ConfigDirectory directory = FindAnyWritableDirectoryContainingFolder(relativeFolderPath);
				if (directory != null)
				{
					directory.DeleteFolder(relativeFolderPath);
					return;
				}
			}
			throw Error.FolderNotFoundOrNotWritable(relativeFolderPath);
		}

		/// <summary>
		/// Renames a folder in a configuration directory that is marked as writable.
		/// </summary>
		/// <param name="relativeFolderPath">The folder name (not rooted).</param>
		/// <param name="newFolderName">The new folder name (not rooted).</param>
		/// <exception cref="System.IO.DirectoryNotFoundException">If the folder does not exist in any of the writable configuration directories.</exception>
		public void RenameFolder(string relativeFolderPath, string newFolderName)
		{
			if (relativeFolderPath == null)
			{
				throw new ArgumentNullException("relativeFolderPath");
			}
			if (newFolderName == null)
			{
				throw new ArgumentNullException("newFolderName");
			}
			IOUtilities.CheckNotRooted(relativeFolderPath);
			IOUtilities.CheckIsSimpleName(newFolderName);
			using (Lock.WriteLock())
			{
				ConfigDirectory directory = FindAnyWritableDirectoryContainingFolder(relativeFolderPath);
				if (directory != null)
				{
					directory.RenameFolder(relativeFolderPath, newFolderName);
					return;
				}
			}
			throw Error.FolderNotFoundOrNotWritable(relativeFolderPath);
		}

		/// <summary>
		/// Moves a folder from one location to another.
		/// </summary>
		/// <param name="relativeSourceFolderPath">The name of the folder to move (not rooted).</param>
		/// <param name="relativeTargetFolderPath">The new name of the folder (not rooted).</param>
		/// <exception cref="System.IO.DirectoryNotFoundException">If the folder does not exist in any of the writable configuration directories.</exception>
		public void MoveFolder(string relativeSourceFolderPath, string relativeTargetFolderPath)
		{
			DoCopyMoveFolder(relativeSourceFolderPath, relativeTargetFolderPath, false, false);
		}

		/// <summary>
		/// Copies a folder from one location to another.
		/// </summary>
		/// <param name="relativeSourceFolderPath">The name of the folder to copy (not rooted).</param>
		/// <param name="relativeTargetFolderPath">The name of the new folder (not rooted).</param>
		/// <param name="overwrite">Whether overwriting of an existing target folder is allowed.</param>
		/// <exception cref="System.IO.DirectoryNotFoundException">If the folder does not exist in any of the writable configuration directories.</exception>
		public void CopyFolder(string relativeSourceFolderPath, string relativeTargetFolderPath,
				bool overwrite)
		{
			DoCopyMoveFolder(relativeSourceFolderPath, relativeTargetFolderPath, true, overwrite);
		}

		/// <summary>
		/// Determines whether the specified package exists.
		/// </summary>
		/// <param name="relativePackagePath">The relative package path.</param>
		public bool PackageExists(string relativePackagePath)
		{
			IOUtilities.CheckNotRooted(relativePackagePath);
			using (Lock.ReadLock())
			{
				return FindAnyDirectoryContainingPackage(relativePackagePath) != null;
			}
		}

		/// <summary>
		/// Open a package file for reading.
		/// </summary>
		/// <param name="relativePackagePath">Relative path of the package</param>
		/// <returns>An object supporting reading of the package.</returns>
		public PackagingImplementationBase OpenPackageForReading(string relativePackagePath)
		{
			IOUtilities.CheckNotRooted(relativePackagePath);
			using (Lock.ReadLock())
			{
				var directory = FindAnyDirectoryContainingPackage(relativePackagePath);
				if (directory != null)
				{
					return directory.OpenPackageForReading(relativePackagePath);
				}
			}
			throw Error.PackageNotFound(relativePackagePath);
		}

		/// <summary>
		/// Opens a package file for writing.
		/// </summary>
		/// <param name="relativePackagePath">Relative path of the package.</param>
		/// <returns>An object supporting writing of the package.</returns>
		/// <exception cref="IOException">If no file system configuration directory exists.</exception>
		public PackagingImplementationBase OpenPackageForWriting(string relativePackagePath)
		{
			IOUtilities.CheckNotRooted(relativePackagePath);
			using (Lock.WriteLock())
			{
				var dir = FindAnyWritableDirectory();
				if (dir != null)
				{
					return dir.OpenPackageForWriting(relativePackagePath);
				}
			}
			throw Error.DirectoryNotWritable();
		}

		private void DoCopyMoveFile(string relativeSourceFilePath, string relativeTargetFilePath, bool copyElseMove, bool overwrite)
		{
			IOUtilities.CheckNotRooted(relativeSourceFilePath);
			IOUtilities.CheckNotRooted(relativeTargetFilePath);
			using (Lock.WriteLock())
			{
				ConfigDirectory fileDirectory = FindAnyWritableDirectory();
				if (fileDirectory != null)
				{
					if (!fileDirectory.FileExists(relativeSourceFilePath))
					{
						throw Error.FileNotFound(relativeSourceFilePath);
					}
					if (!overwrite && fileDirectory.FileExists(relativeTargetFilePath))
					{
						throw Error.FileExists(relativeTargetFilePath);
					}
					if (copyElseMove)
					{
						fileDirectory.CopyFile(relativeSourceFilePath, relativeTargetFilePath, overwrite);
						return;
					}
					fileDirectory.MoveFile(relativeSourceFilePath, relativeTargetFilePath);
					return;
				}
			}
			throw Error.DirectoryNotWritable();
		}

		private void DoCopyMoveFolder(string relativeSourceFolderPath, string relativeTargetFolderPath, bool copyElseMove, bool overwrite)
		{
			IOUtilities.CheckNotRooted(relativeSourceFolderPath);
			IOUtilities.CheckNotRooted(relativeTargetFolderPath);
			using (Lock.WriteLock())
			{
				ConfigDirectory folderDirectory = FindAnyWritableDirectory();
				if (folderDirectory != null)
				{
					if (!folderDirectory.FolderExists(relativeSourceFolderPath))
					{
						throw Error.FolderNotFound(relativeSourceFolderPath);
					}
					if (!overwrite && folderDirectory.FolderExists(relativeTargetFolderPath))
					{
						throw Error.FolderExists(relativeTargetFolderPath);
					}
					if (copyElseMove)
					{
						folderDirectory.CopyFolder(relativeSourceFolderPath, relativeTargetFolderPath, overwrite);
						return;
					}
					folderDirectory.MoveFolder(relativeSourceFolderPath, relativeTargetFolderPath);
					return;
				}
			}
			throw Error.DirectoryNotWritable();
		}

		private ConfigDirectory FindAnyDirectoryWithUsedAndExistingFile(string relativeFilePath, GetFilesOptions options = GetFilesOptions.NoRecurse)
		{
			return FindAnyDirectoryWithUsedAndExistingFile(relativeFilePath, options, directory => true);
		}

		private ConfigDirectory FindAnyWritableDirectoryWithUsedAndExistingFile(string relativeFilePath)
		{
			return FindAnyDirectoryWithUsedAndExistingFile(relativeFilePath, GetFilesOptions.NoRecurse,
					directory => directory.HasWriteAccess);
		}

		private ConfigDirectory FindAnyDirectoryContainingFile(string relativeFilePath)
		{
			return FindAnyDirectory(directory => directory.FileExists(relativeFilePath));
		}

		private ConfigDirectory FindAnyDirectoryContainingFolder(string relativeFolderPath)
		{
			return FindAnyDirectory(directory => directory.FolderExists(relativeFolderPath));
		}

		private ConfigDirectory FindAnyWritableDirectoryNotContainingFolder(string relativeFolderPath)
		{
			return FindAnyDirectory(directory => directory.HasWriteAccess && !directory.FolderExists(relativeFolderPath));
		}

		private ConfigDirectory FindAnyWritableDirectoryContainingFolder(string relativeFolderPath)
		{
			return FindAnyDirectory(directory => directory.HasWriteAccess && directory.FolderExists(relativeFolderPath));
		}

		private ConfigDirectory FindAnyDirectoryContainingPackage(string relativePackagePath)
		{
			return FindAnyDirectory(directory => directory.PackageExists(relativePackagePath));
		}

		private ConfigDirectory FindAnyWritableDirectory()
		{
			return FindAnyDirectory(directory => directory.HasWriteAccess);
		}

		private ConfigDirectory FindAnyDirectoryWithUsedAndExistingFile(string relativeFilePath, GetFilesOptions options, Predicate<ConfigDirectory> filter)
		{
			return FindAnyDirectory(directory =>
				filter(directory) && directory.Rule.Use(relativeFilePath) &&
				directory.FileExists(relativeFilePath, options));
		}

		private ConfigDirectory FindAnyDirectory(Predicate<ConfigDirectory> filter)
		{
			foreach (ConfigDirectory dir in m_Directories)
			{
				if (filter(dir))
				{
					return dir;
				}
			}
			return null;
		}

		public override string ToString()
		{
			return string.Format("FileAccess(ConfigFile={0},Directories.Count={1})",
					m_ConfigFilePath, m_Directories.Count);
		}

		private readonly string m_ConfigFilePath;
		private readonly string m_ConfigName;
		private readonly List<ConfigDirectory> m_Directories;
		private readonly Lazy<CatalogValidator> m_FileValidator;
		internal static readonly string BuildGenFolderName = Path.Combine("_BuildGen", "Model");
	}
}

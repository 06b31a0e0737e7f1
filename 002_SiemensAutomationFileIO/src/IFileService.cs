using Siemens.Automation.ComponentContracts;

namespace Siemens.Automation.FileIO {
	/// <summary>
	/// Provides access to virtual folders to read files.
	/// </summary>
	[PublicUse]
	public interface IFileService {
		/// <summary>
		/// Gets a directory in the virtual file system for read-only access.
		/// </summary>
		/// <exception cref="System.IO.DirectoryNotFoundException" />
		IDirectory GetDirectoryForRead(VirtualFileSystem fileSystem, string relativePath);
		/// <summary>
		/// Gets a directory in the virtual file system for modification.
		/// </summary>
		/// <returns>The directory if it exists; otherwise <see langword="null"/>.</returns>
		IWriteableDirectory GetDirectoryForWrite(VirtualFileSystem fileSystem, string relativePath);
		/// <summary>
		/// Creates a new package at the given relative path and opens it for writing.
		/// </summary>
		IWriteableDirectory CreatePackageForWrite(VirtualFileSystem fileSystem, string relativePath, string packageName);
		/// <summary>
		/// Unlike GetDirectoryForRead, reports a missing directory through the return value instead
		/// of an exception.
		/// </summary>
		bool TryGetDirectoryForRead(VirtualFileSystem fileSystem, string relativePath, out IDirectory directory);
	}
}

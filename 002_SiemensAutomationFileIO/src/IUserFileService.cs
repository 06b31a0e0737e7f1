using Siemens.Automation.ComponentContracts;

namespace Siemens.Automation.FileIO {
	/// <summary>
	/// Provides direct access to folders and files on the file system.
	/// </summary>
	[PublicUse]
	public interface IUserFileService {
		/// <summary>
		/// Gets a directory in the file system for read-only access.
		/// </summary>
		/// <exception cref="System.IO.DirectoryNotFoundException" />
		IDirectory GetDirectoryForRead(string absolutePath);
		/// <summary>
		/// Gets a directory in the file system for read-only access.
		/// </summary>
		bool TryGetDirectoryForRead(string absolutePath, out IDirectory directory);
		/// <summary>
		/// Gets a directory in the file system for read/write access.
		/// </summary>
		IWriteableDirectory GetDirectoryForWrite(string absolutePath);
		/// <summary>
		/// Returns false instead of throwing when the directory cannot be obtained for writing.
		/// </summary>
		bool TryGetDirectoryForWrite(string absolutePath, out IWriteableDirectory directory);
	}
}

/*
 * Contract for directory operations on absolute paths: existence checks, listing files and
 * subdirectories, and creating and deleting directories.
 */
namespace Siemens.Automation.FileIO.Private.Access {
    internal interface IDirectoryAccess {
        bool DirectoryExists(string absolutePath);
        string[] GetFiles(string absolutePath);
        string[] GetFiles(string absolutePath, string pattern);
        string[] GetDirectories(string absolutePath);
        void CreateDirectory(string absolutePath);
        void DeleteDirectory(string absolutePath);
    }
}

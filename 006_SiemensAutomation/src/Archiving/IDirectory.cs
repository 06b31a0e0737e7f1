/*
 * A read view of a directory inside an archive. It lists files and sub-directories, filters them
 * by pattern, checks whether a name exists and looks up entries by name. Nested results are
 * IDirectory objects too, so a tree can be walked level by level.
 */
using System;
using System.Collections.Generic;
using Siemens.Automation.ServiceLocator;

namespace Siemens.Automation.Archiving
{
    [ImplementedBy("Siemens.Automation.Archiving.ReadOnly.Impl", "Siemens.Automation.Archiving.Private.ZipExtractor")]
    public interface IDirectory : IDirectoryElement, IDisposable
    {
        IEnumerable<IFile> GetFiles();
        IEnumerable<IFile> GetFiles(string pattern);
        bool FileExists(string fileName);
        IFile GetFile(string fileName);

        IEnumerable<IDirectory> GetDirectories();
        IEnumerable<IDirectory> GetDirectories(string pattern);
        bool DirectoryExists(string directoryName);
        IDirectory GetDirectory(string directoryName);
    }
}

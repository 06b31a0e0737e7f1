/*
 * Read-only view of one directory: its name and a diagnostics path, existence checks and lookups
 * for child files and directories, enumeration of both, and an integrity check. Instances are
 * disposable, so callers should dispose the ones they obtain.
 */
using System;
using System.Collections.Generic;

using Siemens.Automation.ComponentContracts;

namespace Siemens.Automation.FileIO {
    [PublicUse]
    public interface IDirectory : IDisposable {
        string Name {
            get;
        }
        string DiagnosticsPath {
            get;
        }
        bool DirectoryExists(string directoryName);
        bool FileExists(string fileName);
        IFile GetFile(string fileName);
        /// <exception cref="System.IO.DirectoryNotFoundException"></exception>
        IEnumerable<IFile> GetFiles();
        /// <exception cref="System.IO.DirectoryNotFoundException"></exception>
        IEnumerable<IFile> GetFiles(string pattern);
        IEnumerable<IDirectory> GetDirectories();
        IDirectory GetDirectory(string directoryName);
        DirectoryIntegrity CheckIntegrity();
    }
}

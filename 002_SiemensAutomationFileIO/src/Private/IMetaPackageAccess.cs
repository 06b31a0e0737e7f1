using System;
using System.Collections.Generic;
using System.IO;

using Siemens.Automation.Archiving.Internal;
using Siemens.Automation.FileIO.Private.MetaPackage;

namespace Siemens.Automation.FileIO.Private {
    /// <summary>
    /// Access to the files inside a single zip package.
    /// </summary>
    interface IMetaPackageAccess : IDisposable {
        /// <summary>
        /// Path to a .zip-File.
        ///  e.g. D:\pkg\MyPackage.zip
        /// </summary>
        String PackageFilePath { get; }
        Boolean Exists(String fileName);
        IList<String> GetFiles();
        /// <summary>
        /// Archive positions keyed by file name, used to build CachedFileInfo entries and to open
        /// streams without searching again.
        /// </summary>
        IDictionary<String, ZipArchivedFileInfo> GetFilePositions();
        ReadableMetaPackageStream OpenStream(String fileName);
        /// <summary>
        /// Opens a file using a position already known, skipping the lookup by name.
        /// </summary>
        ReadableMetaPackageStream OpenStream(String fileName, ZipArchivedFileInfo position);

        /// <summary>
        /// Add a file to the archiv-file.
        /// </summary>
        /// <param name="fileName">File name of the file that should be added</param>
        /// <param name="stream">Contentstream of the file</param>
        void Add(String fileName, Stream stream);
    }
}

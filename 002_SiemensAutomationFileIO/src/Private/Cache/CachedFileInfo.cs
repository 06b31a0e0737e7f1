/*
 * Immutable record that locates one file inside a cached ZIP package. It holds the package's path,
 * the entry's relative path and, optionally, the entry's position in the archive. RelativePath is
 * required and non-empty. The package path is not validated and may be null or empty.
 */
using System;
using System.IO;

using Siemens.Automation.Archiving.Internal;

namespace Siemens.Automation.FileIO.Private.Cache {
    internal sealed class CachedFileInfo {
        #region Fields
        readonly String m_PackageFile; // Full path to cached ZIP-file
        readonly String m_RelativePath; // Relative path in ZIP-file
        readonly ZipArchivedFileInfo m_Position; // Position in archive
        #endregion

        #region Constructors
        /// <summary>
        /// Leaves Position at its default value. Use the three-argument constructor when the
        /// archive position is already known.
        /// </summary>
        internal CachedFileInfo(String packageFile, String relativePath) {
            // An empty string is rejected here too, with the same ArgumentNullException as null.
            if (String.IsNullOrEmpty(relativePath))
                throw new ArgumentNullException("relativePath");

            m_PackageFile = packageFile;
            m_RelativePath = relativePath;
        }

        internal CachedFileInfo(String packageFile, String relativePath, ZipArchivedFileInfo p) {
            if (String.IsNullOrEmpty(relativePath))
                throw new ArgumentNullException("relativePath");

            m_PackageFile = packageFile;
            m_RelativePath = relativePath;
            m_Position = p;
        }
        #endregion

        #region Properties
        internal String PackageFile {
            get { return m_PackageFile; }
        }

        internal String RelativePath {
            get { return m_RelativePath; }
        }

        public ZipArchivedFileInfo Position {
            get { return m_Position; }
        }

        /// <summary>
        /// Returns the last path segment; for example, a relative path of meta\Global\a.xml gives
        /// a.xml.
        /// </summary>
        public String FileName {
            get { return Path.GetFileName(m_RelativePath); }
        }
        #endregion

        public override string ToString() {
            return String.Format("CachedFileInfo(Package={0},RelativePath={1})", this.m_PackageFile, this.m_RelativePath);
        }
    }
}

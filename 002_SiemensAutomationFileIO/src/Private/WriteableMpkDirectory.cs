/*
 * Exposes one meta package that is being written as a write-only directory. Only CreateFile and
 * the internal AddFile do work: CreateFile returns a WriteableMpkFile bound to this object, and
 * AddFile stores a named stream in the package. Every read member throws
 * InvalidOperationException, as do creating or deleting directories and deleting files, so the
 * package under construction only grows. The object owns the package and disposes it once; after
 * that both working members throw ObjectDisposedException.
 */
namespace Siemens.Automation.FileIO.Private
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using Siemens.Automation.FileIO.Private.Access;

    internal sealed class WriteableMpkDirectory : IWriteableDirectory, IInternalDirectory
    {
        private bool m_Disposed;

        /// <summary>
        /// Owned here; set to null on dispose so no later call can reach the closed package.
        /// </summary>
        private IMetaPackageAccess m_MetaPackage;

        internal WriteableMpkDirectory(IMetaPackageAccess metaPackage)
        {
            m_MetaPackage = metaPackage;
        }

        void IDisposable.Dispose()
        {
            if (!m_Disposed)
            {
                // The package is disposed here, so all files must be added before this directory
                // is disposed.
                m_MetaPackage.Dispose();
                m_MetaPackage = null;
                m_Disposed = true;
            }
        }

        #region IDirectory Members

        string IDirectory.Name
        {
            get
            {
                throw new NotImplementedException();
            }
        }

        string IDirectory.DiagnosticsPath
        {
            get
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Every read-side member throws: the package cannot be queried while it is being written.
        /// </summary>
        bool IDirectory.DirectoryExists(string directoryName)
        {
            throw new InvalidOperationException("It is not allowed to access a readable method during the Write of an MetaPackage.");
        }

        bool IDirectory.FileExists(string fileName)
        {
            throw new InvalidOperationException("It is not allowed to access a readable method during the Write of an MetaPackage.");
        }

        IFile IDirectory.GetFile(string fileName)
        {
            throw new InvalidOperationException("It is not allowed to access a readable method during the Write of an MetaPackage.");
        }

        IEnumerable<IFile> IDirectory.GetFiles()
        {
            throw new InvalidOperationException("It is not allowed to access a readable method during the Write of an MetaPackage.");
        }

        IEnumerable<IFile> IDirectory.GetFiles(string pattern)
        {
            throw new InvalidOperationException("It is not allowed to access a readable method during the Write of an MetaPackage.");
        }

        IEnumerable<IDirectory> IDirectory.GetDirectories()
        {
            throw new InvalidOperationException("It is not allowed to access a readable method during the Write of an MetaPackage.");
        }

        IDirectory IDirectory.GetDirectory(string directoryName)
        {
            throw new InvalidOperationException("It is not allowed to access a readable method during the Write of an MetaPackage.");
        }

        DirectoryIntegrity IDirectory.CheckIntegrity()
        {
            throw new InvalidOperationException("It is not allowed to access a readable method during the Write of an MetaPackage.");
        }

        #endregion

        #region IWriteableDirectory Members

        /// <summary>
        /// Only file creation is allowed in a package under construction; directory changes and
        /// deletions throw.
        /// </summary>
        IWriteableDirectory IWriteableDirectory.CreateDirectory(string directoryName)
        {
            throw new InvalidOperationException("It is not allowed to create a directory within a MetaPackage.");
        }

        void IWriteableDirectory.DeleteDirectory(string directoryName)
        {
            throw new InvalidOperationException("It is not allowed to delete a directory within a MetaPackage.");
        }

        IWriteableFile IWriteableDirectory.CreateFile(string fileName)
        {
            CheckDisposed();
            // No name check happens here; the file keeps this directory as its IInternalDirectory,
            // and its OpenWrite passes that on to a WriteableMetaPackageStream over a
            // MemoryStream.
            return new WriteableMpkFile(this, fileName);
        }

        void IWriteableDirectory.DeleteFile(string fileName)
        {
            throw new InvalidOperationException("It is not allowed to delete a file within a MetaPackage.");
        }

        void IInternalDirectory.AddFile(string fileName, Stream stream)
        {
            CheckDisposed();
            // Takes the complete content for one name in a single call, which is how the in-memory
            // stream from WriteableMpkFile.OpenWrite can reach the package.
            m_MetaPackage.Add(fileName, stream);
        }

        private void CheckDisposed()
        {
            // Guards CreateFile and AddFile once Dispose has run.
            if (m_Disposed)
            {
                throw new ObjectDisposedException("The PlatformStream is already disposed");
            }
        }

        #endregion
    }
}

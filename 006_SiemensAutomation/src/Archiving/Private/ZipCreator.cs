/*
 * Writes a zip archive. Public directory calls on the archive first check for disposal, then go to
 * the root directory that Scan creates as a WriteableDirectory over this object. The internal
 * CreateFile overload is where a ZipWriteableFile is actually produced for a split path; it
 * carries the archive's compression option. The two Close overrides map closing the current entry
 * and the whole archive onto the native zip functions, and the base class calls them.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Permissions;

namespace Siemens.Automation.Archiving.Private
{
    internal sealed class ZipCreator : ZipArchiveBase, IWriteableDirectoryInternal
    {
        /// <summary>
        /// The compression option is stored before ScanOnce, so anything the scan reaches through
        /// this object already sees it.
        /// </summary>
        private ZipCreator(ZipArchiveData archiveData, CompressionOption compressionOption) : base(archiveData)
        {
            m_CompressionOption = compressionOption;
            ScanOnce();
        }

        public ZipCreator(ArchiveInfo archiveInfo, ZipWriteableArchiveData archiveData)
            : this(new ZipArchiveData(archiveInfo, archiveData), archiveInfo.CompressionOption)
        {
        }

        #region IWriteableDirectory

        IWriteableFile IWriteableDirectory.CreateFile(string name)
        {
            ThrowIfDisposed();
            return RootDirectory.CreateFile(name);
        }

        IWriteableFile IWriteableDirectory.CreateFile(string name, DateTime lastModifiedTime)
        {
            ThrowIfDisposed();
            return RootDirectory.CreateFile(name, lastModifiedTime);
        }

        IWriteableDirectory IWriteableDirectory.CreateDirectory(string name)
        {
            ThrowIfDisposed();
            return RootDirectory.CreateDirectory(name);
        }

        IWriteableDirectory IWriteableDirectory.CreateDirectory(string name, DateTime lastModifiedTime)
        {
            ThrowIfDisposed();
            return RootDirectory.CreateDirectory(name, lastModifiedTime);
        }

        void IWriteableDirectory.DeleteDirectory(string directoryName)
        {
            ThrowIfDisposed();
            RootDirectory.DeleteDirectory(directoryName);
        }

        void IWriteableDirectory.DeleteFile(string fileName)
        {
            ThrowIfDisposed();
            RootDirectory.DeleteFile(fileName);
        }

        #endregion

        #region .NET writeable archive internal methods

        IWriteableFile IWriteableDirectoryInternal.CreateFile(string[] path, DateTime lastModifiedTime)
        {
            ThrowIfDisposed();
            // Every new file gets the archive-wide compression option. The file constructor also
            // closes whatever entry is currently open.
            return new ZipWriteableFile(this, path, m_CompressionOption, lastModifiedTime);
        }

        #endregion

        #region Internal archiving methods
        /// <summary>
        /// Creates a directory structure from the files that already exist in the archive.
        /// </summary>
        /// <returns>A directory for the existing files in the archive.</returns>
        protected override IDirectory Scan()
        {
            // Each scan returns a new WriteableDirectory over this archive. ThrowIfDisposed stops
            // the scan on a disposed instance.
            ThrowIfDisposed();
            return new WriteableDirectory(this);
        }

        protected override int CloseFileInZip()
        {
            return NativeMethods.ZipCloseFileInZip(ArchiveHandle);
        }

        protected override int CloseZip()
        {
            // Passes null as the archive comment, so no global comment is written.
            return NativeMethods.ZipClose(ArchiveHandle, null);
        }

        #endregion

        /// <summary>
        /// Casts the base root to the writeable view; it throws InvalidCastException if the root
        /// does not implement IWriteableDirectory.
        /// </summary>
        private IWriteableDirectory RootDirectory
        {
            get { return (IWriteableDirectory) base.RootDirectory; }
        }

#pragma warning disable BCL0015 // Please use 'System.Runtime.InteropServices.NativeLibrary.Load' instead of 'System.Runtime.InteropServices.DllImportAttribute'.
        private static class NativeMethods
        {
            /// <summary>
            /// Entry points in the native library named by ZlibDllWrapper.AssemblyName, called with
            /// the Cdecl convention.
            /// </summary>
            [DllImport(ZlibDllWrapper.AssemblyName, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, EntryPoint="zipCloseFileInZip")]
            internal static extern int ZipCloseFileInZip(IntPtr handle);

            [DllImport(ZlibDllWrapper.AssemblyName, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, EntryPoint="zipClose")]
            internal static extern int ZipClose(IntPtr handle, byte[] comment);
        }
#pragma warning restore BCL0015 // Please use 'System.Runtime.InteropServices.NativeLibrary.Load' instead of 'System.Runtime.InteropServices.DllImportAttribute'.
        
        private readonly CompressionOption m_CompressionOption;
    }
}

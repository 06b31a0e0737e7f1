/*
 * One file entry inside a zip that is being read. Each instance remembers the entry's position in
 * the zip directory. That position is either read from the native cursor at construction or copied
 * from a cached ZipArchivedFileInfo. OpenRead uses it to seek the shared archive handle back to
 * the entry, open it with the archive password and return a decompressing stream. The archive has
 * a single current entry, so construction, opening and disposal all close whatever entry is open.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Runtime.InteropServices;
using Siemens.Automation.Archiving.Internal;

namespace Siemens.Automation.Archiving.Private
{
    internal sealed class ZipReadableFile : ZipFileBase
    {
#pragma warning disable BCL0015 // Please use 'System.Runtime.InteropServices.NativeLibrary.Load' instead of 'System.Runtime.InteropServices.DllImportAttribute'.
        private static class NativeMethods
        {
            [DllImport(ZlibDllWrapper.AssemblyName, CallingConvention = CallingConvention.Cdecl, ExactSpelling=true, BestFitMapping=false, ThrowOnUnmappableChar=true, EntryPoint="unzOpenCurrentFilePassword")]
            internal static extern int UnzOpenCurrentFile(IntPtr handle, [MarshalAs(UnmanagedType.LPStr), In] string password);

            [DllImport(ZlibDllWrapper.AssemblyName, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, EntryPoint = "unzGoToFilePos64")]
            internal static extern int UnzGoToFilePos(IntPtr handle, ref UnzipFilePos filePos);

            [DllImport(ZlibDllWrapper.AssemblyName, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, EntryPoint = "unzGetFilePos64")]
            internal static extern int UnzGetFilePos(IntPtr handle, ref UnzipFilePos filePos);
        }
#pragma warning restore BCL0015 // Please use 'System.Runtime.InteropServices.NativeLibrary.Load' instead of 'System.Runtime.InteropServices.DllImportAttribute'.

        /// <summary>
        /// Mirror of the native file position, holding the directory offset and the entry number.
        /// The field order must match the native layout, because the struct is passed by ref.
        /// </summary>
        internal struct UnzipFilePos
        {
            public uint PosInZipDirectory;
            public uint NumOfFile;
        }

        private readonly IPathProviderInternal m_ParentDirectory; ///< Parent directory
        private readonly long m_Size; ///< Uncompressed file size
        private UnzipFilePos m_Pos;  ///< Position in zip file

        private ZipReadableFile(string name, long size, DateTime lastModifiedDate, ZipExtractor archive, ZipReadableDirectory parentDirectory)
            : base(archive, name, lastModifiedDate)
        {
            m_ParentDirectory = parentDirectory;
            m_Pos = new UnzipFilePos();
            m_Size = size;
            // Closing here keeps the archive from having two entries open at once.
            archive.CloseCurrentFile();
        }

        internal ZipReadableFile(ZipExtractor archive, ZipReadableDirectory parentDirectory, string name, long size, DateTime lastModifiedDate)
            : this(name, size, lastModifiedDate, archive, parentDirectory)
        {
            // Captures the position of the entry the native cursor currently points at. This
            // constructor is therefore only correct while the scan is on this entry.
            if (NativeMethods.UnzGetFilePos(Archive.ArchiveHandle, ref m_Pos) < 0)
            {
                throw new InvalidOperationException("Could not read the file's start position.");
            }
        }

        internal ZipReadableFile(ZipExtractor archive, ZipReadableDirectory parentDirectory, ZipArchivedFileInfo fileInfo)
            : this(fileInfo.Name, fileInfo.Size, fileInfo.Timestamp, archive, parentDirectory)
        {
            // The long values from the cached record are cast to uint to fit the native struct.
            m_Pos.PosInZipDirectory = (uint)fileInfo.Position;
            m_Pos.NumOfFile = (uint)fileInfo.Index;
        }

        public ZipArchivedFileInfo FileInfo
        {
            get { return new ZipArchivedFileInfo(Name, m_Size, Timestamp, m_Pos.PosInZipDirectory, m_Pos.NumOfFile); }
        }

        /// <summary>
        /// Disposing calls the archive's CloseCurrentFile rather than releasing any state held by
        /// this file.
        /// </summary>
        public override void Dispose()
        {
            Archive.CloseCurrentFile();
        }

        public override long Size
        {
            get { return m_Size; }
        }

        public override Stream OpenRead()
        {
            IntPtr archiveHandle = Archive.ArchiveHandle;

            //we cannot do goto_file and open_file while other file is opended, so close it
            Archive.CloseCurrentFile();

            if (NativeMethods.UnzGoToFilePos(archiveHandle, ref m_Pos) < 0)
            {
                throw new InvalidOperationException("Could not locate the file in the archive.");
            }

            // The file is registered as the archive's current file before the result is checked,
            // so even a failed open leaves it registered.
            var result = NativeMethods.UnzOpenCurrentFile(archiveHandle, Archive.GetPasswordString());
            ((ZipExtractor)Archive).SetCurrentFile(this);

            if (result < 0)
            {
                throw new IOException("Unable to open a zip file's stream.");
            }
            return CreateStream(handle => new ZipReadableStream(handle)); 
        }

        public override string GetInternalPath()
        {
            // Appends the name directly to the parent's path without adding a separator.
            return m_ParentDirectory.GetInternalPath() + Name;
        }
    }
}

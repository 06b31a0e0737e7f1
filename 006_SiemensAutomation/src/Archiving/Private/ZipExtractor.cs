/*
 * Reads a zip archive through the native unzip functions. Scan walks the archive entry by entry
 * from the first file and decodes each entry's UTF-8 name, size and DOS timestamp. It feeds them
 * into a ZipReadableDirectory tree that becomes the archive root. GetFileInfos forces that scan
 * once and flattens the files into a name-keyed map of ZipArchivedFileInfo, and GetFile turns such
 * a record back into a ZipReadableFile without rescanning. The native cursor is shared archive
 * state, so any open entry is closed before scanning.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Runtime.InteropServices;
using System.Text;
using Siemens.Automation.Archiving.Internal;


namespace Siemens.Automation.Archiving.Private
{
    internal sealed class ZipExtractor : ZipArchiveBase, IZipExtractor
    {
        [SuppressMessage("Siemens.Usage", "USA1026:DoNotCatchArgumentExceptions", Justification = "In case of invalid DateTime archive should proceed with min value.")]
        protected override IDirectory Scan()
        {
            // Scanning moves the native cursor, so an entry opened for reading must be closed
            // first.
            CloseCurrentFile();

            // goto first file in zip
            int result = NativeMethods.UnzGoToFirstFile(ArchiveHandle);
            // Hint: Due to the internal zip implementation the top level directory "\" of an archive is ignored.
            ZipReadableDirectory root = new ZipReadableDirectory();
            try
            {
                do
                {
                    // This check runs at the top of each pass, so a failing first-file or
                    // next-file call stops the loop with an exception.
                    if (result < 0)
                    {
                        throw new InvalidOperationException("Could not locate the next zip entry.");
                    }

                    // read zip entry name
                    byte[] fileNameArray = new byte[512];
                    // The name buffer holds 512 bytes; when SizeFilename is larger, the name is
                    // read again into a buffer of that size.
                    ZlibDllWrapper.UnzipFileInfo unzipFileInfo;
                    // The extra-field and comment buffers are passed as null pointers with size 0,
                    // so only the name is read.
                    result = NativeMethods.UnzGetCurrentFileInfo(ArchiveHandle, out unzipFileInfo, fileNameArray, 512, IntPtr.Zero, 0, IntPtr.Zero, 0);
                    if (result >= 0 && (int)unzipFileInfo.SizeFilename > fileNameArray.Length)
                    {
                        fileNameArray = new byte[(int)unzipFileInfo.SizeFilename];
                        result = NativeMethods.UnzGetCurrentFileInfo(ArchiveHandle, out unzipFileInfo, fileNameArray, (uint)fileNameArray.Length, IntPtr.Zero, 0, IntPtr.Zero, 0);
                    }
                    if (result < 0)
                    {
                        throw new InvalidOperationException("Could not read the name of the current zip entry.");
                    }

                    // Only SizeFilename bytes are decoded, because the buffer can be longer than
                    // the name. Names are always decoded as UTF-8.
                    string fullPath = Encoding.UTF8.GetString(fileNameArray, 0, (int)unzipFileInfo.SizeFilename);
                    // on some archives, a dummy file with empty name
                    if (fullPath.Length > 0)
                    {
                        //split path
                        string[] pathParts = fullPath.Split(ZlibDllWrapper.PathSeparators);

                        //take file size and convert casing to .NET
                        long fileSize = Convert.ToInt64(unzipFileInfo.UncompressedSize);

                        /* convert the DOS time format to a System DateTime struct. Sometimes the datetime saved
                         * in zip file is broken. So we set a fallback value to a minimum time (will later saved as null). */
                        DateTime zipTime;
                        try
                        {
                            // An out-of-range DOS date falls back to DateTime.MinValue instead of
                            // aborting the scan of the whole archive.
                            zipTime = DateTimeConversion.ToDateTime(unzipFileInfo.DosDate);
                        }
                        catch (ArgumentOutOfRangeException)
                        {
                            zipTime = DateTime.MinValue;
                        }

                        //build directory structure
                        root.BuildUp(this, pathParts, zipTime, fileSize);
                    }

                    // go to next file in zip
                    result = NativeMethods.UnzGoToNextFile(ArchiveHandle);
                }
                while (result != (int)ZlibDllReturnValue.EndOfList);
            }
            catch
            {
                ((IDisposable)root).Dispose();
                throw;
            }
            return root;
        }

#pragma warning disable BCL0015 // Please use 'System.Runtime.InteropServices.NativeLibrary.Load' instead of 'System.Runtime.InteropServices.DllImportAttribute'.
        private static class NativeMethods
        {
            [DllImport(ZlibDllWrapper.AssemblyName, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, EntryPoint="unzCloseCurrentFile")]
            internal static extern int UnzCloseCurrentFile(IntPtr handle);

            [DllImport(ZlibDllWrapper.AssemblyName, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, EntryPoint="unzClose")]
            internal static extern int UnzClose(IntPtr handle);

            [DllImport(ZlibDllWrapper.AssemblyName, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, EntryPoint="unzGoToFirstFile")]
            internal static extern int UnzGoToFirstFile(IntPtr handle);

            [DllImport(ZlibDllWrapper.AssemblyName, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, EntryPoint="unzGoToNextFile")]
            internal static extern int UnzGoToNextFile(IntPtr handle);

            /// <summary>
            /// This maps to the 64-bit variant, which is why the sizes arrive as ulong in
            /// UnzipFileInfo.
            /// </summary>
            [DllImport(ZlibDllWrapper.AssemblyName, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, EntryPoint="unzGetCurrentFileInfo64")]
            internal static extern int UnzGetCurrentFileInfo(IntPtr handle, out ZlibDllWrapper.UnzipFileInfo fileInfo, byte[] fileNameArray, uint fileNameBufferSize, IntPtr extraField, uint extraFieldBufferSize, IntPtr comment, uint commentBufferSize);
        }
#pragma warning restore BCL0015 // Please use 'System.Runtime.InteropServices.NativeLibrary.Load' instead of 'System.Runtime.InteropServices.DllImportAttribute'.

        protected override int CloseFileInZip()
        {
            return NativeMethods.UnzCloseCurrentFile(ArchiveHandle);
        }

        protected override int CloseZip()
        {
            // If a corrupt archive makes the native close raise ApplicationException, the
            // exception is swallowed and 0 is returned, so closing still completes.
            try
            {
                return NativeMethods.UnzClose(ArchiveHandle);
            }
            // in case of corrupted zip file, we ignore the exception
            catch (ApplicationException)
            {
                return 0;
            }
        }


        public ZipExtractor(ArchiveInfo archiveInfo)
            : base(new ZipArchiveData(archiveInfo, new ZipReadableArchiveData()))
        {
        }

        public IFile GetFile(ZipArchivedFileInfo fileInfo)
        {
            ThrowIfDisposed();
            // Builds the file from the cached position and index, with no parent directory and no
            // native lookup.
            return new ZipReadableFile(this, null, fileInfo);
        }

        public IDictionary<string, ZipArchivedFileInfo> GetFileInfos()
        {
            ScanOnce();

            // The map is keyed by file name only, not by path. Entries with the same name in
            // different directories overwrite each other, and the last one enumerated wins.
            Dictionary<string, ZipArchivedFileInfo> result = new Dictionary<string, ZipArchivedFileInfo>();
            foreach (ZipReadableFile f in GetFiles())
            {
                result[f.Name] = f.FileInfo;
            }
            return result;
        }
    }
}

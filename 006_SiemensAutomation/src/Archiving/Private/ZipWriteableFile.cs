/*
 * One file being added to a zip archive. The constructor joins the path parts into the entry name
 * and prepares the entry's DOS and broken-down timestamps. OpenWrite maps the compression option
 * to a method and level, opens a new native entry named by GetInternalPath and returns a writing
 * stream. Size and reading are not available until the archive is finished and reopened.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;


namespace Siemens.Automation.Archiving.Private
{
    [SuppressMessage("Siemens.Design", "DES1014", Justification = "Since this code file is used by both Archiving and CompatibilityCheck, it has to be non-static to stay reusable.")]
    internal sealed class ZipWriteableFile : ZipFileBase, IWriteableFile
    {
#pragma warning disable BCL0015 // Please use 'System.Runtime.InteropServices.NativeLibrary.Load' instead of 'System.Runtime.InteropServices.DllImportAttribute'.
        private static class NativeMethods
        {
            [DllImport(ZlibDllWrapper.AssemblyName, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true,
                BestFitMapping = false, ThrowOnUnmappableChar = true, EntryPoint = "zipOpenNewFileInZip4_64")]
            internal static extern int ZipOpenNewFileInZipInternal(IntPtr handle, IntPtr entryName, ref ZlibDllWrapper.ZipFileEntryInfo entryInfoPtr, byte[] extraField, uint extraFieldLength, byte[] extraFieldGlobal, uint extraFieldGlobalLength, byte[] comment, int method, int level, int raw, int windowBits, int memLevel, int strategy, [MarshalAs(UnmanagedType.LPStr), In] string password, uint crc, uint versionMadeBy, uint flagBase, int zip64);
        }
#pragma warning restore BCL0015 // Please use 'System.Runtime.InteropServices.NativeLibrary.Load' instead of 'System.Runtime.InteropServices.DllImportAttribute'.

        private const string s_PathSeparatorString = "\\";

        /// <summary>
        /// Encodes the name as UTF-8, appends a zero byte and copies it to unmanaged memory that is
        /// freed after the call. For example, "a.txt" gives 5 bytes plus the terminator, 6 in all.
        /// </summary>
        private static int ZipOpenNewFileInZip(IntPtr handle, string entryName, ref ZlibDllWrapper.ZipFileEntryInfo entryInfoPtr, int method, int level, string password)
        {
            byte[] zeroTerminatedAnsi = Encoding.UTF8.GetBytes(entryName);
            int length = zeroTerminatedAnsi.Length + 1;
            Array.Resize(ref zeroTerminatedAnsi, length);
            zeroTerminatedAnsi[(length - 1)] = 0;
            IntPtr memory = Marshal.AllocHGlobal(length);
            try
            {
                Marshal.Copy(zeroTerminatedAnsi, 0, memory, length);
                // The extra fields and comment are passed empty. The fixed values after level fill
                // raw, windowBits, memLevel and strategy; those after the password fill crc,
                // versionMadeBy, flagBase and zip64, in signature order.
                return NativeMethods.ZipOpenNewFileInZipInternal(handle, memory, 
                    ref entryInfoPtr,
                    null, 0,
                    null, 0, 
                    null, 
                    method, level, 0,
                    -15, 8, 0,//zlib params
                    password, 
                    0u, 0x24, 0x800, 1);
            }
            finally
            {
                Marshal.FreeHGlobal(memory);
            }
        }

        private readonly string m_Fullname; ///< full file pathname in zip
        private ZlibDllWrapper.ZipFileEntryInfo m_ZipEntryInfo; ///< zip file structure for writing
        private readonly CompressionOption m_CompressionOption; ///< compression option

        internal ZipWriteableFile(ZipArchiveBase archive, string[] path, CompressionOption compressionOption, DateTime lastModifiedTime)
            : base(archive, path[path.Length-1], lastModifiedTime)
        {
            // Closes any open entry first, because the archive keeps only one current entry.
            archive.CloseCurrentFile();

            // Joins with backslashes, so ["dir", "a.txt"] becomes "dir\a.txt". The last part is
            // the file name given to the base, and an empty array already throws
            // IndexOutOfRangeException there.
            m_Fullname = String.Join(ZipWriteableFile.s_PathSeparatorString, path);
            // TmzDate uses the implicit DateTime conversion, which stores the month zero-based.
            m_ZipEntryInfo = new ZlibDllWrapper.ZipFileEntryInfo
            {
                DosDate = ConvertToDosDate(Timestamp), 
                TmzDate = Timestamp
            };
            m_CompressionOption = compressionOption;
        }

        Stream IWriteableFile.OpenWrite()
        {
            int result, comparam;
            // NotCompressed passes method 0 and level 0. Fast, Maximum and SuperFast pass method 8
            // with levels 2, 9 and 1. Any other option gets method 8 with level -1.
            switch (m_CompressionOption)
            {
                case CompressionOption.NotCompressed: result = 0; comparam = 0; break;
                case CompressionOption.Fast: result = 8; comparam = 2; break;
                case CompressionOption.Maximum: result = 8; comparam = 9; break;
                case CompressionOption.SuperFast: result = 8; comparam = 1; break;
                default: result = 8; comparam = -1; break;
            }
            // result is reused: it carries the method into the call and then holds the native
            // return code.
            result = ZipOpenNewFileInZip(Archive.ArchiveHandle, GetInternalPath(), ref m_ZipEntryInfo, result, comparam, Archive.GetPasswordString());            
            if (result < 0)
            {
                throw new IOException("Unable to create a zip file stream.");
            }
            Archive.SetCurrentFile(this);
            return CreateStream(handle => new ZipWriteableStream(handle));
        }

        public override void Dispose()
        {
            InvalidateStream();
        }

        public override long Size
        {
            get
            {
                throw new NotSupportedException("Complete the archiving and reopen the archive for reading to enable retrieval of file size.");
            }
        }

        public override Stream OpenRead()
        {
            throw new NotSupportedException("Complete the archiving and reopen the archive for reading to enable file contents reading.");
        }

        /// <summary>
        /// Leading separators are trimmed, so the path "\dir\a.txt", built from a leading empty
        /// part, is stored as "dir\a.txt".
        /// </summary>
        public override string GetInternalPath()
        {
            return m_Fullname.TrimStart(ZlibDllWrapper.PathSeparators);
        }

        /// <summary>
        /// Packs the date into DOS bit fields: seconds halved in bits 0-4, minute from bit 5, hour
        /// from 11, day from 16, month from 21, and years since 1980 from 25. Halving drops odd
        /// seconds, so 59 s is stored as 29 and reads back as 58.
        /// </summary>
        internal static ulong ConvertToDosDate(DateTime date)
        {
            return (((ulong)date.Second) >> 1) | (((ulong)date.Minute) << 5) | (((ulong)date.Hour) << 11) | (((ulong)date.Day) << 16) | (((ulong)date.Month) << 21) | (((ulong)(date.Year - 1980)) << 25);
        }
    }
}

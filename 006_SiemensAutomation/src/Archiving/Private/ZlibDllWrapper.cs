/*
 * Managed copies of the native zip structures, plus the constants shared by the P/Invoke
 * declarations: the library file name and the two accepted path separators.
 */
using System;

namespace Siemens.Automation.Archiving.Private
{
    internal static class ZlibDllWrapper
    {
        #region structs

        // repeated on C# side, but only to avoid the unsafe keyword
        internal struct ZipDateTimeInfo
        {
            public uint Seconds;
            public uint Minutes;
            public uint Hours;
            public uint Day;
            public uint Month;
            public uint Year;

            /// <summary>
            /// Copies the DateTime fields one to one except Month, which becomes zero-based, so
            /// month 12 is stored as 11.
            /// </summary>
            public static implicit operator ZipDateTimeInfo(DateTime date)
            {
                return new ZipDateTimeInfo
                {
                    Seconds = (uint)date.Second,
                    Minutes = (uint)date.Minute,
                    Hours = (uint)date.Hour,
                    Day = (uint)date.Day,
                    Month = (uint)date.Month - 1,
                    Year = (uint)date.Year
                };
            }
        }
        /// <summary>
        /// Filled by unzGetCurrentFileInfo64. Field order and widths must match the native struct,
        /// because it is marshalled by layout.
        /// </summary>
        internal struct UnzipFileInfo
        {
            public uint Version;
            public uint VersionNeeded;
            public uint Flag;
            public uint CompressionMethod;
            public uint DosDate;
            public uint Crc;
            public ulong CompressedSize;
            public ulong UncompressedSize;
            public uint SizeFilename;
            public uint SizeFileExtra;
            public uint SizeFileComment;
            public uint DiskNumStart;
            public uint InternalFileAttribute;
            public uint ExternalFileAttribute;
            public ZipDateTimeInfo TmzDate;
        }

        /// <summary>
        /// Passed by ref when a new entry is opened. It carries both the broken-down and the packed
        /// DOS timestamp.
        /// </summary>
        internal struct ZipFileEntryInfo
        {
            public ZipDateTimeInfo TmzDate;
            public ulong DosDate;
            public ulong InternalFileAttribute;
            public ulong ExternalFileAttribute;
        }

        #endregion

        internal const string AssemblyName = "zlib128-tia.dll";
        /// <summary>
        /// Backslash and slash are both treated as separators, both when splitting scanned names
        /// and when trimming written ones.
        /// </summary>
        internal static char[] PathSeparators = new[] { '\\', '/' };
    }
}

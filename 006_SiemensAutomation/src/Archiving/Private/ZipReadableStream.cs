/*
 * Read-only stream over the zip entry currently opened on the native handle. Read passes each
 * request to unzReadCurrentFile through a scratch buffer and copies the bytes out. It turns
 * negative native codes into IOException or InvalidDataException. One scratch buffer is shared by
 * all instances and handed out atomically, so concurrent reads never use the same array.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;


namespace Siemens.Automation.Archiving.Private
{
    internal sealed class ZipReadableStream : ZipStreamBase
    {
#pragma warning disable BCL0015 // Please use 'System.Runtime.InteropServices.NativeLibrary.Load' instead of 'System.Runtime.InteropServices.DllImportAttribute'.
        private static class NativeMethods
        {
            [DllImport(ZlibDllWrapper.AssemblyName, EntryPoint = "unzReadCurrentFile", CallingConvention = CallingConvention.Cdecl, ExactSpelling = true)]
            internal static extern int UnzReadCurrentFile(IntPtr handle, byte[] buffer, uint count);
        }
#pragma warning restore BCL0015 // Please use 'System.Runtime.InteropServices.NativeLibrary.Load' instead of 'System.Runtime.InteropServices.DllImportAttribute'.
        /// <summary>
        /// Holds at most one idle buffer. It is null while a read has the buffer rented, or before
        /// the first read.
        /// </summary>
        private static byte[] s_SharedBuffer = null;
        internal ZipReadableStream(IntPtr zipHandle)
            : base(zipHandle)
        {
        }

        public override bool CanRead
        {
            get { return !IsInvalid; }
        }

        public override bool CanWrite
        {
            get { return false; }
        }

        public override Int32 Read(Byte[] array, Int32 offset, Int32 count)
        {
            CheckOperationArguments(array, offset, count);
            // A zero-length read returns at once without touching the native handle.
            if (count == 0)
                return 0;

            var buffer = RentBuffer(count);
            try
            {
                // The native result is a byte count, 0 at the end of the entry, or a negative
                // error code.
                var bytesRead = NativeMethods.UnzReadCurrentFile(ObjectHandle, buffer, (uint)count);
                if (bytesRead > 0)
                {
                    Array.Copy(buffer, 0, array, offset, bytesRead);
                }

                if (bytesRead >= 0)
                {
                    return bytesRead;
                }

                switch (bytesRead)
                {
                    case (int)ZlibDllReturnValue.Errno: throw new IOException("Unspecified IO error while reading.");
                    case (int)ZlibDllReturnValue.StreamError: throw new IOException("Stream error while decompressing.");
                    case (int)ZlibDllReturnValue.DataError: throw new InvalidDataException("Data error while decompressing.");
                    case (int)ZlibDllReturnValue.MemError: throw new IOException("Memory error while decompressing.");
                    // VersionError falls through and is reported as a buffer error.
                    case (int)ZlibDllReturnValue.VersionError:
                    case (int)ZlibDllReturnValue.BufError: throw new IOException("Buffer error while decompressing.");
                    case (int)ZlibDllReturnValue.EndOfList: throw new InvalidDataException("Unexpected end of file list.");
                    case (int)ZlibDllReturnValue.ParamError: throw new InvalidDataException("Missing data or invalid data format.");
                    case (int)ZlibDllReturnValue.BadZipFile: throw new InvalidDataException("Invalid zip file format.");
                    case (int)ZlibDllReturnValue.InternalError: throw new IOException("Internal error while reading.");
                    case (int)ZlibDllReturnValue.CrcError: throw new InvalidDataException("Invalid check sum while reading.");
                    default: throw new IOException("Unspecified error while reading.");
                }
            }
            finally
            {
                // The buffer is returned in finally, so it is available again even after an
                // exception.
                ReturnBuffer(buffer);
            }
        }

        private static byte[] RentBuffer(int minimumSize)
        {
            // Takes the shared buffer and leaves null in its place, so a concurrent caller cannot
            // get the same array. If the buffer is missing or too small, a new array of the
            // requested size is allocated and the old one is dropped; for example, a 4096-byte
            // buffer held for an 8192-byte read.
            var buffer = Interlocked.Exchange(ref s_SharedBuffer, null);
            return (buffer?.Length >= minimumSize) ? buffer : new byte[minimumSize];
        }

        private static void ReturnBuffer(byte[] buffer)
        {
            // Overwrites whatever is stored, so when two reads return buffers, the last one
            // returned is kept for the next read.
            Interlocked.Exchange(ref s_SharedBuffer, buffer);
        }

        public override void Write(Byte[] array, Int32 offset, Int32 count)
        {
            throw new IOException("The method Write() cannot be called on a read only stream.");
        }
    }
}

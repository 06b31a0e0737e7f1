using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Runtime.InteropServices;

namespace Siemens.Automation.Archiving.Private
{
    /// <summary>
    /// Reading side of the archive data: accepts only readable streams and opens the archive
    /// through minizip's unzip API with custom file callbacks.
    /// </summary>
    internal class ZipReadableArchiveData : StreamHelper
    {
#pragma warning disable BCL0015 // Please use 'System.Runtime.InteropServices.NativeLibrary.Load' instead of 'System.Runtime.InteropServices.DllImportAttribute'.
        private static class NativeMethods
        {
            /// <summary>
            /// Open a Zip file.
            /// </summary>
            /// <param name="fileName">The file name.</param>
            /// <param name="fileFunctions">Pointer to file functions.</param>
            /// <returns>If the zip file cannot be opened, the return value is zero and get the error code with zipGetLastError. 
            /// Otherwise the return value is a handle to the zip file.</returns>
            [DllImport(ZlibDllWrapper.AssemblyName, ExactSpelling = true, BestFitMapping = false,
                ThrowOnUnmappableChar = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "unzOpen2_64")]
            internal static extern IntPtr UnzOpen([MarshalAs(UnmanagedType.LPStr), In] string fileName, ref ZlibFileFunc fileFunctions);

        }
#pragma warning restore BCL0015 // Please use 'System.Runtime.InteropServices.NativeLibrary.Load' instead of 'System.Runtime.InteropServices.DllImportAttribute'.

        public override void CheckStreamAccess(Stream stream)
        {
            // Minizip reads through these callbacks, so a non-readable stream would fail only
            // later inside native code; rejecting it here gives a clear managed error.
            if (!stream.CanRead)
            {
                throw new IOException("The stream does not support reading.");
            }
        }

        public override IntPtr OpenStream(ArchiveInfo archiveInfo, string filename, out StreamFunctions streamFunctions)
        {
            // The callback table is built first because the native open call needs it to reach the
            // stream.
            streamFunctions = GetStream(archiveInfo);
            ZlibFileFunc zlibFileFunctions = streamFunctions.Instance;
            // Returns zero when the archive cannot be opened; the caller owns the returned handle.
            return NativeMethods.UnzOpen(filename, ref zlibFileFunctions);
        }

        public override Stream CreateStream(string fullPath)
        {
            // Checked up front so a missing archive gives FileNotFoundException instead of a
            // native open failure.
            if (!File.Exists(fullPath))
            {
                throw new FileNotFoundException("Could not find the file specified.");
            }
            return File.OpenRead(fullPath);
        }

        public override string ActionName
        {
            get { return "open"; }
        }
    }
}

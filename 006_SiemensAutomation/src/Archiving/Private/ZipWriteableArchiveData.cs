/*
 * StreamHelper strategy for writable zip archives. It requires a writable stream, obtains
 * StreamFunctions for the archive info through GetStream, and opens the native zip with
 * zipOpen2_64, passing in the callback table. The subclass supplies the append mode and decides
 * whether the target file must or must not already exist.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace Siemens.Automation.Archiving.Private
{
  abstract class ZipWriteableArchiveData : StreamHelper
  {
    protected abstract int Append { get; }

    public override void CheckStreamAccess(Stream stream)
    {
      if( !stream.CanWrite )
      {
        throw new IOException( "The stream does not support writing." );
      }
    }

    public override IntPtr OpenStream(ArchiveInfo archiveInfo, string filename, out StreamFunctions streamFunctions)
    {
      streamFunctions = GetStream( archiveInfo );
      switch( archiveInfo.ArchiveFormat )
      {
        case ArchiveFormat.Zip:
          ZlibFileFunc fileFunc = streamFunctions.Instance;
          // The table is copied to a local and passed by reference, with no global comment. The
          // delegates inside stay reachable through streamFunctions, which the caller keeps. A
          // zero result is handled by ZipArchiveData.
          return NativeMethods.ZipOpen( filename, Append, (IntPtr) 0, ref fileFunc );
        default:
          throw new ArgumentOutOfRangeException( string.Format( "Unexpected archive format value {0}", ( archiveInfo.ArchiveFormat ) ) );
      }
    }

    /// <summary>
    /// Used in ZipArchiveData's error message; appending inherits this value too.
    /// </summary>
    public override string ActionName
    {
      get { return "create"; }
    }

    private static class NativeMethods
    {
      /// <summary>
      /// Cdecl, matching the calling convention of the callback delegates.
      /// </summary>
      [DllImport("zlib128-tia.dll", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "zipOpen2_64")]
      internal static extern IntPtr ZipOpen([MarshalAs(UnmanagedType.LPStr), In] string fileName, int append,
        IntPtr globalComment, ref ZlibFileFunc fileFunctions);
    }
  }
}

/*
 * Write-only stream over the entry currently open in a native zip archive. Each Write copies the
 * requested slice into a new buffer, passes it to zipWriteInFileInZip, and turns negative return
 * codes into exceptions. Read always throws, and CanWrite becomes false once the base marks the
 * stream invalid.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace Siemens.Automation.Archiving.Private
{
  sealed class ZipWriteableStream : ZipStreamBase
  {
    internal ZipWriteableStream( IntPtr zipHandle )
      : base( zipHandle )
    {
    }

    public override bool CanRead
    {
      get { return false; }
    }

    public override bool CanWrite
    {
      // Follows invalidation, so callers can check this before writing to an entry that has been
      // closed.
      get { return !IsInvalid; }
    }

    public override int Read(byte[] array, int offset, int count)
    {
      throw new IOException( "The method Read() cannot be called on a write only stream." );
    }

    public override void Write( byte[] array, int offset, int count )
    {
      CheckOperationArguments(array, offset, count);
      // A zero-byte write returns after validation without calling native code.
      if( count == 0 )
      {
        return;
      }
      // The native call takes a buffer starting at index 0, so the slice is copied: offset 4 and
      // count 6 copy array[4..9] into a 6-byte buffer.
      byte[] copyArray = new byte[ count ];
      Array.Copy( array, offset, copyArray, 0, count );
      int res = NativeMethods.ZipWriteInFileInZip( ObjectHandle, copyArray, (uint) count );
      // Zero or positive means the write succeeded.
      if (res > -1)
      {
        return;
      }

      // Each listed code maps to an IOException or InvalidDataException; any unlisted negative
      // value gives a generic IOException.
      switch (res)
      {
        case -1: throw new IOException("Unspecified IO error while writing.");
        case -2: throw new IOException("Stream error while compresing.");
        case -3: throw new InvalidDataException("Data error while compresing.");
        case -4: throw new IOException("Memory error while compresing.");
        case -5: throw new IOException("Buffer error while compresing.");
        case -6: throw new IOException("Buffer error while compresing.");

        case -102: throw new InvalidDataException("Missing data or invalid data format.");
        case -103: throw new InvalidDataException("Invalid zip file format.");
        case -104: throw new IOException("Internal error while writing.");

        default: throw new IOException("Unspecified error while writing.");
      }
    }

    private static class NativeMethods
    {
      [DllImport("zlib128-tia.dll", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "zipWriteInFileInZip")]
      internal static extern int ZipWriteInFileInZip(IntPtr handle, byte[] buffer, uint count);
    }
  }
}

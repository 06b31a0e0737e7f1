/*
 * Adapts a managed Stream to the callback table that the native zip library uses for file I/O. The
 * constructor fills a ZlibFileFunc with delegates bound to this instance's methods, and Instance
 * hands that table to the native open call. The native side then reads, writes, seeks and tells
 * through these callbacks on the one wrapped stream, ignoring the filename argument. StreamOpen
 * pins an object and returns its address as the native stream pointer, which Free releases after
 * the archive is closed.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;

namespace Siemens.Automation.Archiving.Private
{
  class StreamFunctions
  {
    /// <summary>
    /// Holds the delegates; while this instance stays referenced, the delegates whose pointers
    /// native code holds are not collected.
    /// </summary>
    private readonly ZlibFileFunc m_FileFunc;
    private readonly Stream m_Stream;
    /// <summary>
    /// Set by StreamOpen; it stays unallocated if the native side never opens, which Free checks.
    /// </summary>
    private GCHandle m_Handle;

    //sizes and ranges are from "zlib.h" manualy

    [UnmanagedFunctionPointer( CallingConvention.Cdecl )]
    internal delegate IntPtr OpenFileFunc( IntPtr opaque, [MarshalAs( UnmanagedType.LPStr )] string filename, int mode );

    [UnmanagedFunctionPointer( CallingConvention.Cdecl )]
    internal delegate int
      ReadFileFunc( IntPtr opaque, [MarshalAs( UnmanagedType.LPStr )] string filename, [Out,MarshalAs(UnmanagedType.LPArray,SizeParamIndex=3)] byte[] buffer, int size );

    [UnmanagedFunctionPointer( CallingConvention.Cdecl )]
    internal delegate int
      WriteFileFunc( IntPtr opaque, [MarshalAs( UnmanagedType.LPStr )] string filename, [MarshalAs(UnmanagedType.LPArray,SizeParamIndex=3)] byte[] buffer, int size );

    [UnmanagedFunctionPointer( CallingConvention.Cdecl )]
    internal delegate long TellFileFunc( IntPtr opaque, [In, MarshalAs( UnmanagedType.LPStr )] string filename );

    [UnmanagedFunctionPointer( CallingConvention.Cdecl )]
    internal delegate long
      SeekFileFunc( IntPtr opaque, [MarshalAs( UnmanagedType.LPStr )] string filename, long offset, int origin );

    [UnmanagedFunctionPointer( CallingConvention.Cdecl )]
    internal delegate int CloseFileFunc( IntPtr opaque, [MarshalAs( UnmanagedType.LPStr )] string filename );

    [UnmanagedFunctionPointer( CallingConvention.Cdecl )]
    internal delegate int TesterrorFileFunc( IntPtr opaque, [MarshalAs( UnmanagedType.LPStr )] string filename );

    /// <summary>
    /// The stream is neither opened nor closed here; its owner controls its lifetime.
    /// </summary>
    public StreamFunctions( Stream stream )
    {
      m_Stream = stream;
      // inicilaize FileFunctions with pointers to managed functions
      m_FileFunc = new ZlibFileFunc
                     {
                       Opaque = IntPtr.Zero,
                       OpenFile = StreamOpen,
                       ReadFile = StreamRead,
                       WriteFile = StreamWrite,
                       TellFile = StreamTell,
                       SeekFile = StreamSeek,
                       ErrorFile = StreamError,
                       CloseFile = StreamClose
                     };
    }

    /// <summary>
    /// The returned address becomes the stream pointer the native side passes back; the mode is
    /// ignored because the stream is already open.
    /// </summary>
    public IntPtr StreamOpen( IntPtr opaque, string filename, int mode )
    {
      // pin the pointer to the object so it is not collected
      // we use or recepticle "somewhat" incorrectly
      m_Handle = GCHandle.Alloc( filename, GCHandleType.Pinned );
      return m_Handle.AddrOfPinnedObject( );
    }

    public int
      StreamRead( IntPtr opaque, string filename, [Out, MarshalAs( UnmanagedType.LPArray, SizeParamIndex = 3 )] byte[] buffer, int size )
    {
      // Returns the number of bytes actually read, which is 0 at end of stream.
      return m_Stream.Read( buffer, 0, size );
    }

    public int StreamWrite( IntPtr opaque, string filename, [MarshalAs( UnmanagedType.LPArray, SizeParamIndex = 3 )] byte[] buffer, int size )
    {
      m_Stream.Write( buffer, 0, size );
      // Reports the full size as written, since Stream.Write either writes every byte or throws.
      return size;
    }

    public long StreamTell( IntPtr opaque, string filename )
    {
      return m_Stream.Position;
    }

    /// <summary>
    /// Returns 0 on success, -1 when the new position differs from the one requested or the origin
    /// is unknown, and -2 on IOException. The int origin is cast directly, so 0, 1 and 2 mean
    /// begin, current and end.
    /// </summary>
    public long StreamSeek( IntPtr opaque, string filename, long offset, int origin )
    {
      try
      {
        SeekOrigin so = (SeekOrigin) origin;
        switch( so )
        {
          case SeekOrigin.Begin:
            return m_Stream.Seek( offset, so ) == offset ? 0 : -1L;
          case SeekOrigin.Current:
            // The expected position is computed before seeking: position 100 with offset 20
            // expects 120.
            long fromBegin = m_Stream.Position + offset;
            return fromBegin == m_Stream.Seek( offset, so ) ? 0 : -1L;
          case SeekOrigin.End:
            // Subtracting the offset from the new position recovers the length: length 500 with
            // offset -22 gives 478, and 478 - (-22) = 500.
            long fromEnd = m_Stream.Seek( offset, so ) - offset;
            return fromEnd == m_Stream.Length ? 0 : -1;
          default:
            return -1L;
        }
      }
      catch( IOException )
      {
        return -2L;
      }
    }

    /// <summary>
    /// Nothing to close here; the stream belongs to its owner and the pinned handle is released by
    /// Free.
    /// </summary>
    public int StreamClose( IntPtr opaque, string filename )
    {
      return 0;
    }

    /// <summary>
    /// Always reports no error.
    /// </summary>
    public int StreamError( IntPtr opaque, string filename )
    {
      return 0;
    }

    public ZlibFileFunc Instance
    {
      get { return m_FileFunc; }
    }

    #region Dispose methods

    /// <summary>
    /// Checks IsAllocated, so a repeated call, or a call when StreamOpen never ran, does nothing.
    /// </summary>
    public virtual void Free( )
    {
      if( m_Handle.IsAllocated )
      {
        m_Handle.Free( );
      }
    }

    #endregion // Dispose methods
  }
}

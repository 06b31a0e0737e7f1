/*
 * Forward-only stream base over a native zip entry. Seeking, setting the length or position, and
 * reading Length all throw NotSupportedException. Once Invalidate is called, as ZipArchiveBase
 * does when it closes the entry, Position, Flush and CheckOperationArguments throw
 * InvalidOperationException. Subclasses implement Read or Write, call CheckOperationArguments
 * first, and pass ObjectHandle to the native calls.
 */
using System;
using System.IO;

namespace Siemens.Automation.Archiving.Private
{
  abstract class ZipStreamBase : Stream
  {
    /// <summary>
    /// Set to 0 and never advanced, so Position always reports 0.
    /// </summary>
    private readonly long m_Position;
    //reference to ZipHandle (not necessarily having same value)
    private readonly IntPtr m_ZipHandle;
    /// <summary>
    /// One-way flag; nothing resets it after Invalidate.
    /// </summary>
    private bool m_Invalid;

    protected ZipStreamBase( IntPtr zipHandle )
    {
      m_ZipHandle = zipHandle;
      m_Position = 0L;
      m_Invalid = false;
    }

    public override bool CanSeek
    {
      get { return false; }
    }

    public override long Length
    {
      get { throw new NotSupportedException( "The property Length is not supported." ); }
    }

    public override long Position
    {
      get
      {
        ThrowIfInvalid( );
        return m_Position;
      }
      set { throw new NotSupportedException( "The property Position cannot be set." ); }
    }

    /// <summary>
    /// This class buffers nothing, so Flush only checks that the stream is still valid.
    /// </summary>
    public override void Flush( )
    {
      ThrowIfInvalid( );
    }

    public override long Seek( long offset, SeekOrigin origin )
    {
      throw new NotSupportedException( "The method Seek() is not supported." );
    }

    public override void SetLength( long value )
    {
      throw new NotSupportedException( "The method SetLength() is not supported." );
    }

    protected bool IsInvalid
    {
      get { return m_Invalid; }
    }

    protected internal void Invalidate()
    {
      m_Invalid = true;
    }

    /// <summary>
    /// Validates the buffer segment. Offset must be below array.Length, so an empty array is
    /// rejected even with count 0. Example: with length 10, offset 8 and count 3, the check fails
    /// because 8 + 3 &gt; 10.
    /// </summary>
    protected void CheckOperationArguments( byte[] array, int offset, int count )
    {
      ThrowIfInvalid( );
      if( array == null )
      {
        throw new ArgumentNullException( "array" );
      }
      if( offset < 0 )
      {
        throw new ArgumentOutOfRangeException( "offset", "Offset should be not less than 0." );
      }
      if( count < 0 )
      {
        throw new ArgumentOutOfRangeException( "count", "Count should be not less than 0." );
      }
      if( array.Length <= offset )
      {
        throw new ArgumentException( "The offset is greater or equal to the length", "offset" );
      }
      if( array.Length < offset + count )
      {
        throw new ArgumentException( string.Format( "There are less than {0} bytes till the end of stream.", count ),
                                     "count" );
      }
    }

    protected IntPtr ObjectHandle
    {
      get { return m_ZipHandle; }
    }

    private void ThrowIfInvalid()
    {
      if (m_Invalid)
      {
        throw new InvalidOperationException("ZipStream is invalidated, because current cursor position is outside of the file.");
      }
    }
  }
}

/*
 * Zip entry base that remembers the stream it last created, so the archive can invalidate that
 * stream when the entry is closed. CreateStream builds the stream from the archive's native handle
 * through a factory supplied by the caller.
 */
using System;
using System.IO;

namespace Siemens.Automation.Archiving.Private
{
  internal abstract class ZipFileBase : FileBase
  {
    private ZipStreamBase m_ZipStream;

    protected ZipFileBase(ZipArchiveBase archive, string name, DateTime timeStamp)
      :base(archive, name, timeStamp)
    {
    }

    internal void InvalidateStream()
    {
      if (m_ZipStream != null)
      {
        m_ZipStream.Invalidate();
      }
    }

    /// <summary>
    /// Hides FileBase.Archive with the zip type; the cast holds because the constructor accepts
    /// only a ZipArchiveBase.
    /// </summary>
    protected ZipArchiveBase Archive
    {
      get { return (ZipArchiveBase) base.Archive; }
    }

    protected Stream CreateStream( Func<IntPtr, ZipStreamBase> streamCreator )
    {
      // Replaces any earlier stream reference, so only the latest stream is invalidated later.
      m_ZipStream = streamCreator.Invoke( Archive.ArchiveHandle );
      return m_ZipStream;
    }
  }
}

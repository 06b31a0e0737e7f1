/*
 * Zip-specific archive base that tracks the single entry currently open in the native archive.
 * SetCurrentFile closes any previous entry before recording the new one, and CloseCurrentFile
 * closes the entry natively and invalidates its stream. Disposal closes the open entry first, then
 * the native zip through CloseZip, then frees the callbacks' pinned handle. Subclasses supply the
 * native close calls for entries and for the archive.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace Siemens.Automation.Archiving.Private
{
  internal abstract class ZipArchiveBase : ArchiveBase
  {
    protected ZipArchiveBase( ZipArchiveData archiveData ) : base( archiveData.ArchiveHandle, archiveData.Fullname )
    {
      m_Password = archiveData.Password;
      m_StreamFunctions = archiveData.StreamFunctions;
    }
    private readonly System.Security.SecureString m_Password;
    private readonly StreamFunctions m_StreamFunctions;

    /// <summary>
    /// Converts the SecureString to a plain string through a BSTR that is zeroed and freed before
    /// returning; a null or empty password gives null.
    /// </summary>
    public string GetPasswordString()
    {
      if ( m_Password != null && m_Password.Length > 0)
      {
        var ptr = Marshal.SecureStringToBSTR(m_Password);
        try
        {
          return Marshal.PtrToStringBSTR(ptr);
        }
        finally
        {
          Marshal.ZeroFreeBSTR(ptr);
        }
      }
      return null;
    }

    private ZipFileBase m_CurrentFile;

    /// <summary>
    /// Only one entry is open at a time; if closing the previous entry throws, the new file is not
    /// recorded.
    /// </summary>
    protected internal void SetCurrentFile(ZipFileBase file)
    {
      CloseCurrentFile( );
      m_CurrentFile = file;
    }

    protected internal void CloseCurrentFile( )
    {
      ThrowIfDisposed();

      if (m_CurrentFile == null)
      {
        return;
      }
      // The stream is invalidated even when the close fails, so the old stream cannot be used
      // again.
      int result = CloseFileInZip();
      m_CurrentFile.InvalidateStream();
      if (result < 0)
      {
        // Results -102 and -105 are tolerated; any other negative result throws and leaves
        // m_CurrentFile set.
        if (result != -102 && result != -105)
        {
          throw new IOException(string.Format("Unable to close the file in the zip archive. Return value: {0}", result));
        }
      }
      m_CurrentFile = null;
    }

    protected abstract int CloseFileInZip( );
    protected abstract int CloseZip( );

    protected sealed override void CoreDispose( )
    {
      CloseCurrentFile();
    }

    protected sealed override void CloseArchive( )
    {
      // A zero handle means there is no native archive to close, but the stream functions are
      // still freed.
      if ( ArchiveHandle != IntPtr.Zero )
      {
        int res = CloseZip();
        if (res < 0)
        {
          throw new IOException("Unable to close the file in the zip archive.");
        }
      }
      if (m_StreamFunctions != null)
      {
        m_StreamFunctions.Free();
      }
    }
  }
}

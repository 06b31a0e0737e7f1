/*
 * Opens a zip archive through a StreamHelper strategy and bundles the result: the native handle,
 * the StreamFunctions bridging to the stream, the password and a name. If the native open returns
 * a zero handle, the pinned handle is freed and an IOException names the action and the data
 * source.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Security;

namespace Siemens.Automation.Archiving.Private
{
  internal class ZipArchiveData
  {
    private readonly IntPtr m_ArchiveHandle;
    private readonly SecureString m_Password;
    private readonly StreamFunctions m_StreamFunctions;
    /// <summary>
    /// Set to "" and never reassigned, so the native open and the archive's DiagnosticsPath both
    /// receive an empty name.
    /// </summary>
    private readonly string m_Fullname = "";

    #region Properties

    public IntPtr ArchiveHandle
    {
      get { return m_ArchiveHandle; }
    }

    public SecureString Password
    {
      get { return m_Password; }
    }

    public StreamFunctions StreamFunctions
    {
      get { return m_StreamFunctions; }
    }

    public string Fullname
    {
      get { return m_Fullname; }
    }

    #endregion

    internal ZipArchiveData( ArchiveInfo archiveInfo, StreamHelper streamHelper )
    {
      m_Password = archiveInfo.Password;

      // The stream functions come back through the out parameter even when the handle is zero,
      // which the Free call below relies on.
      m_ArchiveHandle = streamHelper.OpenStream( archiveInfo, m_Fullname, out m_StreamFunctions );
      if( m_ArchiveHandle == IntPtr.Zero )
      {
        m_StreamFunctions.Free( );
        // ActionName supplies the verb, such as "create"; a null DataSourceName is reported as
        // "unknown stream".
        throw new IOException( string.Format( "Unable to {0} the zip archive (data source: {1}).", streamHelper.ActionName, archiveInfo.DataSourceName ?? "unknown stream" ) );
      }
    }
  }
}

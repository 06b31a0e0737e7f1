/*
 * Exposes an archive as an IDirectory. Each directory query first calls ScanOnce, which builds the
 * entry tree once through the subclass's Scan, caches it, and then forwards the query to that
 * tree. The archive reports an empty name and an empty internal path, so child paths start at the
 * archive root, while DiagnosticsPath returns the path given at construction. Subclasses supply
 * Scan, CoreDispose and CloseArchive. Dispose calls them in a fixed order, and ThrowIfDisposed
 * lets subclasses reject calls made after disposal.
 */
using System;
using System.Collections.Generic;

namespace Siemens.Automation.Archiving.Private
{
  internal abstract class ArchiveBase : IDirectory, IPathProviderInternal
  {
    /// <summary>
    /// Native archive handle supplied by the subclass; this class only exposes it and leaves its
    /// release to CloseArchive.
    /// </summary>
    private readonly IntPtr m_ArchiveHandle;
    private readonly string m_DiagnosticsPath;
    /// <summary>
    /// Null until the first query runs ScanOnce; it stays null if the archive is disposed without
    /// ever being queried, which is why Dispose checks for null.
    /// </summary>
    private IDirectory m_RootDirectory;
    private bool m_Disposed;

    #region Constructor / Finalizer / Dispose

    protected ArchiveBase( IntPtr archiveHandle, string diagnosticsPath )
    {
      m_ArchiveHandle = archiveHandle;
      m_DiagnosticsPath = diagnosticsPath;
    }

    /// <summary>
    /// A finalizer run passes false, so only m_Disposed is set; no tree, entry or native cleanup
    /// happens from the finalizer.
    /// </summary>
    ~ArchiveBase( )
    {
      Dispose( false );
    }

    public void Dispose( )
    {
      Dispose( true );
      GC.SuppressFinalize( this );
    }

    /// <summary>
    /// Order: the tree, then the open entry (CoreDispose), then the native archive. The native
    /// close calls back into the managed stream functions and their stream, which the finalizer
    /// may already have collected, so it runs only on Dispose. m_Disposed is set in finally,
    /// so a throwing close is never attempted twice.
    /// </summary>
    protected virtual void Dispose( bool disposing )
    {
      if( !m_Disposed )
      {
        try
        {
          if( disposing )
          {
            if( m_RootDirectory != null )
            {
              m_RootDirectory.Dispose( );
            }
            CoreDispose(); //Dispose other data here
            CloseArchive( ); // Dispose unmanaged resources here
          }
        }
        finally
        {
          m_Disposed = true;
        }
      }
    }

    protected abstract void CoreDispose();
    protected abstract void CloseArchive();

    #endregion // Constructor / Finalizer / Dispose

    #region IDirectory Members

    /// <summary>
    /// Public, unlike the other members, which are explicit interface implementations reachable
    /// only through an IDirectory reference.
    /// </summary>
    public IEnumerable<IFile> GetFiles()
    {
      ScanOnce();
      return m_RootDirectory.GetFiles( );
    }

    IEnumerable<IFile> IDirectory.GetFiles( string pattern )
    {
      ScanOnce();
      return m_RootDirectory.GetFiles( pattern );
    }

    bool IDirectory.FileExists(string fileName)
    {
      ScanOnce();
      return m_RootDirectory.FileExists(fileName);
    }

    IFile IDirectory.GetFile(string fileName)
    {
      ScanOnce();
      return m_RootDirectory.GetFile(fileName);
    }

    IEnumerable<IDirectory> IDirectory.GetDirectories()
    {
      ScanOnce();
      return m_RootDirectory.GetDirectories( );
    }

    IEnumerable<IDirectory> IDirectory.GetDirectories( string pattern )
    {
      ScanOnce();
      return m_RootDirectory.GetDirectories( pattern );
    }

    bool IDirectory.DirectoryExists(string directoryName)
    {
      ScanOnce();
      return m_RootDirectory.DirectoryExists(directoryName);
    }

    IDirectory IDirectory.GetDirectory(string directoryName)
    {
      ScanOnce();
      return m_RootDirectory.GetDirectory(directoryName);
    }

    /// <summary>
    /// Empty name, so DirectoryBase.DiagnosticsPath adds no segment for the root.
    /// </summary>
    string IDirectoryElement.Name
    {
      get { return string.Empty; }
    }

    string IDirectoryElement.DiagnosticsPath
    {
      get { return m_DiagnosticsPath; }
    }

    #endregion // IDirectory Members

    #region IPathProviderInternal Members

    /// <summary>
    /// Empty, so the internal path of a first-level directory named "a" comes out as just "a\".
    /// </summary>
    string IPathProviderInternal.GetInternalPath()
    {
      return string.Empty;
    }

    #endregion

    #region Properties

    public IntPtr ArchiveHandle
    {
      get { return m_ArchiveHandle; }
    }

    #endregion

    #region Core methods

    /// <summary>
    /// Scan runs once while its result is non-null; if Scan returns null, the next query calls it
    /// again.
    /// </summary>
    protected void ScanOnce()
    {
      if (m_RootDirectory == null)
      {
        m_RootDirectory = Scan();
      }
    }

    protected abstract IDirectory Scan();

    protected IDirectory RootDirectory
    {
      get { return m_RootDirectory; }
    }

    /// <summary>
    /// Called by subclasses, for example ZipArchiveBase.CloseCurrentFile, to refuse work once
    /// Dispose has run.
    /// </summary>
    protected void ThrowIfDisposed()
    {
      if (m_Disposed)
      {
        throw new ObjectDisposedException("Archive");
      }
    }

    #endregion // Core methods
  }
}

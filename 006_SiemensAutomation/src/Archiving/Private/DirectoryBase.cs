/*
 * In-memory directory node that keeps its files and subdirectories in two case-insensitive,
 * name-keyed collections. Subclasses fill these through AddFile and AddSubdirectory, and
 * IDirectory queries are answered directly from them. Each node composes its diagnostics path and
 * internal path from its parent's by appending its own name and a backslash. Disposing a node
 * disposes every file and then every subdirectory, so disposing the root tears down the whole
 * tree.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Siemens.Automation.Archiving.Private
{
  internal abstract class DirectoryBase : IDirectory, IPathProviderInternal
  {
    /// <summary>
    /// Null for a root built without a parent, such as by ReadableDirectory's parameterless
    /// constructor.
    /// </summary>
    private readonly IPathProviderInternal m_ParentDirectory;
    private readonly string m_Name;
    private readonly IDirectoryElementExtendedEnumerableInternal<IDirectory> m_Subdirectories;
    private readonly IDirectoryElementExtendedEnumerableInternal<IFile> m_Files;
    private bool m_Disposed;

    #region Constructor / Finalizer / Dispose

    protected DirectoryBase( IPathProviderInternal parentDirectory,
                             string name )
    {
      m_ParentDirectory = parentDirectory;
      m_Name = name;
      m_Subdirectories = new DirectoryElementExtendedEnumerable<IDirectory>( );
      m_Files = new DirectoryElementExtendedEnumerable<IFile>( );
    }

    ~DirectoryBase( )
    {
      Dispose( false );
    }

    void IDisposable.Dispose( )
    {
      Dispose( true );
      GC.SuppressFinalize( this );
    }

    /// <summary>
    /// As in ArchiveBase, a finalizer call only marks the node disposed; children are disposed only
    /// through an explicit Dispose.
    /// </summary>
    protected virtual void Dispose( bool disposing )
    {
      if (!m_Disposed)
      {
        try
        {
          if (disposing)
          {
            DisposeDirectory();
          }
        }
        finally
        {
          m_Disposed = true;
        }
      }
    }

    /// <summary>
    /// Virtual so subclasses can add cleanup; an override that skips the base call leaves the
    /// children undisposed.
    /// </summary>
    protected virtual void DisposeDirectory()
    {
      foreach (IFile file in m_Files)
      {
        file.Dispose();
      }
      foreach (IDirectory directory in m_Subdirectories)
      {
        directory.Dispose();
      }
    }

    #endregion // Constructor / Finalizer / Dispose

    #region Protected methods - add items to collections

    /// <summary>
    /// Names must be unique ignoring case, because the underlying SortedList.Add throws
    /// ArgumentException on a duplicate.
    /// </summary>
    protected void AddFile(IFile file)
    {
      m_Files.Add(file);
    }

    protected void AddSubdirectory(IDirectory directory)
    {
      m_Subdirectories.Add(directory);
    }

    /// <summary>
    /// Returns null instead of throwing; ReadableDirectory uses this to decide whether to create a
    /// new subdirectory.
    /// </summary>
    protected IDirectory TryGetSubdirectory( string name )
    {
      IDirectory result;
      if (!m_Subdirectories.TryGet(name, out result))
      {
        return null;
      }
      return result;
    }

    #endregion // Protected methods - add items to collections

    #region IDirectoryElement implementation

    string IDirectoryElement.Name
    {
      get { return m_Name; }
    }

    public string DiagnosticsPath
    {
      get
      {
        if( m_ParentDirectory != null )
        {
          // Example: a parent path "X\" and the name "sub" give "X\sub\", while an empty name adds
          // nothing. With no parent the result is empty whatever the name.
          return m_ParentDirectory.DiagnosticsPath + ( string.IsNullOrEmpty( m_Name ) ? string.Empty : m_Name + "\\" );
        }
        return string.Empty;
      }
    }

    #endregion IDirectoryElement implementation

    #region IDirectory implementation

    IEnumerable<IFile> IDirectory.GetFiles( )
    {
      return m_Files;
    }

    IEnumerable<IFile> IDirectory.GetFiles( string pattern )
    {
      return m_Files.Select( pattern );
    }

    bool IDirectory.FileExists(string fileName)
    {
      return m_Files.Contains(fileName);
    }

    /// <summary>
    /// Throws ArgumentOutOfRangeException for an unknown name; FileExists tests for the file
    /// without throwing.
    /// </summary>
    IFile IDirectory.GetFile(string fileName)
    {
      return m_Files[fileName];
    }

    IEnumerable<IDirectory> IDirectory.GetDirectories( )
    {
      return m_Subdirectories;
    }

    IEnumerable<IDirectory> IDirectory.GetDirectories( string pattern )
    {
      return m_Subdirectories.Select( pattern );
    }

    bool IDirectory.DirectoryExists(string directoryName)
    {
      return m_Subdirectories.Contains(directoryName);
    }

    IDirectory IDirectory.GetDirectory(string directoryName)
    {
      // Same lookup rule as GetFile: an unknown name throws ArgumentOutOfRangeException.
      return m_Subdirectories[directoryName];
    }

    #endregion IDirectory implementation

    #region IPathProviderInternal Members

    /// <summary>
    /// A root with an empty name returns empty, so nested paths look like "a\b\" with no leading
    /// separator. A non-empty name requires a parent here.
    /// </summary>
    public string GetInternalPath( )
    {
      if( !string.IsNullOrEmpty( m_Name ) )
      {
        return m_ParentDirectory.GetInternalPath() + m_Name + "\\";
      }
      return string.Empty;
    }

    #endregion

    protected IPathProviderInternal Parent
    {
      get { return m_ParentDirectory; }
    }

    /// <summary>
    /// True only when the node has neither files nor subdirectories.
    /// </summary>
    protected bool IsEmpty
    {
      get { return m_Files.IsEmpty && m_Subdirectories.IsEmpty; }
    }
  }
}

/*
 * Common base for archive file entries. It stores the owning archive, the entry name and the
 * timestamp, and builds the diagnostics path by appending the subclass's internal path to the
 * archive's diagnostics path. Size, OpenRead, Dispose and GetInternalPath are left to subclasses.
 */
using System;
using System.IO;

namespace Siemens.Automation.Archiving.Private
{
  internal abstract class FileBase : IPathProviderInternal, IFile
  {
    private readonly ArchiveBase m_Archive;
    private readonly string m_Name;
    private readonly DateTime m_Timestamp;

    protected FileBase(ArchiveBase archive, string name, DateTime timeStamp)
    {
      m_Archive = archive;
      m_Name = name;
      m_Timestamp = timeStamp;
    }

    #region IDirectoryElement

    public string Name
    {
      get { return m_Name; }
    }

    string IDirectoryElement.DiagnosticsPath
    {
      // Read through the interface because ArchiveBase implements DiagnosticsPath explicitly. The
      // internal path already contains the directory prefix, so no separator is added here.
      get { return ( (IDirectoryElement) m_Archive ).DiagnosticsPath + GetInternalPath( ); }
    }

    #endregion // IDirectoryElement

    #region IFile implementation

    public DateTime Timestamp
    {
      get { return m_Timestamp; }
    }

    public abstract long Size { get; }

    public abstract Stream OpenRead( );

    public abstract void Dispose( );

    #endregion

    #region IPathProviderInternal Members

    public abstract string GetInternalPath();

    #endregion

    protected ArchiveBase Archive
    {
      get { return m_Archive; }
    }
  }
}

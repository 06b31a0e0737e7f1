/*
 * Placeholder file entry used while an archive is being written. It keeps the name and paths
 * needed for lookup and diagnostics, but size, timestamp and content throw NotSupportedException
 * until the archive is finished and reopened for reading. Dispose does nothing because the entry
 * holds no resources.
 */
using System;
using System.IO;

namespace Siemens.Automation.Archiving.Private
{
  internal class NotFunctionalFile : IFile, IPathProviderInternal
  {
    private readonly string m_Name;
    private readonly string m_DirectoryPath;
    private readonly string m_DirectoryDiagnosticsPath;

    public NotFunctionalFile( string name, string directoryPath, string directoryDiagnosticsPath )
    {
      m_Name = name;
      m_DirectoryPath = directoryPath;
      m_DirectoryDiagnosticsPath = directoryDiagnosticsPath;
    }

    string IDirectoryElement.Name
    {
      get { return m_Name; }
    }

    string IDirectoryElement.DiagnosticsPath
    {
      // Concatenated without a separator, so the directory path passed in must already end in one,
      // as DirectoryBase.DiagnosticsPath does.
      get { return m_DirectoryDiagnosticsPath + m_Name; }
    }

    long IFile.Size
    {
      get { throw new NotSupportedException("Complete the archiving and reopen the archive for reading to enable retrieval of file size."); }
    }

    DateTime IFile.Timestamp
    {
      get { throw new NotSupportedException("Complete the archiving and reopen the archive for reading to enable retrieval of Timestamps.");}
    }

    Stream IFile.OpenRead()
    {
      throw new NotSupportedException("Complete the archiving and reopen the archive for reading to enable file contents reading.");
    }

    public string GetInternalPath()
    {
      // Same concatenation for the internal path: "a\b\" plus "c.txt" gives "a\b\c.txt".
      return m_DirectoryPath + m_Name;
    }

    void IDisposable.Dispose()
    {
    }
  }
}
